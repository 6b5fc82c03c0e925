namespace Alrora.DataLayer
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using Alrora.AppConfig;
    using Alrora.Enums;
    using System.Data.Entity.Validation;
    using System.Threading.Tasks;
    using Alrora.Extensions;
    using Alrora.Interface;
    using Alrora.Logging;

    public partial class AlroraContext : DbContext
    {
        /// <summary>
        /// Constructor which provides database connection
        /// </summary>
        public AlroraContext()
            : base(GetConnectionString())
        { }

        /// <summary>
        /// Function which retrieves connection string
        /// </summary>
        /// <returns>Connection String</returns>
        private static string GetConnectionString()
        {
            // The "databaseName" app setting picks a named connection; without it the default
            // connection settings are used.
            System.Configuration.ConnectionStringSettings connectionStringSettings =
                System.Configuration.ConfigurationManager.AppSettings.ContainsKey("databaseName")
                   ? (new DataBaseSettings()).GetConnectionStringSettings(System.Configuration.ConfigurationManager.AppSettings["databaseName"])
                   : (new DataBaseSettings()).GetDefaultConnectionStringSettings();
            return connectionStringSettings.ConnectionString;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model comes from the EDMX mapping, not code-first conventions, so building it
            // from code is refused.
            throw new UnintentionalCodeFirstException();
        }

        public override int SaveChanges()
        {
            // In Entity Framework 6.1.3, the SaveChanges function throws a DbEntityValidationException which does not provide exception details
            // So, trap the exception and log the validation errors before re-throwing the exception.
            // In later versions of Entity Framework, the DbContext.GetValidationErrors() function provides this capability.
            try
            {
                return base.SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                // Each entity may carry several errors; one log line is written per error, naming
                // the entity type and its state.
                foreach (DbEntityValidationResult ver in ex.EntityValidationErrors)
                    foreach (DbValidationError ve in ver.ValidationErrors)
                        Log.Context.Error("DbEntityValidationException: entity='{0}' state='{1}' error='{2}'", ver.Entry.Entity.GetType().Name, Extensions.StringExtensions.EnumToString<EntityState>(ver.Entry.State), ve.ErrorMessage ); 
                // Rethrow keeps the original exception and stack trace once every validation error
                // has been logged.
                throw;
            }
        }

        public override System.Threading.Tasks.Task<int> SaveChangesAsync(System.Threading.CancellationToken cancellationToken)
        {
            // In Entity Framework 6.1.3, the SaveChanges function throws a DbEntityValidationException which does not provide exception details
            // So, trap the exception and log the validation errors before re-throwing the exception.
            // In later versions of Entity Framework, the DbContext.GetValidationErrors() function provides this capability.
            return base.SaveChangesAsync(cancellationToken).ContinueWith(task =>
            {
                // A faulted task surfaces as an AggregateException; only its first inner exception
                // is inspected, and any other failure is rethrown unchanged without logging.
                if (task.Exception != null)
                {
                    DbEntityValidationException ex = task.Exception.InnerException as DbEntityValidationException;
                    if (ex == null)
                        throw task.Exception.InnerException;
                    foreach (DbEntityValidationResult ver in ex.EntityValidationErrors)
                        foreach (DbValidationError ve in ver.ValidationErrors)
                            Log.Context.Error("DbEntityValidationException: entity='{0}' state='{1}' error='{2}'", ver.Entry.Entity.GetType().Name, Extensions.StringExtensions.EnumToString<EntityState>(ver.Entry.State), ve.ErrorMessage );
                    // Rethrowing ex here resets its stack trace, and the continuation task faults
                    // with the exception wrapped again in an AggregateException.
                    throw ex;
                }
                // Reached only when the save did not fault; the save's own task is handed on, so a
                // cancelled save leaves the returned task cancelled.
                return task;
            }).Unwrap();
        }
    }
}

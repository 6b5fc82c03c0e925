/*
 * Entity Framework context for the queue tables, mapped from an existing model rather than built
 * from code. The constructor turns off proxies, lazy loading and automatic transactions around
 * commands, and sends generated SQL to the trace logger. The underlying ObjectContext is fetched
 * once and cached, and CommandTimeout reads and writes through it. The statistics method runs a
 * mapped store function.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share.Logger;

namespace Alrora.Queue
{
    [DbConfigurationType(typeof(Alrora.DataLayer.AlroraContextConfiguration))]
    public class QueueContext : DbContext
    {
        private static readonly ILogger Logger = LogManager.GetLogger("QueueContext");
        private ObjectContext m_ObjectContext;

        public QueueContext(string connectionString) : base(connectionString)
        {
            this.Configuration.ProxyCreationEnabled = false;
            this.Configuration.LazyLoadingEnabled = false;
            this.Configuration.EnsureTransactionsForFunctionsAndCommands = false;
            // The trace check runs once at construction, so enabling trace later does not attach
            // the SQL log to an existing context.
            if(Logger.IsTraceEnabled) this.Database.Log = s => Logger.Trace(s);
        }

        public ObjectContext ObjectContext => m_ObjectContext ??
                                              (m_ObjectContext = ((IObjectContextAdapter)this).ObjectContext);

        public int? CommandTimeout
        {
            get { return ObjectContext.CommandTimeout; }
            set { ObjectContext.CommandTimeout = value; }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here means the model must come from mapping metadata named in the
            // connection string, and building it from these classes is refused.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<ExternalDevice> ExternalDevices { get; set; }
        public virtual DbSet<MessageData> MessageDatas { get; set; }
        public virtual DbSet<MessageStatisticHistory> MessageStatisticHistories { get; set; }
        public virtual DbSet<QueueConfiguration> QueueConfigurations { get; set; }
        public virtual DbSet<Message> Messages { get; set; }
        public virtual DbSet<ProcessingHistory> ProcessingHistories { get; set; }
        public virtual DbSet<MessageStatistic> MessageStatistics { get; set; }

        public virtual ObjectResult<GetTotalMessageStatistics_Result> GetTotalMessageStatistics(int? greaterThanHoursOld)
        {
            // A null argument still sends a parameter, typed as int with no value, so the function
            // receives a database null instead of missing the parameter.
            var greaterThanHoursOldParameter = greaterThanHoursOld.HasValue
                ? new ObjectParameter("greaterThanHoursOld", greaterThanHoursOld)
                : new ObjectParameter("greaterThanHoursOld", typeof (int));

            return
                ((IObjectContextAdapter) this).ObjectContext.ExecuteFunction<GetTotalMessageStatistics_Result>(
                    "GetTotalMessageStatistics", greaterThanHoursOldParameter);
        }
    }
}

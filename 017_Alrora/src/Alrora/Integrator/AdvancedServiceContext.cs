/*
 * Builds an Entity Framework connection string for the advanced-services database from the install
 * configuration once per process, and exposes that database's tables as sets on a DbContext. The
 * static constructor fills both connection-string fields before any instance exists. Each instance
 * then opens with the stored entity string. The model comes from compiled metadata resources, so
 * Code First model building is refused.
 */
using System;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using Alrora.Core;
using Alrora.Integrator.Entity;
using Alrora.Share.Logger;
using Alrora.Share;

namespace Alrora.Integrator
{
    public class AdvancedServiceContext : DbContext
    {
        private static readonly ILogger Logger = LogManager.GetLogger("AdvancedServiceContext");
        private static string m_DefaultEntityConnectionString;
        private static string m_DefaultProviderConnectionString;

        /// <summary>
        /// Runs once, before the type is first used. Any configuration failure is logged rather
        /// than thrown, so the type still initializes but both connection-string fields stay null.
        /// </summary>
        static AdvancedServiceContext()
        {
            try
            {
                SetConnectionStringFromInstallConfiguration();
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5761, "Could not obtain AdvancedServicesConnectionString from the registry. {0}", e.GetExceptionChain());
            }
        }

        private static void SetConnectionStringFromInstallConfiguration() 
        {
            var config = Initializer.GetInstance<InstallConfiguration>();
            if (config == null || !config.AlroraDatabaseAccount.IsConfigured)
                throw new Exception($"Alrora database account has not been properly configured. Please verify the username, password and DataSource have been configured properly.");

            // Starts from the account's connection string, then sets the timeout to 60 seconds,
            // the server to the advanced-services data source and the fixed database name.
            m_DefaultProviderConnectionString = new SqlConnectionStringBuilder(config.AlroraDatabaseAccount.ConnectionString)
            {
                ConnectTimeout = 60,
                DataSource = config.AdvancedServicesDataSource,
                InitialCatalog = "ELDETOR_AdvancedServices"
            }.ToString();
            // Wraps the SQL string in an entity connection string that names the conceptual,
            // storage and mapping resources and the SqlClient provider.
            m_DefaultEntityConnectionString = new EntityConnectionStringBuilder("metadata=res://Alrora.Integrator.Hub/Model.csdl|res://Alrora.Integrator.Hub/Model.ssdl|res://Alrora.Integrator.Hub/Model.msl;provider=System.Data.SqlClient")
            {
                ProviderConnectionString = m_DefaultProviderConnectionString
            }.ToString();
        }

        public AdvancedServiceContext()
            : base(m_DefaultEntityConnectionString)
        {
            // With both off, related entities load only when a query asks for them explicitly, and
            // queries return plain entity objects.
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;
            if (Logger.IsTraceEnabled)
                Database.Log = s => Logger.Trace(s);
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Entity Framework calls this only when it builds a model from code, so throwing here
            // makes any such attempt fail.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Alert> Alerts { get; set; }
        public virtual DbSet<Channel> Channels { get; set; }
        public virtual DbSet<ChannelConfiguration> ChannelConfigurations { get; set; }
        public virtual DbSet<Contact> Contacts { get; set; }
        public virtual DbSet<Hub> Hubs { get; set; }
        public virtual DbSet<Note> Notes { get; set; }
        public virtual DbSet<RemoteAgent> RemoteAgents { get; set; }
        public virtual DbSet<SoftwareVersion> SoftwareVersions { get; set; }
        public virtual DbSet<Route> Routes { get; set; }
    }
}

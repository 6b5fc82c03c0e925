using System;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using Alrora.Core;
using Alrora.RemoteAgent.Entity;
using Alrora.Share.Logger;
using Alrora.Share;

namespace Alrora.RemoteAgent
{
    /// <summary>
    /// The hub database (ELDETOR_AdvancedServices) of this older remote-agent model; the mapping is
    /// the model embedded as Model.csdl/.ssdl/.msl, onto the entity classes of Alrora.RemoteAgent.Entity.
    /// </summary>
    public class AdvancedServiceContext : DbContext
    {
        private static readonly ILogger Logger = LogManager.GetLogger("AdvancedServiceContext");
        private static string m_DefaultEntityConnectionString;

        static AdvancedServiceContext()
        {
            try
            {
                var config = Initializer.GetInstance<InstallConfiguration>();
                if (config == null || !config.AlroraDatabaseAccount.IsConfigured)
                    throw new Exception($"Alrora database account has not been properly configured. Please verify the username, password and DataSource have been configured properly.");

                m_DefaultEntityConnectionString = new EntityConnectionStringBuilder("metadata=res://Alrora.RemoteAgent.Hub/Model.csdl|res://Alrora.RemoteAgent.Hub/Model.ssdl|res://Alrora.RemoteAgent.Hub/Model.msl;provider=System.Data.SqlClient")
                {
                    ProviderConnectionString = new SqlConnectionStringBuilder(config.AlroraDatabaseAccount.ConnectionString)
                    {
                        ConnectTimeout = 60,
                        DataSource = config.AdvancedServicesDataSource,
                        InitialCatalog = "ELDETOR_AdvancedServices"
                    }.ToString()
                }.ToString();
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5761, "Could not obtain AdvancedServicesConnectionString from the registry. {0}", e.GetExceptionChain());
            }
        }

        public AdvancedServiceContext()
            : base(m_DefaultEntityConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Channel> Channels { get; set; }
        public virtual DbSet<ChannelConfiguration> ChannelConfigurations { get; set; }
        public virtual DbSet<Contact> Contacts { get; set; }
        public virtual DbSet<Hub> Hubs { get; set; }
        public virtual DbSet<Entity.RemoteAgent> RemoteAgents { get; set; }
        public virtual DbSet<RemoteAgentStatus> RemoteAgentStatus { get; set; }
        public virtual DbSet<Route> Routes { get; set; }
        public virtual DbSet<SoftwareVersion> SoftwareVersions { get; set; }
    }
}

/*
 * Hands out RepositoryProxy objects for a device or a repository, caching them so that every
 * device in one repository shares a single proxy built on the global database account's connection
 * string. Device lookups resolve the repository through ChannelMethods and then go through the
 * repository-key cache, so a proxy made by either lookup is reused by the other. Database creation
 * builds an uncached proxy on elevated credentials, migrates when the repository type calls for
 * it, and then grants the given account access. The deletion helpers also build fresh, uncached
 * proxies on the global account.
 */
using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Linq;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using RepositoryType = Alrora.Share.Entity.RepositoryType;

namespace Alrora.Queue
{
    public class RepositoryProxyFactory
    {
        /// <summary>
        /// Maps each device key to its proxy, and the values are the same objects held in the
        /// repository-key map. No method here removes entries, so a cached proxy lasts as long as
        /// the singleton.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, RepositoryProxy> m_RepositoryByDeviceKeyDictionary = new ConcurrentDictionary<Guid, RepositoryProxy>();
        private readonly ConcurrentDictionary<Guid, RepositoryProxy> m_RepositoryByRepositoryKeyDictionary = new ConcurrentDictionary<Guid, RepositoryProxy>();

        private static readonly ILogger Logger = LogManager.GetLogger("RepositoryProxyFactory");

        /// <summary>
        /// Process-wide singleton, so both caches are shared by every caller.
        /// </summary>
        public static readonly RepositoryProxyFactory Instance = new RepositoryProxyFactory();

        public RepositoryProxy GetRepositoryByDeviceKey(Guid deviceKey)
        {
            // When the repository is unknown, the exception escapes GetOrAdd and nothing is
            // cached, so a later call retries the lookup. Under contention the factory may run
            // more than once, but all callers get the one stored proxy.
            return m_RepositoryByDeviceKeyDictionary.GetOrAdd(deviceKey, k =>
            {
                var repository = ChannelMethods.Instance.GetRepositoryByDeviceKey(k);

                if (repository == null)
                    throw new QueueDeviceNotFoundException(deviceKey);

                return m_RepositoryByRepositoryKeyDictionary.GetOrAdd(repository.RepositoryKey, pk =>
                {
                    return new RepositoryProxy(repository, ChannelMethods.Instance.EnterpriseSettings.GlobalDatabaseUserAccount.ConnectionString);                    
                });
            });
        }

        public RepositoryProxy GetRepositoryByRepositoryKey(Guid repositoryKey)
        {
            return m_RepositoryByRepositoryKeyDictionary.GetOrAdd(repositoryKey, k =>
            {
                return new RepositoryProxy(ChannelMethods.Instance.GetRepositoryByRepositoryKey(repositoryKey), ChannelMethods.Instance.EnterpriseSettings.GlobalDatabaseUserAccount.ConnectionString);                
            });
        }

        /// <summary>
        /// Queue and SqlLocalDb repositories get a migration, and a migration error stops the method.
        /// The user grant runs for every repository type.
        /// </summary>
        public void CreateOrUpdateDatabase(Repository repository, string elevatedCredentials, DatabaseAccountInfo account)
        {
            // Get credentials from the elevated connection string
            var builder = new SqlConnectionStringBuilder(elevatedCredentials)
            {
                DataSource =  repository.DataSource  // Use the persisted data source
            };            

            // The proxy uses the elevated string as given, while the provisioner below uses the
            // copy whose DataSource was replaced by the repository's own server.
            var proxy = new RepositoryProxy(repository, elevatedCredentials);

            if (repository.RepositoryType == RepositoryType.Queue || repository.RepositoryType == RepositoryType.SqlLocalDb)
            {
                proxy.PerformMigration(true);
            }
            

            // Assign database access using sysadmin credentials
            try
            {
                var provisioner = new DatabaseProvisioner(builder.ConnectionString);
                provisioner.AddAlroraUser(repository.Catalog, account.FullAccountName, account.PlainTextPassword);                                                
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so a failed grant does not fail the method.
                Logger.ErrorFormat(5531, "Error assigning user {0} to database {1}. {2}", builder.UserID, repository.Catalog, e.GetExceptionChain(false));                
            }            
        }
        
        public void MarkRepositoryDeleted(Guid deviceKey)
        {
            // An unknown device makes this method, like DeleteQueue, a silent no-op.
            var repository = GetRepositoryProxyFromDeviceKeyInternal(deviceKey);
            if (repository != null)
            {
                repository.MarkForDeletion(deviceKey);
                 
            }
        }

        public void DeleteQueue(Guid deviceKey)
        {
            var repository = GetRepositoryProxyFromDeviceKeyInternal(deviceKey);
            if (repository != null)
            {
                repository.DeleteQueue(deviceKey);
            }
        }

        private RepositoryProxy GetRepositoryProxyFromDeviceKeyInternal(Guid deviceKey)
        {
            var repository = ChannelMethods.Instance.GetRepositoryByDeviceKey(deviceKey);

            if (repository == null) return null;

            return new RepositoryProxy(repository, ChannelMethods.Instance.EnterpriseSettings.GlobalDatabaseUserAccount.ConnectionString);
        }
    }
}

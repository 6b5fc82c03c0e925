/*
 * Registers EF provider services for SQL Server and SQL Server Compact, gives each provider its
 * execution strategy and installs LogFormatter for context logging; AlroraContext picks this up
 * through its DbConfigurationType attribute.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Data.Entity.SqlServerCompact;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Remoting.Messaging;

namespace Alrora.DataLayer
{
    public class AlroraContextConfiguration : DbConfiguration
    {
        public AlroraContextConfiguration()
        {
            SetProviderServices(SqlCeProviderServices.ProviderInvariantName, SqlCeProviderServices.Instance);
            SetProviderServices(SqlProviderServices.ProviderInvariantName, SqlProviderServices.Instance);

            SetExecutionStrategy(SqlProviderServices.ProviderInvariantName, () => new SuspendableSqlAzureExecutionStrategy());
            SetExecutionStrategy(SqlCeProviderServices.ProviderInvariantName, () => new DefaultExecutionStrategy());

            SetDatabaseLogFormatter((context, writeAction) => new LogFormatter(context, writeAction));
        }

        public static bool SuspendExecutionStrategy
        {
            // Stored in the logical call context, so the flag follows the current flow and its
            // async continuations rather than being process-wide; unset reads as false.
            get => CallContext.LogicalGetData("SuspendExecutionStrategy") as bool? ?? false;
            set => CallContext.LogicalSetData("SuspendExecutionStrategy", value);
        }
    }
}

// Stand-in for the EntityFramework.SqlServerCompact package (EF6 provider for SQL Server Compact).
// Only the provider name and instance the configuration registers; SQL Server Compact is not
// available here, so any use of the provider reports that.
using System.Data.Common;
using System.Data.Entity.Core.Common;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        public static SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        private SqlCeProviderServices() { }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, System.Data.Entity.Core.Common.CommandTrees.DbCommandTree commandTree)
        {
            throw NotAvailable();
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            throw NotAvailable();
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            throw NotAvailable();
        }

        private static NotSupportedException NotAvailable()
        {
            return new NotSupportedException("SQL Server Compact is not available.");
        }
    }
}

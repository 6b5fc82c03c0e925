/*
 * Carries a repository's server, catalog, last error, message count and version as a serializable
 * data contract, and lets one instance take over another's values.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share {
    [DataContract(IsReference = true)]
    public class RepositoryStatus {
        [DataMember(Order=1)]
        public Guid RepositoryKey { get; set; }

        [DataMember(Order=2)]
        public string DataSource { get; set; }

        [DataMember(Order=3)]
        public string Catalog { get; set; }

        [DataMember(Order = 4)]
        public string LastError { get; set; }

        [DataMember(Order = 5)]
        public int MessageCount { get; set; }

        [DataMember(Order = 6)]
        public long Version { get; set; }

        public override string ToString() {
            // Joins the two parts with a single backslash, so DataSource "srv" and Catalog "db"
            // give "srv\db".
            return String.Format("{0}\\{1}", DataSource, Catalog);
        }

        /// <summary>
        /// Copies every value except RepositoryKey, so the target keeps its own identity; source
        /// must not be null.
        /// </summary>
        public void UpdateFrom(RepositoryStatus source) {
            DataSource = source.DataSource;
            Catalog = source.Catalog;
            LastError = source.LastError;
            MessageCount = source.MessageCount;
            Version = source.Version;
        }
    }
}

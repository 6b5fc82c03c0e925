using System.Collections.Generic;
using System.Runtime.Serialization;
using Alrora.Share.Entity;

namespace Alrora.Share.Statistics
{
    /// <summary>
    /// The application servers and repositories of the whole installation.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EnterpriseOperationalStatus
    {
        public EnterpriseOperationalStatus(List<ApplicationServer> applicationServers, List<Repository> repositories)
        {
            ApplicationServers = applicationServers;
            Repositories = repositories;
        }

        [DataMember(Order = 1)]
        public List<ApplicationServer> ApplicationServers { get; set; }

        [DataMember(Order = 2)]
        public List<Repository> Repositories { get; set; }
    }
}

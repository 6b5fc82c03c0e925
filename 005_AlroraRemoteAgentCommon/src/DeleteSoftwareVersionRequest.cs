/*
 * Serializable request carrying the software version string to delete, set once in the
 * constructor.
 */
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Common
{
    [DataContract]
    public class DeleteSoftwareVersionRequest
    {
        public DeleteSoftwareVersionRequest(string softwareVersion)
        {
            SoftwareVersion = softwareVersion;
        }

        [DataMember]
        public string SoftwareVersion { get; private set; }
    }
}

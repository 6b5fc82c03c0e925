/*
 * Registration message that carries the client's type and the statistics version it holds, both
 * fixed at construction.
 */
namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ClientRegisterRequest
    {
        /// <summary>
        /// The statsVersion argument is stored unchanged as StatisticsVersion; only the name
        /// differs.
        /// </summary>
        public ClientRegisterRequest(long statsVersion, ClientTypes clientType)
        {
            this.StatisticsVersion = statsVersion;
            this.ClientType = clientType;
        }

        [DataMember]
        public long StatisticsVersion { get; private set; }

        [DataMember]
        public ClientTypes ClientType { get; private set; }
    }
}

/*
 * Request that carries one Hub entity to save; the hub is set in the constructor and read-only to
 * callers.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using JetBrains.Annotations;
    using System.Runtime.Serialization;

    [DataContract]
    public class SaveHubRequest
    {
        public SaveHubRequest([NotNull] Hub hub)
        {
            this.Hub = hub;
        }

        [DataMember]
        public Hub Hub { get; private set; }
    }
}

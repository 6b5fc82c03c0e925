/*
 * Request message that carries one SoftwareVersion to be added, set once in the constructor and
 * read-only to callers.
 */
namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using JetBrains.Annotations;
    using System.Runtime.Serialization;

    [DataContract]
    public class AddSoftwareVersionRequest
    {
        [DataMember]
        public SoftwareVersion SoftwareVersion { get; private set; }

        /// <summary>
        /// NotNull is only an annotation for analysis tools, and a null argument is stored as
        /// given.
        /// </summary>
        public AddSoftwareVersionRequest([NotNull] SoftwareVersion newSoftwareVersion)
        {
            this.SoftwareVersion = newSoftwareVersion;
        }
    }
}

namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// With no constructor, a new request has Version zero unless the caller sets it.
    /// </summary>
    [DataContract]
    public class GetOperationalStatusRequest
    {
        /// <summary>
        /// Gets or sets the version of the remote agent set up that the caller wants to synchronise against. Set to zero to request new remote agent set up information, otherwise no
        /// data will be sent back
        /// </summary>
        [DataMember]
        public long Version { get; set; }
    }
}

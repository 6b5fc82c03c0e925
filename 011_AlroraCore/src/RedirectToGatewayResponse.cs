/*
 * Serializable contract for a redirect reply, holding an optional gateway identifier, an internal
 * URI and a target tag.
 */
using System;
using System.Runtime.Serialization;


namespace Alrora.Core
{
    [DataContract]
    public class RedirectToGatewayResponse
    {
        [DataMember]
        public Guid? RedirectToGateway { get; set; }
        [DataMember]
        public Uri InternalUri { get; set; }
        [DataMember]
        public string TargetTag { get; set; }
    }
}

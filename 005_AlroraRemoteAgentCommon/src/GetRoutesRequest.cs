/*
 * Route query with four nullable, publicly settable filters, filled by an object initializer
 * because only the default constructor exists.
 */
namespace Alrora.RemoteAgent.Common
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetRoutesRequest
    {
        /// <summary>
        /// A nullable bool allows an unset state besides true and false.
        /// </summary>
        [DataMember]
        public bool? AllRoutes { get; set; }

        [DataMember]
        public Guid? RemoteAgentChannelKey { get; set; }

        [DataMember]
        public Guid? AlroraChannelKey { get; set; }

        [DataMember]
        public Guid? RemoteAgentKey { get; set; }
    }
}

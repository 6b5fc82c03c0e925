/*
 * Describes a request to reprocess one device's messages within a start and end time range,
 * optionally narrowed by queue type, message type and keywords.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share
{
    [DataContract]
    public class ReprocessMessagesRequest
    {
        [DataMember]
        public Guid DeviceKey { get; set; }
        [DataMember]
        public DateTime StartRange { get; set; }
        [DataMember]
        public DateTime EndRange{ get; set; }
        /// <summary>
        /// Nullable, so a request can leave the queue type unset.
        /// </summary>
        [DataMember]
        public QueueType? QueueType { get; set; }
        [DataMember]
        public string MessageType { get; set; }
        [DataMember]
        public string Keywords { get; set; }        
    }
}

/*
 * Alert transfer shape whose members carry explicit Order values 1 to 7, which fix their
 * serialized sequence.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Integrator.Entity
{
    [DataContract()]
    public class AlertDto
    {
        [DataMember(Order = 1)]
        public Guid RemoteAgentKey { get; set; }

        [DataMember(Order = 2)]
        public Guid? ChannelKey { get; set; }

        [DataMember(Order = 3)]
        public Guid? DeviceKey { get; set; }

        /// <summary>
        /// Severity travels as a plain int here, while FindAlertsRequest uses the EventSeverity
        /// type, so callers convert between the two.
        /// </summary>
        [DataMember(Order = 4)]
        public int EventSeverity { get; set; }

        [DataMember(Order = 5)]
        public int EventId { get; set; }

        [DataMember(Order = 6)]
        public string AlertText { get; set; }

        [DataMember(Order = 7)]
        public DateTime EventDateTime { get; set; }
    }
}

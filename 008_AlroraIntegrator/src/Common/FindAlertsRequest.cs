/*
 * Serializable alert query criteria made of optional filters and a MaxCount result limit. Each
 * filter is nullable, so a message can leave it unset instead of sending a default key, number or
 * date.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class FindAlertsRequest
    {
        /// <summary>
        /// The default of 100 comes from this field initializer. It applies to instances built with
        /// new, but DataContractSerializer does not run field initializers when it creates an
        /// object.
        /// </summary>
        private int _maxCount = 100;

        [DataMember]
        public int MaxCount
        {
            get { return _maxCount; }
            set { _maxCount = value; }
        }

        [DataMember]
        public Guid? RemoteAgentKey { get; set; }

        [DataMember]
        public Guid? ChannelKey { get; set; }

        [DataMember]
        public Guid? DeviceKey { get; set; }

        [DataMember]
        public int? EventId { get; set; }

        [DataMember]
        public EventSeverity? Severity { get; set; }

        [DataMember]
        public DateTime? StartDateTimeRange { get; set; }

        [DataMember]
        public DateTime? EndDateTimeRange { get; set; }

        [DataMember]
        public long? PagingId { get; set; }

        [DataMember]
        public int? OlderThanDays { get; set; }
    }
}

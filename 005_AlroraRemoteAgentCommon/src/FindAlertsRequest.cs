namespace Alrora.RemoteAgent.Common
{
    using Alrora.Core;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Request to retrieve alerts
    /// </summary>
    [DataContract]
    public class FindAlertsRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FindAlertsRequest"/> class.
        /// </summary>
        public FindAlertsRequest()
        {
        }

        /// <summary>
        /// Gets or sets Max Events to Return
        /// </summary>
        [DataMember]
        public int MaxCount { get; set; }

        /// <summary>
        /// Gets or sets RemoteAgentKey
        /// </summary>
        [DataMember]
        public Guid? RemoteAgentKey { get; set; }

        /// <summary>
        /// Gets or sets Severity
        /// </summary>
        [DataMember]
        public EventSeverity? Severity { get; set; }

        /// <summary>
        /// Gets or sets Created Date Time
        /// </summary>
        [DataMember]
        public DateTime? CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or sets PageId
        /// </summary>
        [DataMember]
        public long? PageId { get; set; }

        /// <summary>
        /// Gets or sets EventId
        /// </summary>
        [DataMember]
        public int? EventId { get; set; }

        /// <summary>
        /// Gets or sets FreeText
        /// </summary>
        [DataMember]
        public string FreeText { get; set; }

        /// <summary>
        /// Gets or sets ChannelKey
        /// </summary>
        [DataMember]
        public Guid? ChannelKey { get; set; }

        /// <summary>
        /// Gets or sets DeviceKey
        /// </summary>
        [DataMember]
        public Guid? DeviceKey { get; set; }
    }
}

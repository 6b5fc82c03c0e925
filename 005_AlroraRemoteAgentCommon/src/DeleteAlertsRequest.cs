namespace Alrora.RemoteAgent.Common
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Request message to delete alerts
    /// </summary>
    [DataContract]
    public class DeleteAlertsRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteAlertsRequest"/> class.
        /// </summary>
        /// <param name="deleteLessThanThisDateTime">Delete all alerts with a created date time less than this date time</param>
        public DeleteAlertsRequest(DateTime deleteLessThanThisDateTime)
        {
            // The value travels as CreatedDateTime. The serializer writes its Kind (UTC, local
            // offset or unspecified), and the receiver reads back that same Kind. RemoteAgentKey
            // is set separately.
            this.CreatedDateTime = deleteLessThanThisDateTime;
        }

        /// <summary>
        /// key of the remote agent. If specified only alerts for this agent are deleted, otherwise alerts for all agents are deleted
        /// </summary>
        [DataMember]
        public Guid? RemoteAgentKey { get; set; }

        /// <summary>
        /// Gets or sets the alerts with a created date time less than this may be deleted
        /// </summary>
        [DataMember]
        public DateTime CreatedDateTime { get; set; }
    }
}

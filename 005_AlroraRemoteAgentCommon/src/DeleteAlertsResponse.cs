namespace Alrora.RemoteAgent.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Response to a <see cref="DeleteAlertsRequest"/>
    /// </summary>
    [DataContract]
    public class DeleteAlertsResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteAlertsResponse"/> class.
        /// </summary>
        /// <param name="recordsDeleted">The number of records deleted</param>
        public DeleteAlertsResponse(int recordsDeleted)
        {
            // The count is not checked, so any int value, including a negative one, is sent
            // exactly as given.
            this.RecordsDeleted = recordsDeleted;
        }

        /// <summary>
        /// Gets number of deleted records
        /// </summary>
        [DataMember]
        public int RecordsDeleted { get; private set; }
    }
}

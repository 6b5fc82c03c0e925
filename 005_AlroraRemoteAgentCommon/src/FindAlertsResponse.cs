namespace Alrora.RemoteAgent.Common
{
    using Alrora.RemoteAgent.Entity;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Response to a <see cref="FindAlertsRequest"/>
    /// </summary>
    [DataContract]
    public class FindAlertsResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FindAlertsResponse"/> class.
        /// </summary>
        /// <param name="alerts">
        /// The alerts.
        /// </param>
        public FindAlertsResponse(IList<Alert> alerts)
        {
            // The list is stored by reference, and a null list is accepted and sent as nil, so
            // readers may find Alerts null.
            this.Alerts = alerts;
        }

        /// <summary>
        /// Gets the alerts
        /// </summary>
        [DataMember]
        public IList<Alert> Alerts { get; private set; }
    }
}

/*
 * Alert query result that holds the list passed to its constructor. The setter is private, so only
 * construction or deserialization assigns it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class FindAlertsResponse
    {
        [DataMember]
        public IList<Alert> Alerts { get; private set; }

        public FindAlertsResponse(IList<Alert> alerts)
        {
            Alerts = alerts;
        }
    }
}

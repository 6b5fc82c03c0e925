/*
 * Stores the last event history id as a serializable data-contract member.
 */
using System.Runtime.Serialization;

namespace Alrora.SystemDevice.SystemSettings
{
    [DataContract()]
    public class AlertingConfiguration
    {
		[DataMember()]
		public int LastEventHistoryId { get; set; }
    }
}

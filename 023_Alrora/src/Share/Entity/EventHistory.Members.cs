using Alrora.Core;

namespace Alrora.Share.Entity
{
    public partial class EventHistory
    {
        /// <summary>CreatedDateTime (UTC) in local time, for display.</summary>
        public System.DateTime LocalCreatedDateTime
        {
            get { return System.DateTime.SpecifyKind(CreatedDateTime, System.DateTimeKind.Utc).ToLocalTime(); }
        }

        /// <summary>The severity of the event, as stored in EventSeverityId.</summary>
        public EventSeverity EventSeverity
        {
            get { return (EventSeverity)EventSeverityId; }
            set { EventSeverityId = (int)value; }
        }
    }
}

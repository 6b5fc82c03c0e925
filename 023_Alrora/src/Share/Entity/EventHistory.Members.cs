using Alrora.Core;

namespace Alrora.Share.Entity
{
    public partial class EventHistory
    {
        /// <summary>The severity of the event, as stored in EventSeverityId.</summary>
        public EventSeverity EventSeverity
        {
            get { return (EventSeverity)EventSeverityId; }
            set { EventSeverityId = (int)value; }
        }
    }
}

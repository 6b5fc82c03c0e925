/*
 * Carries one alert event, plus its schedule and exclude-list flags, to handlers. IsHandled starts
 * false because the constructor never sets it.
 */
using System;

namespace Alrora.Core
{
    public class AlertReceivedEventArgs : EventArgs
    {
        public AlertReceivedEventArgs(IEvent eventItem, bool isWithinSchedule, bool isExcluded)
        {
            Event = eventItem;
            IsWithinSchedule = isWithinSchedule;
            IsInExcludeList = isExcluded;
        }

        public IEvent Event { get; set; }

        public bool IsHandled { get; set; }

        public bool IsWithinSchedule { get; set; }

        public bool IsInExcludeList { get; set; }
    }
}

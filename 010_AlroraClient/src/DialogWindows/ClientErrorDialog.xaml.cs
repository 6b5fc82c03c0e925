/*
 * Shows a list of event history entries in a dialog that binds to itself. The constructor wraps
 * the given entries in a dispatcher-bound observable collection, then preselects the newest entry
 * by creation time. The selection property raises a change notification only when a different
 * object is assigned.
 */
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client.DialogWindows
{
    public partial class ClientErrorDialog : WindowBase
    {
        private EventHistory m_SelectedEventItem;

        public ClientErrorDialog(IEnumerable<EventHistory> eventItems)
        {
            InitializeComponent();

            EventItems = new SafeObservable<EventHistory>(Dispatcher, eventItems);
            DataContext = this;

            if (EventItems.Any())
                SelectedEventItem = EventItems.OrderByDescending(e => e.CreatedDateTime).First();
        }

        public SafeObservable<EventHistory> EventItems { get; set; }

        public EventHistory SelectedEventItem
        {
            get { return m_SelectedEventItem; }
            set
            {
                // Casting to object makes this a reference comparison, so assigning a distinct but
                // equal instance still counts as a change.
                if ((object)m_SelectedEventItem != (object)value)
                {
                    m_SelectedEventItem = value;
                    RaisePropertyChanged("SelectedEventItem");
                }
            }
        }
    }
}

/*
 * Presents a set of event history records in a dialog, preselecting the newest one. The records
 * are wrapped in a dispatcher-bound observable collection, and the window is its own binding
 * source. Changing the selection raises a notification only when a different instance is assigned.
 */
namespace Alrora.Integrator.ManagementUi
{
    using System.Collections.Generic;
    using System.Linq;
    using Alrora.Core;
    using Alrora.Share.Entity;
    using JetBrains.Annotations;

    /// <summary>
    ///     Interaction logic for ClientErrorDialog.xaml
    /// </summary>
    public partial class ClientErrorDialog : WindowBase
    {
        private EventHistory m_SelectedEventItem;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClientErrorDialog" /> class.
        /// </summary>
        /// <param name="eventItems">The event items.</param>
        public ClientErrorDialog([NotNull] IEnumerable<EventHistory> eventItems)
        {
            InitializeComponent();
            // The collection is created with this window's Dispatcher, so it can only be built
            // after the window exists.
            EventItems = new SafeObservable<EventHistory>(Dispatcher, eventItems);
            DataContext = this;
            // This guard is needed because First throws on an empty sequence. Example: records
            // created at 09:00 and 11:00 select the 11:00 one.
            if (EventItems.Any()) SelectedEventItem = EventItems.OrderByDescending(e => e.CreatedDateTime).First();
        }

        public SafeObservable<EventHistory> EventItems { get; set; }

        public EventHistory SelectedEventItem
        {
            get { return m_SelectedEventItem; }
            set
            {
                // This is an identity check, so assigning an equal but distinct record still
                // raises the notification.
                if (!ReferenceEquals(m_SelectedEventItem, value))
                {
                    m_SelectedEventItem = value;
                    RaisePropertyChanged("SelectedEventItem");
                }
            }
        }
    }
}

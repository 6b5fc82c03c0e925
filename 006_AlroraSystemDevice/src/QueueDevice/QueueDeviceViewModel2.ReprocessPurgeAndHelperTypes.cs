/*
 * The reprocess and purge actions on queue messages call the host, re-run the message query so the
 * list shows the new state, and on failure log an error with its own event id and show an error
 * dialog. CompareOriginals loads two selected messages into the in and out viewers and runs a diff
 * between them. The helper types below hold the state of one query page and its label, and a
 * three-level binding tree of group, tab and queue nodes, each of which builds its icon and sorted
 * child view on first access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xaml;
using Aviad.WPF.Controls;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.MessageViewers;
using Alrora.Core.HL7;
using System.Windows.Input;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
    {
        /// <summary>
        /// Takes the ids of the given messages, sets all of them back to Queued through the host,
        /// then re-queries. Being async void, callers cannot await it, so every failure is handled
        /// by the catch below.
        /// </summary>
        public async void ReprocessAll( List<Alrora.Queue.Entity.Message> messages )
        {
            List<long> messageIdList = messages.Select( i => i.MessageId ).ToList();
            try
            {
                this.NotifyText = "Changing Message Status...";
                // The status change is awaited before the re-query so the new query sees the
                // updated statuses.
                await this._host.ChangeMessageStatusAsync( this._deviceUIParams, messageIdList, QueueType.Queued );
                await this.QueryForMessagesAsync( true, false, null );  // Run a new query to update what is visible
            }
            catch ( Exception ex )
            {
                this.NotifyText = string.Empty;
                string error = "Failed to re-queue message with exception:\n\n" + ex.GetExceptionChain( false );
                this._deviceUIParams.Logger.Write( EventSeverity.Error, 5103, error );
                this.DisplayErrorDialog( error );
            }
        }

        /// <summary>
        /// Returns a Task so callers can await the whole purge. IsPurging stays true while the host
        /// purge and the re-query run, and the finally block clears it on success or failure.
        /// </summary>
        public async Task PurgeAllMessagesAsync( List<Alrora.Queue.Entity.Message> messages )
        {
            try
            {
                List<long> messageIdList = messages.Select( i => i.MessageId ).ToList();
                this.IsPurging = true;
                await this._host.PurgeMessageListAsync( this._deviceUIParams, messageIdList );
                await this.QueryForMessagesAsync( true, false, null );
            }
            catch ( Exception ex )
            {
                string error = "Failed to purge messages:\n\n" + ex.GetExceptionChain( false );
                this._deviceUIParams.Logger.Write( EventSeverity.Error, 5234, error );
                this.DisplayErrorDialog( error );
            }
            finally
            {
                this.IsPurging = false;
            }
        }

        /// <summary>
        /// Compares the first two selected messages. It returns without a message if either viewer
        /// is not an Hl7Viewer, fewer than two messages are selected, either payload fails to load,
        /// or either payload is not an HL7Message.
        /// </summary>
        public async void CompareOriginals( object sender, RoutedEventArgs e )
        {
            try
            {
                Hl7Viewer inView = this.InOutViewers.InViewer as Hl7Viewer;
                Hl7Viewer outView = this.InOutViewers.OutViewer as Hl7Viewer;

                if ( inView == null || outView == null )
                    return;

                if ( this.SelectedMessages == null || this.SelectedMessages.Count < 2 )
                    return;

                Message msg1 = SelectedMessages[ 0 ];
                Message msg2 = SelectedMessages[ 1 ];

                // Both loads finish before the Object checks below, since Object is read only
                // after loading.
                await this.LoadMessageObjectAsync( msg1 );
                await this.LoadMessageObjectAsync( msg2 );

                if ( msg1 == null || msg2 == null || msg1.Object == null || msg2.Object == null )
                    return;

                HL7Message hl7Msg1 = msg1.Object as HL7Message;
                HL7Message hl7Msg2 = msg2.Object as HL7Message;

                if ( hl7Msg1 == null || hl7Msg2 == null )
                    return;

                inView.Message = hl7Msg1;
                outView.Message = hl7Msg2;
                // Each viewer follows the other's selection and compares against the other's
                // message, so differences show on both sides.
                outView.SynchronizeSelectionWith = inView;
                inView.SynchronizeSelectionWith = outView;
                outView.CompareTo = hl7Msg1;
                inView.CompareTo = hl7Msg2;

                // The diff runs only after both messages and both CompareTo targets are set.
                this.InOutViewers.RunMessageDiff();
                // The existing titles are kept and extended; for example an InTitle of "In" with
                // message id 42 becomes "In: Comparing with message id 42 -->".
                this.InOutViewers.InTitle = string.Format("{0}: Comparing with message id {1} -->", this.InOutViewers.InTitle, msg1.MessageId );
                this.InOutViewers.OutTitle = string.Format( "<-- Comparing with message id {0}: {1}", msg2.MessageId, this.InOutViewers.OutTitle );
            }
            catch ( Exception ex )
            {
                string error = string.Format( "Unexpected exception: {0}", ex.GetExceptionChain( false ) );
                this._deviceUIParams.Logger.Write( EventSeverity.Error, 5205, error );
                this.DisplayErrorDialog( error );
            }
        }

        /// <summary>
        /// Re-queues by range instead of by id list: the start and end range of the current query
        /// parameters are sent to the host with the given queue type, and the matching messages are
        /// set to Queued.
        /// </summary>
        public async void BulkReprocessAll( QueueType queueType )
        {
            // The indeterminate progress bar is added before the try so the finally block can
            // always remove it, whether the status change succeeds or throws.
            FrameworkElement ele = DeviceUIParams.ProgressBars.AddWithReturn<FrameworkElement>( WPFHelpers.CreateIndeterminateProgressBar() );
            try
            {
                this.NotifyText = "Changing Message Status...";

                var qparams = this.GetQueryParameters();

                await this._host.BulkChangeMessageStatusAsync( this._deviceUIParams, queueType, qparams.StartRange, qparams.EndRange, QueueType.Queued );
                await this.QueryForMessagesAsync( true, false, null );  // Run a new query to update the messages
            }
            catch ( Exception ex )
            {
                this.NotifyText = string.Empty;
                string error = "Failed to re-queue message with exception:\n\n" + ex.GetExceptionChain( false );
                this._deviceUIParams.Logger.Write( EventSeverity.Error, 5104, error );
                this.DisplayErrorDialog( error );
            }
            finally
            {
                DeviceUIParams.ProgressBars.Remove( ele );
            }
        }

        /// <summary>
        /// Passes the queue types and day interval to the host purge, restarts the device if
        /// requested, then refreshes the view with the last cached query. IsPurging covers the
        /// whole sequence.
        /// </summary>
        public async Task PurgeMessagesAsync( List<QueueType> queueTypes, int intervalDays, bool undeployDevice )
        {
            try
            {
                this.IsPurging = true;

                try
                {
                    await this._host.PurgeMessagesAsync( this._deviceUIParams, queueTypes, intervalDays );
                }
                finally
                {
                    // A device paused for the purge is set running again, whether or not the purge
                    // succeeds.
                    if ( undeployDevice )
                        await this._deviceUIParams.OwnerChannel.SetDeviceStateAsync( this._deviceUIParams.DeviceKey, DeviceState.Running );
                }

                // When no query has been cached yet there is nothing to refresh, so the re-query
                // is skipped.
                QueryInfoHolder2 queryInfoHolder = this._queryEntries.LastOrDefault();

                if ( queryInfoHolder != null )
                {
                    // Reuses the last request so the user's current filter and page are refreshed;
                    // the other methods pass null here instead.
                    await this.QueryForMessagesAsync( true, false, queryInfoHolder.queryRequest );
                }
            }
            catch ( Exception ex )
            {
                // A failed host purge reaches this catch only after the inner finally has run, so
                // the device is restarted before the error is logged and shown.
                string error = "Purge failed with the following exception:\n\n" + ex.GetExceptionChain( false );
                this._deviceUIParams.Logger.Write( EventSeverity.Error, 5235, error );
                this.DisplayErrorDialog( error );
            }
            finally
            {
                this.IsPurging = false;
            }
        }
    }

    /// <summary>
    /// Whether a cached page's total is the estimate (NO) or was counted exactly (YES).
    /// </summary>
    public enum EstimateFlag
    {
        NO,
        YES
    }

    /// <summary>
    /// Holds one cached query page: the request that produced it, the response, the zero-based page
    /// index and whether the total is an estimate.
    /// </summary>
    public class QueryInfoHolder2
    {
        private MessageQueryRequest m_queryRequest;
        private MessageQueryResponse m_queryResponse;
        private int m_queryPage;

        public MessageQueryRequest queryRequest
        {
            get
            {
                return this.m_queryRequest;
            }
            set
            {
                this.m_queryRequest = value;
            }
        }

        public MessageQueryResponse queryResponse
        {
            get
            {
                return this.m_queryResponse;
            }
            set
            {
                this.m_queryResponse = value;
            }
        }

        public EstimateFlag Estimate { get; set; }

        public int queryPage
        {
            get
            {
                return this.m_queryPage;
            }
            set
            {
                this.m_queryPage = value;
            }
        }

        public override string ToString()
        {
            // The row range is computed from the page size in the request. Example: page 2, Count
            // 50, 30 messages returned, TotalMatches 130 gives rowsBefore 100 and lastRow 130, so
            // the label is "101 to 130 of 130". Min caps lastRow if a response holds more than
            // Count messages. Both request and response must be set before this is called.
            int rowsBefore = this.queryPage * this.queryRequest.Count;
            int lastRow = rowsBefore + Math.Min(this.queryResponse.Messages.Count, this.queryRequest.Count);
            // An empty first page gets a fixed label instead of a range such as "1 to 0".
            if (this.queryPage == 0 && this.queryResponse.Messages.Count == 0)
                return "No Messages";
            // A TotalMatches of zero is treated as no known total, so the "of" part is left out.
            if (this.queryResponse.TotalMatches != 0)
                return string.Format("{0} to {1} of {2}", rowsBefore + 1, lastRow, this.queryResponse.TotalMatches);
            return string.Format("{0} to {1}", rowsBefore + 1, lastRow);
        }
    }


    /// <summary>
    /// Leaf node of the binding tree, one per queue; IsChannel returns true here and false on the
    /// tab and group nodes, which lets bindings tell the leaves apart. DataContext links the node
    /// back to its view model.
    /// </summary>
    public class QueueInfoContainer
    {
        private Image m_icon;

        public bool IsChannel
        {
            get
            {
                return true;
            }
        }

        public string Name { get; set; }

        public Guid Key { get; set; }

        public QueueDeviceViewModel2 DataContext { get; set; }

        public Image Icon
        {
            get
            {
                var src = m_icon;
                if (src != null)
                    return src;
                // The Image is built on the first get and cached, so later gets return the same
                // element. Being a WPF element, it belongs to the thread that first reads this
                // property.
                return m_icon = new Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/ChannelEvents.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None };
            }
        }
    }


    /// <summary>
    /// Middle node of the binding tree: holds the queue nodes of one tab and exposes them through a
    /// view sorted by Name.
    /// </summary>
    public class TabContainer
    {
        private readonly List<QueueInfoContainer> children = new List<QueueInfoContainer>();
        private Image m_icon;
        private ICollectionView m_childrenView;

        public string Name { get; set; }

        public bool IsChannel
        {
            get
            {
                return false;
            }
        }

        public Image Icon
        {
            get
            {
                var src = m_icon;
                if (src != null)
                    return src;
                return m_icon = new Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/Tab.png", UriKind.RelativeOrAbsolute )), Stretch = System.Windows.Media.Stretch.None };
            }
        }

        public List<QueueInfoContainer> Children
        {
            get
            {
                return this.children;
            }
        }

        public ICollectionView ChildrenView
        {
            get
            {
                if (this.m_childrenView == null)
                {
                    // The view is created once over the same list. A plain List raises no change
                    // events, so items added to Children afterwards show only after the view is
                    // refreshed.
                    this.m_childrenView = new ListCollectionView(this.Children);
                    this.m_childrenView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
                return this.m_childrenView;
            }
        }
    }

    /// <summary>
    /// Top node of the binding tree: holds tab nodes and uses the same lazy icon and Name-sorted
    /// child view as TabContainer.
    /// </summary>
    public class GroupContainer
    {
        private readonly List<TabContainer> children = new List<TabContainer>();
        private Image m_icon;
        private ICollectionView m_childrenView;

        public string Name { get; set; }

        public bool IsChannel
        {
            get
            {
                return false;
            }
        }

        public Image Icon
        {
            get
            {
                var src = m_icon;
                if (src != null)
                    return src;
                return m_icon = new Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri( "pack://application:,,,/Alrora.System.Device;component/Images/Groups.png", UriKind.RelativeOrAbsolute )), Stretch = System.Windows.Media.Stretch.None };
            }
        }

        public List<TabContainer> Children
        {
            get
            {
                return this.children;
            }
        }

        public ICollectionView ChildrenView
        {
            get
            {
                if (this.m_childrenView == null)
                {
                    this.m_childrenView = new ListCollectionView(this.Children);
                    this.m_childrenView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
                return this.m_childrenView;
            }
        }
    }
}

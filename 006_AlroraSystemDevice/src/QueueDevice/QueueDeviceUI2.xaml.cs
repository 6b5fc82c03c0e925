/*
 * Code-behind for a WPF queue device view whose state and commands all live in a
 * QueueDeviceViewModel2 set as the DataContext in the constructor. The constructor also moves a
 * processing-history tool window and an "edit and continue" text block from the control's
 * resources into the view model's in/out viewer containers. Grid event handlers keep the view
 * model's selection, focus flag, sort direction and processing-history expansion in step with the
 * user's clicks. The context menu is built on first request, cached, and each item is bound to a
 * view-model command through a shared DataContext.
 */
namespace Alrora.SystemDevice.QueueDevice
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Alrora.Core;
	using Alrora.Queue.Entity;

    public partial class QueueDeviceUI2 : UserControl, IEmbeddedHelpFile, IDeviceInfoControls, IDeviceContextMenuItems
    {
       #region Fields
        /// <summary>
        /// The same instance is the DataContext, so event handlers can change it directly and
        /// bindings on menu items and resources see the change.
        /// </summary>
        private readonly QueueDeviceViewModel2 _QueueDeviceViewModel;
		/// <summary>
		/// Built lazily on the first read of DeviceContextMenuItems and returned unchanged on every
		/// read after that.
		/// </summary>
		private List<MenuItem> _DeviceContextMenuItems;
		private string _CachePath;
		#endregion Fields


		#region Constructors
        public QueueDeviceUI2(QueueDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            InitializeComponent();

            // This must run before the resource blocks below, which copy this.DataContext into the
            // resources they attach.
            this.DataContext = _QueueDeviceViewModel = new QueueDeviceViewModel2(config, deviceUIParams);

            #region Add Tab for Processing History
            // A failure here is logged with its exception chain, and construction goes on without
            // the history tab.
            try
            {
                ActiproSoftware.Windows.Controls.Docking.ToolWindow toolWindow = this.Resources["ProcessingHistoryTab"] as ActiproSoftware.Windows.Controls.Docking.ToolWindow;
                if (toolWindow != null)
                {
                    toolWindow.DataContext = this.DataContext;
					// The tool window is a resource of this control, not part of its visual tree,
					// so it gets the DataContext by hand before it joins the output container.
					_QueueDeviceViewModel.InOutViewers.InOutControl.OutToolWindowContainer.Items.Add(toolWindow);
                }
            }
			catch (Exception ex)
			{
				_QueueDeviceViewModel.DeviceUIParams.Logger.Write(EventSeverity.Error, 0, "Couldn't load the processing history tab: {0}", ex.GetExceptionChain());
			}
            #endregion Add Tab for Processing History

            #region Add "Edit and Continue" Message
            // Any exception in this block is discarded, so the control is still constructed if the
            // text block cannot be attached.
            try
            {
                System.Windows.Controls.TextBlock TBeditAndContinue = this.Resources["editAndContinue"] as System.Windows.Controls.TextBlock;
                if (TBeditAndContinue != null)
                {
                    TBeditAndContinue.DataContext = this.DataContext;
					_QueueDeviceViewModel.InOutViewers.InOutControl.InContainer.Children.Add(TBeditAndContinue);
                }
            }
			catch
			{
			}
            #endregion Add "Edit and Continue" Message
        }
		#endregion Constructors


        #region Event Handlers
		#region MessagesTable_MessageSelect
        /// <summary>
        /// Works with MessagesTable_GotFocus. That handler sets FocusInDetailGrid on the selected
        /// message, and a later click on that row's cells clears the flag. If the clicked message
        /// is still the selected one, it is re-selected to refresh the details. For example, select
        /// row A, focus moves away and back, so A's flag is set; clicking A again resets
        /// SelectedMessage to A. Clicking a different row B does nothing here, because B's flag was
        /// never set.
        /// </summary>
        private void MessagesTable_MessageSelect(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that reach the row's cells count; clicks from other parts of the row
            // return early.
            if (!(e.Source is System.Windows.Controls.Primitives.DataGridCellsPresenter))
				return;

            DataGridRow row = sender as DataGridRow;

            if (row == null)
				return;
			else
            {
                Message message = row.Item as Message;

				if (message == null || !message.FocusInDetailGrid)
					return;

				message.FocusInDetailGrid = false;

				if (message == _QueueDeviceViewModel.SelectedMessage)
				{
					_QueueDeviceViewModel.SelectedMessage = null;	// This forces a refresh of the details, if the same row is clicked twice.
					_QueueDeviceViewModel.SelectedMessage = message;
				}
            }
        }
		#endregion MessagesTable_MessageSelect


		#region MessagesTable_GotFocus
        /// <summary>
        /// Hard-casts SelectedMessage to Message, so the selection is expected to hold Message
        /// entities.
        /// </summary>
        private void MessagesTable_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
			if (_QueueDeviceViewModel.SelectedMessage == null)
				return;

            ((Message)_QueueDeviceViewModel.SelectedMessage).FocusInDetailGrid = true;
        }
		#endregion MessagesTable_GotFocus
        #endregion Event Handlers


		#region Properties
		#region EmbeddedHelpFile
        /// <summary>
        /// Returns no stream; help comes from the fixed web address in FileName instead. Both
        /// members are virtual, so a derived control can supply its own.
        /// </summary>
        public virtual System.IO.Stream GetHelpFile()
        {
            return null;
        }

        public virtual string FileName
        {
            get { return "http://help.peldalix.com/devices/sqlserverqueue/"; }
        }

        public string Keyword { get { return String.Empty; } }
        #endregion EmbeddedHelpFile


		#region CachePath
        public string CachePath
        {
            get { return _CachePath; }
            set { _CachePath = value; }
        }
		#endregion CachePath


		#region ProcessingHistoryExpandClick
        /// <summary>
        /// Handles a click on a row's expander image. The message comes from the image's
        /// DataContext, so each row's expander acts on its own message, not on the grid's
        /// selection.
        /// </summary>
        private void ProcessingHistoryExpandClick(object sender, MouseButtonEventArgs e)
        {
            Image processingHistoryExpander = sender as Image;
            
            if (processingHistoryExpander == null)
				return;

            Message message = processingHistoryExpander.DataContext as Message;
            
            if (message == null)
                return;

            this.StateProcessingHistoryExpander(message);
            // Marks the mouse event handled so it stops routing to the elements that contain the
            // image.
            e.Handled = true;
        }
		#endregion ProcessingHistoryExpandClick


		#region ProcessingHistoryExpandSelectedMessageClick
        /// <summary>
        /// Only left-button clicks toggle; unlike the per-row expander, this handler does not mark
        /// the event handled.
        /// </summary>
        private void ProcessingHistoryExpandSelectedMessageClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
				return;

            this.StateProcessingHistoryExpander(this._QueueDeviceViewModel.SelectedMessage as Message);
        }
		#endregion ProcessingHistoryExpandSelectedMessageClick


        #region StateProcessingHistoryExpander
        /// <summary>
        /// Accordion behaviour: every other message is collapsed, then the target is toggled. For
        /// example, with A expanded, clicking B collapses A and expands B, and clicking B again
        /// collapses B. Messages without processing history, and a null message, change nothing.
        /// </summary>
        private void StateProcessingHistoryExpander(Message message)
        {
            if (message == null || !message.HasProcessingHistory)
            {
                return;
            }

			foreach (Message messageItem in this._QueueDeviceViewModel.Messages.Cast<Message>())
			{
				if (messageItem == message)
					continue;

				messageItem.IsProcessingHistoryExpanded = false;
			}

			message.IsProcessingHistoryExpanded = !message.IsProcessingHistoryExpanded;
        }
        #endregion StateProcessingHistoryExpander
        #endregion Properties


		#region IDeviceInfoControls

		/// <summary>
		/// Returns null if the ButtonBar resource is missing. Each read re-assigns its DataContext
		/// to the view model before returning it.
		/// </summary>
		public System.Windows.FrameworkElement DeviceInfobarControl
		{
			get
			{
				System.Windows.FrameworkElement buttonBar = this.Resources["ButtonBar"] as System.Windows.FrameworkElement;

				if (buttonBar == null)
					return null;

				buttonBar.DataContext = this._QueueDeviceViewModel;
				return buttonBar;
			}
		}

		#endregion IDeviceInfoControls


		#region IDeviceContextMenuItems

		/// <summary>
		/// The first read builds every item and stores the list. Later reads return that same list
		/// and its MenuItem instances.
		/// </summary>
		public List<MenuItem> DeviceContextMenuItems
		{
			get
			{
				if (this._DeviceContextMenuItems != null)
					return this._DeviceContextMenuItems;
				else
				{
					this._DeviceContextMenuItems = new List<MenuItem>();

					MenuItem historicalMessageCountMenu = new MenuItem
					{
						Header = "Show Historical Counts...",
					};

					historicalMessageCountMenu.Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/HistoricalQueueCount.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None };

					// Each item gets the view model as DataContext explicitly, so the string paths
					// in SetBinding resolve against the view model's properties.
					historicalMessageCountMenu.DataContext = this.DataContext;
					historicalMessageCountMenu.SetBinding(MenuItem.CommandProperty, "HistoricalMessageCountCommand");
					this._DeviceContextMenuItems.Add(historicalMessageCountMenu);

					MenuItem manuallyQueueMessage = new MenuItem { Header = "Manually Queue Message...", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/ManuallyQueueMessage.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					manuallyQueueMessage.DataContext = this.DataContext;
					manuallyQueueMessage.SetBinding(MenuItem.CommandProperty, "ManuallyQueueMessageCommand");
					this._DeviceContextMenuItems.Add(manuallyQueueMessage);

					MenuItem reprocessAll = new MenuItem { Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/BulkReprocessMessage.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					reprocessAll.DataContext = this.DataContext;
					reprocessAll.SetBinding(MenuItem.CommandProperty, "ReprocessAllCommand");
					// With no fixed Header, the text shown comes only from the view model's
					// ReprocessAllHeader.
					reprocessAll.SetBinding(MenuItem.HeaderProperty, "ReprocessAllHeader"); // Start out as Reprocess All Messages... but change to Stop Reprocessing all Messages if a reprocessing query is active.
					this._DeviceContextMenuItems.Add(reprocessAll);

					MenuItem purgeAll = new MenuItem { Header = "Purge All & Reset Counters", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/PurgeAll.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					purgeAll.DataContext = this.DataContext;
					purgeAll.SetBinding(MenuItem.CommandProperty, "PurgeAllCommand");
					this._DeviceContextMenuItems.Add(purgeAll);

					MenuItem purgeSelected = new MenuItem { Header = "Bulk Purge Messages...", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/PurgeResetQueue.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					purgeSelected.DataContext = this.DataContext;
					purgeSelected.SetBinding(MenuItem.CommandProperty, "ComplexPurgeCommand");
					this._DeviceContextMenuItems.Add(purgeSelected);

					// Gets its subitems from the view model's Groups collection rather than fixed
					// entries. Each subitem shows its Name and is styled by the
					// QueueContextMenuStyle resource.
					MenuItem bulkReprocessTo = new MenuItem { Header = "Bulk Copy Messages to Queue...", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueToQueue.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None }, DataContext = this.DataContext, DisplayMemberPath = "Name" };
					bulkReprocessTo.SetBinding(ItemsControl.ItemsSourceProperty, "Groups");
					bulkReprocessTo.ItemContainerStyle = (System.Windows.Style)this.Resources["QueueContextMenuStyle"];
					this._DeviceContextMenuItems.Add(bulkReprocessTo);

					// Has no command of its own and only opens its two subitems. Those share
					// ExportQueryToFileCommand and differ only in CommandParameter: "0" under
					// "Pre-processed Messages" and "1" under "Processed Messages".
					MenuItem exportbulkMessages = new MenuItem { Header = "Bulk Export Messages to File...", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueToFile.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None }, DataContext = this.DataContext };
					this._DeviceContextMenuItems.Add(exportbulkMessages);

					MenuItem preprocessedMessages = new MenuItem { Header = "Pre-processed Messages", DataContext = this.DataContext, CommandParameter = "0", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueIn.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					preprocessedMessages.SetBinding(MenuItem.CommandProperty, "ExportQueryToFileCommand");
					exportbulkMessages.Items.Add(preprocessedMessages);

					MenuItem processedMessages = new MenuItem { Header = "Processed Messages", DataContext = this.DataContext, CommandParameter = "1", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueOut.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					processedMessages.SetBinding(MenuItem.CommandProperty, "ExportQueryToFileCommand");
					exportbulkMessages.Items.Add(processedMessages);

					// Same layout as the file-export menu, but both subitems bind
					// ExportQueryToHl7SpyCommand, with the same "0" and "1" parameters.
					MenuItem exportToHL7Spy = new MenuItem { Header = "Bulk Export Messages to HL7Spy...", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueToHL7Spy.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None }, DataContext = this.DataContext };
					this._DeviceContextMenuItems.Add(exportToHL7Spy);

					MenuItem preprocessedMessagesHL7 = new MenuItem { Header = "Pre-processed Messages", DataContext = this.DataContext, CommandParameter = "0", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueIn.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					preprocessedMessagesHL7.SetBinding(MenuItem.CommandProperty, "ExportQueryToHl7SpyCommand");
					exportToHL7Spy.Items.Add(preprocessedMessagesHL7);

					MenuItem processedMessagesHL7 = new MenuItem { Header = "Processed Messages", DataContext = this.DataContext, CommandParameter = "1", Icon = new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.System.Device;component/Images/QueueOut.png", UriKind.RelativeOrAbsolute)), Stretch = System.Windows.Media.Stretch.None } };
					processedMessagesHL7.SetBinding(MenuItem.CommandProperty, "ExportQueryToHl7SpyCommand");
					exportToHL7Spy.Items.Add(processedMessagesHL7);

					return this._DeviceContextMenuItems;
				}
			}
		}

		#endregion IDeviceContextMenuItems


		#region DataGrid_SelectionChanged
		/// <summary>
		/// Replaces SelectedMessages with a new list of the grid's current selection on each
		/// change, so the view model holds a snapshot rather than the grid's live collection.
		/// </summary>
		private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var dataGrid = sender as DataGrid;
			
			if (dataGrid == null)
				return;

			this._QueueDeviceViewModel.SelectedMessages = dataGrid.SelectedItems.Cast<Message>().ToList();
		}
		#endregion DataGrid_SelectionChanged


		#region DataGrid_CopyMessageKeys_Executed
		/// <summary>
		/// Copies only the text of the current cell (current column, current row). Nothing is
		/// copied if there is no current column or the cell content is not a TextBlock.
		/// </summary>
		private void DataGrid_CopyMessageKeys_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Get access to the DataGird.
			// Get the cell that is selected.
			// Set the clipboard to contain the cell's text.

			var dataGridSender = sender as DataGrid;

			if (dataGridSender == null || dataGridSender.CurrentColumn == null)
				return;

			var cellContent = dataGridSender.CurrentColumn.GetCellContent(dataGridSender.CurrentItem) as TextBlock;

			if (cellContent == null)
				return;

			System.Windows.Clipboard.SetText(cellContent.Text);
		}
		#endregion DataGrid_CopyMessageKeys_Executed


		#region PreviewMouseWheelEventHandler...

		#region DataGrid_PreviewMouseWheel
		/// <summary>
		/// Marks the wheel event handled, then raises a fresh MouseWheel event with the same delta
		/// on the DataGrid that WPFHelpers.GetParentOfType finds from the sender. Scrolling over
		/// the sender then moves that grid instead of being used up by the sender.
		/// </summary>
		private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			e.Handled = true;

			MouseWheelEventArgs eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = DataGrid.MouseWheelEvent, Source = sender };

			DataGrid eventArgsParent = WPFHelpers.GetParentOfType((System.Windows.FrameworkElement)sender, typeof(System.Windows.Controls.DataGrid), false) as DataGrid;

			if (eventArgsParent != null)
				eventArgsParent.RaiseEvent(eventArgs);
		}
		#endregion DataGrid_PreviewMouseWheel

		#endregion PreviewMouseWheelEventHandler...


		#region DataGrid_Sorting
		/// <summary>
		/// Because e.Handled is set for every column, the grid's built-in sorting never runs. The
		/// only effect is flipping ProcessingHistorySortedAsc when the header at display index 0 is
		/// clicked; clicks on other headers do nothing.
		/// </summary>
		private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			const int columIndex = 0;

			// first column is always MessageKey, which is not an integer, therefore we switch it back to the default table sorting by MessageKeys
			if (e.Column.DisplayIndex == columIndex)
			{
				this._QueueDeviceViewModel.ProcessingHistorySortedAsc = !_QueueDeviceViewModel.ProcessingHistorySortedAsc;
			}

			e.Handled = true;
		}
		#endregion DataGrid_Sorting


		#region MessagesTabHeader_Click
		/// <summary>
		/// Switching QueueView in the view model drives which view is shown. The Settings handler
		/// below does the same with QueueView.Settings.
		/// </summary>
		private void MessagesTabHeader_Click(object sender, MouseButtonEventArgs e)
		{
			this._QueueDeviceViewModel.QueueView = QueueView.Messages;
		}
		#endregion MessagesTabHeader_Click


		#region SettingsTabHeader_Click
		private void SettingsTabHeader_Click(object sender, MouseButtonEventArgs e)
		{
			this._QueueDeviceViewModel.QueueView = QueueView.Settings;
		}
		#endregion SettingsTabHeader_Click


		#region autoCompleteTextBox_ItemsSelected
		/// <summary>
		/// Replaces the text with the first selected item's string, closes the suggestion popup and
		/// selects all of the text.
		/// </summary>
		private void autoCompleteTextBox_ItemsSelected(object sender, Aviad.WPF.Controls.ItemsSelectedEventArgs e)
		{
			Aviad.WPF.Controls.AutoCompleteTextBox autoCompleteTextBox = sender as Aviad.WPF.Controls.AutoCompleteTextBox;

			if (autoCompleteTextBox == null)
				return;

			autoCompleteTextBox.Text = e.SelectedItems[0].ToString();
			autoCompleteTextBox.ClosePopup();
			autoCompleteTextBox.SelectAll();
		}
		#endregion autoCompleteTextBox_ItemsSelected


		#region TabControl_SelectionChanged
		/// <summary>
		/// SelectionChanged is a routed event, so this also runs for selection changes that bubble
		/// up from selectors inside the tab control. GetMessageRetention is called on each such
		/// change while the retention tab is selected.
		/// </summary>
		private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (this.MessageRetentionTab.IsSelected)
				this._QueueDeviceViewModel.GetMessageRetention();
		}
		#endregion TabControl_SelectionChanged
	}
}

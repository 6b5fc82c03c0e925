/*
 * Shows a window that hosts an event viewer preset to one channel and device. The parameterless
 * constructor builds the UI and closes the dialog when the application's main window closes. The
 * other constructor builds the viewer model, sets its date and filters while SuspendQuerying is
 * true, runs one query and places the viewer in the window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Alrora.Core;

namespace Alrora.Client
{
    [ExcludeFromCodeCoverage]
    public partial class EventDialog : Window
    {
        public EventDialog()
        {
            InitializeComponent();

            if (Application.Current != null)
            {
                Application.Current.MainWindow.Closing += (o, e) => Close();
            }
        }
        public EventDialog(ChannelVm channelVm, DeviceVm deviceVm):this()
        {
            // When channelVm is null, the channel is taken from deviceVm, so deviceVm must then be
            // non-null.
            var vm = channelVm ?? deviceVm.Channel;
            var viewerVm = new EventViewerViewModel(vm.Tab.Group.Server.MainWindowVm);
            var viewerUi = new EventViewerUI {DataContext = viewerVm, DetailsRow = { Height= new GridLength(160)} };
           
            viewerVm.SuspendQuerying = true;
            viewerVm.CustomDateRangeEnd = DateTime.UtcNow;
            viewerVm.ClearEventsChannelFilter = viewerVm.SelectedChannel = vm;
            // With no device given, the channel's AllDevice entry is selected.
            viewerVm.SelectedDevice = deviceVm ?? vm.AllDevice;
            viewerVm.SuspendQuerying = false;
            viewerVm.QueryForEvents(true, false);


            eventsUiContainer.Content = viewerUi;
        }
    }

    
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Core;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class PurgeMessages : WindowBase 
    {
        private readonly QueueDeviceViewModel2 _vm;
        
      	public PurgeMessages(QueueDeviceViewModel2 vm)
		{
			InitializeComponent();

            _vm = vm;
            this.DataContext = this;
            
            try
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch{
            }
		}

        public bool Processed
        {
            get { return _Processed; }
            set { if (_Processed != value) { _Processed = value; RaisePropertyChanged("Processed"); } }
        }
        private bool _Processed;

        public bool Filtered
        {
            get { return _Filtered; }
            set { if (_Filtered != value) { _Filtered = value; RaisePropertyChanged("Filtered"); } }
        }
        private bool _Filtered;

        public bool Errored
        {
            get { return _Errored; }
            set { if (_Errored != value) { _Errored = value; RaisePropertyChanged("Errored"); } }
        }
        private bool _Errored;

        public bool Queued
        {
            get { return _Queued; }
            set { if (_Queued != value) { _Queued = value; RaisePropertyChanged("Queued"); } }
        }
        private bool _Queued;

        public int OlderThanDays
        {
            get { return _OlderThanDays; }
            set { if (_OlderThanDays != value) { _OlderThanDays = value; RaisePropertyChanged("OlderThanDays"); } }
        }
        private int _OlderThanDays;

        private async void OkClick(object sender, RoutedEventArgs e)
        {
            var queues = new List<QueueType>();
            if (this.Processed && this.Filtered && this.Errored && this.Queued)
                queues.Add(QueueType.All);
            else
            {
                if (this.Processed) queues.Add(QueueType.Processed);
                if (this.Filtered) queues.Add(QueueType.Filtered);
                if (this.Errored) queues.Add(QueueType.Error);
                if (this.Queued) queues.Add(QueueType.Queued);
            }

            if(queues.Count == 0) 
                Close();
            else
            {
                var state = _vm.DeviceUIParams.OwnerChannel.GetDeviceState(_vm.DeviceUIParams.DeviceKey);
                var paused = false;
                if (_vm.DeviceUIParams.OwnerChannel.IsChannelRunning &&
                    state == DeviceState.Running)
                {
                    var ok = MessageDialog.Show("This channel is currently running. The queue device must be paused before purging can continue. Continue?", "Pause?",
                        false, MessageDialogStyle.YesNo);

                    if (ok == null || ok.Value == false)
                        return;
                    await _vm.DeviceUIParams.OwnerChannel.SetDeviceStateAsync(_vm.DeviceUIParams.DeviceKey, DeviceState.Paused);
                    paused = true;
                }

                Close();

                var progress = _vm.DeviceUIParams.ProgressBars.AddWithReturn<FrameworkElement>(WPFHelpers.CreateIndeterminateProgressBar());
                try
                {
                    _vm.NotifyText = "Purge in progress...";

                    await _vm.PurgeMessagesAsync(queues, this.OlderThanDays, paused);
                }
                finally
                {
                    _vm.DeviceUIParams.ProgressBars.Remove(progress);
                }
            }
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

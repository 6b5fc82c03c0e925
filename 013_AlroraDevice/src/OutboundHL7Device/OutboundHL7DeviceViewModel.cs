/*
 * Backs the outbound HL7 device dialog. The constructor stores the configuration and UI
 * parameters, gets an IOutboundHL7Device proxy, and then starts two asynchronous loads through it.
 * One load fills LocalEndpoints with the endpoints the proxy reports. The other stores the HL7 log
 * folder path in HL7LogLocation, which raises a change notification. OpenLogFolderCommand opens
 * that folder in Explorer and is enabled only when the UI runs on the server, and errors from the
 * endpoint load or from opening the folder are shown with DisplayErrorDialog.
 */
using System.Diagnostics;
using System.Windows.Input;
using System.Collections.Generic;
using Alrora.Core;
using System.Collections.ObjectModel;

namespace Alrora.Device.OutboundHL7Device
{
    /// <summary>
    /// ViewModel for the OutboundHL7Device dialog
    /// </summary>
    public class OutboundHL7DeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="config">The current OutboundHL7DeviceConfiguration</param>
        /// <param name="deviceUiParams">Contains the IDataFlowEngineClient</param>
        public OutboundHL7DeviceViewModel(OutboundHL7DeviceConfiguration config, IDeviceUIParams deviceUiParams)
        {
            this._config = config;
            _deviceUiParams = deviceUiParams;      
            // The proxy must be set before the two Init calls because both use it, and the
            // constructor returns without waiting for either load to finish.
            _hl7Service = deviceUiParams.GetServerDeviceProxy<IOutboundHL7Device>();
            InitLocalEndPoints();
            InitHL7LogLocation();
        }

        // avoiding unnecesary awaits for the page to load properly

        private async void InitLocalEndPoints()
        {
            try
            {
                // Clearing first keeps a repeated call from appending the endpoints twice.
                LocalEndpoints.Clear();
                var endpoints = await _hl7Service.GetLocalEndpointsAsync();
                LocalEndpoints.AddRange(endpoints);
            }
            catch (System.Exception e)
            {
                DisplayErrorDialog(e);
            }
        }

        /// <summary>
        /// Caches the HL7 log folder location so the user can access it without having to
        /// open every possible alrora root folder.
        /// </summary>
        private async void InitHL7LogLocation()
        {
            // Any failure here is swallowed and HL7LogLocation stays null, so OpenLogFolder then
            // does nothing.
            try
            {
                var location = await _hl7Service.GetHl7LogLocationAsync();
                HL7LogLocation = location;
            }
            catch { }
        }

        private RelayCommand _openLogFolder;
        public ICommand OpenLogFolderCommand
        {
            get
            {
                // The command is created on first access and reused after that, and its
                // can-execute check reads IsRunningOnServer.
                return _openLogFolder ?? (this._openLogFolder = new RelayCommand(this.OpenLogFolder, this.CanOpenLogFolder));
            }
        }

        public ObservableCollection<string> LocalEndpoints
        {
            get { return this._localEndpoints; }
        }

        /// <summary>
        /// Gets the OutboundHL7DeviceConfiguration
        /// </summary>
        public OutboundHL7DeviceConfiguration Config
        {
            get { return this._config; }
        }

        private string _logLocation;
        public string HL7LogLocation
        {
            get { return this._logLocation; }
            set
            {
                // Raising the notification only on a real change avoids needless binding updates.
                if (this._logLocation != value)
                {
                    this._logLocation = value;
                    this.RaisePropertyChanged("HL7LogLocation");
                }
            }
        }

        private void OpenLogFolder()
        {
            try
            {
                // A null or whitespace path, as before the load has finished, skips the launch.
                if (!string.IsNullOrWhiteSpace(HL7LogLocation))
                {
                    Process.Start("explorer.exe", HL7LogLocation);
                }
            }
            catch (System.Exception e)
            {
                DisplayErrorDialog(e);                
            }
        }

        /// <summary>
        /// This adapter matches the RelayCommand delegate signature, and its argument is ignored.
        /// </summary>
        private void OpenLogFolder(object x)
        {
            OpenLogFolder();
        }

        private bool CanOpenLogFolder(object x)
        {
            return _deviceUiParams.IsRunningOnServer;
        }

        private readonly ObservableCollection<string> _localEndpoints = new ObservableCollection<string>();

        private readonly OutboundHL7DeviceConfiguration _config;
        private readonly IDeviceUIParams _deviceUiParams;
        private readonly IOutboundHL7Device _hl7Service;
    }

}

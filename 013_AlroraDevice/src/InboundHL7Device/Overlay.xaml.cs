/*
 * Shows the port-check text for a device channel and offers a command that selects the device by
 * its key. After the DataContext is set to an IDeviceUIParams, the control subscribes to that
 * object's channel events. The port-check text is cleared when the channel enters Running, and
 * both the text and the key are cleared just before the channel stops. An empty key disables the
 * navigation command.
 */
using Alrora.Core;
using System;
using System.Windows;
using System.Windows.Input;

namespace Alrora.Device.InboundHL7Device
{
    public partial class Overlay : UserControlBase
    {
        #region [ Fields ]
        IDeviceUIParams _deviceParams;
        string _portCheckString = string.Empty;
        System.Guid _deviceKey;
        RelayCommand _navToDeviceCommand;
        #endregion

        #region [ Constructor ]

        public Overlay()
        {
            InitializeComponent();
        }

        public Overlay(InboundHL7DeviceConfiguration config)
            : this()
        {
            // Only this constructor hooks DataContextChanged; an Overlay built with the
            // parameterless constructor never subscribes to channel events.
            DataContextChanged += OverlayDataContextChanged;
        }

        #endregion

        #region [ Properties ]

        #region Property: DeviceKey

        Guid DeviceKey
        {
            get { return _deviceKey; }
            set { _deviceKey = value; }
        }

        #endregion

        #region Property: PortCheckString

        public string PortCheckString
        {
            get
            {
                return _portCheckString;
            }
            set
            {
                // Returning early keeps PropertyChanged from firing when the value is unchanged.
                if (Equals(_portCheckString, value))
                {
                    return;
                }
                _portCheckString = value;
                RaisePropertyChanged("PortCheckString");
            }
        }
        #endregion

        #region Property: NavToDeviceRule

        /// <summary>
        /// Built on first access and then cached; the command can run only while DeviceKey is not
        /// Guid.Empty.
        /// </summary>
        public ICommand NavToDeviceCommand { get { return _navToDeviceCommand ?? (_navToDeviceCommand = new RelayCommand(p => OnNavToDevice(p), p => CanNavToDevice(p))); } }

        #endregion

        #endregion

        #region [ Methods ]

        #region [ Private Methods ]

        void OverlayDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // A DataContext of any other type leaves _deviceParams null, which turns both channel
            // handlers into no-ops.
            _deviceParams = DataContext as IDeviceUIParams;
            if (_deviceParams == null)
            {
                return;
            }

            _deviceParams.OnChannelStateChanged += OnChannelStateChanged;
            _deviceParams.OnBeforeChannelStopped += OnDeviceBeforeChannelStopped;
        }

        void OnChannelStateChanged(object sender, ChannelStateChangedEventArgs e)
        {
            if (_deviceParams == null)
            {
                return;
            }
            // The new state arrives as a string, so it is compared with the name of
            // ChannelState.Running.
            if (e.NewChannelState == ChannelState.Running.ToString())
            {
                PortCheckString = string.Empty;
            }
        }

        void OnDeviceBeforeChannelStopped(object sender, EventArgs e)
        {
            if (_deviceParams == null)
            {
                return;
            }
            PortCheckString = string.Empty;
            // An empty key makes CanNavToDevice return false.
            DeviceKey = Guid.Empty;
        }

        #region Event Handler: OnNavToDevice

        void OnNavToDevice(object param)
        {
            _deviceParams.SelectDevice(DeviceKey);
        }

        #region CanExecute

        bool CanNavToDevice(object param)
        {
            return DeviceKey != Guid.Empty;
        }

        #endregion

        #endregion
        #endregion
        #endregion
    }
}

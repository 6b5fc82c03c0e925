using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device.OutboundHL7Device
{
    public partial class OutboundHL7DeviceUI : UserControl
    {
        public OutboundHL7DeviceUI(OutboundHL7DeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            this.InitializeComponent();
            this.DataContext = new OutboundHL7DeviceViewModel(config, deviceUIParams);
        }
    }
}

using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device.InboundHL7Device
{
    public partial class InboundHL7DeviceUI : UserControl
    {
        public InboundHL7DeviceUI(InboundHL7DeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            this.Resources.Add("PortsListToStringConverter", new PortsListToStringConverter());
            this.InitializeComponent();
            this.DataContext = new InboundHL7DeviceViewModel(config, deviceUIParams);
        }
    }
}

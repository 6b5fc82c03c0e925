using Alrora.Core;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Alrora.Device.OutboundHL7Device
{
    public class OutboundHL7DeviceConfigurationFactory : BaseDeviceFactory<OutboundHL7DeviceConfiguration>
    {
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            return new OutboundHL7DeviceUI(this.Configuration, deviceUI);
        }

        private BitmapImage _deviceImage;
        public override BitmapImage DeviceImage
        {
            get
            {
                if (_deviceImage == null)
                {
                    _deviceImage = new BitmapImage();
                    _deviceImage.BeginInit();
                    _deviceImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.OutboundHL7Device.HL7OutIcon.png");
                    _deviceImage.EndInit();
                }
                return _deviceImage;
            }
        }

        public override string[] Categories
        {
            get { return new[] { DeviceCategories.HL7, DeviceCategories.NetworkIO }; }
        }

        public override List<string> Keywords
        {
            get
            {
                return new List<string>
                {
                    this.Configuration.Destination.Port.ToString(CultureInfo.InvariantCulture),
                    this.Configuration.Destination.Host
                };
            }
        }
    }
}

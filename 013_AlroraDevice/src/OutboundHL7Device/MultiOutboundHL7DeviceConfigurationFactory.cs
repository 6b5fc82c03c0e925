/*
 * Supplies the device framework with the editor, icon, category and keywords for the
 * multi-outbound HL7 device, all built from the Configuration held by BaseDeviceFactory. The
 * editor and the keywords read that same configuration instance.
 */
using Alrora.Core;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Alrora.Device.OutboundHL7Device
{
    public class MultiOutboundHL7DeviceConfigurationFactory : BaseDeviceFactory<MultiOutboundHL7DeviceConfiguration>
    {
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            // The editor receives this factory's configuration object itself, so its edits change
            // that object directly.
            return new MultiOutboundHL7DeviceUI(this.Configuration);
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
                    // Loaded from the embedded resource on first read and reused afterwards.
                    _deviceImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.MultiOutboundHL7Device.MultiOutboundHl7Icon.png");
                    _deviceImage.EndInit();
                }
                return _deviceImage;
            }
        }

        public override string[] Categories
        {
            get { return new string[] { "Testing" }; }
        }

        public override List<string> Keywords
        {
            get
            {
                var keywords = new List<string>();
                // The port is formatted with the invariant culture so its text does not vary by
                // locale; reading Destination creates a default destination if none exists yet.
                keywords.Add(this.Configuration.Destination.Port.ToString(CultureInfo.InvariantCulture));
                keywords.Add(this.Configuration.Destination.Host);
                return keywords;
            }
        }
    }
}

/*
 * Plugs the HL7-to-XML configuration into the device framework by supplying its settings UI, its
 * icon and its categories.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;

// ReSharper disable once CheckNamespace
namespace Alrora.Device
{
    public class HL7XmlConfigurationFactory : BaseDeviceFactory<HL7XmlConfiguration>
    {
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            // The UI is given the factory's Configuration, so edits made there apply to that same
            // object.
            return new HL7XmlUI(Configuration, deviceUI);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                // The icon is decoded once from an embedded resource and then cached; StreamSource
                // must be set between BeginInit and EndInit.
                if (deviceImage == null)
                {
                    deviceImage = new BitmapImage();
                    deviceImage.BeginInit();
                    deviceImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.HL7_XML_Device.HL7XmlIcon.png");
                    deviceImage.EndInit();
                }
                return deviceImage;
            }
        }

        private BitmapImage deviceImage;

        public override string[] Categories
        {
            get
            {
                // A new array is returned on each call.
                return new[] { DeviceCategories.HL7, DeviceCategories.XML };
            }
        }
    }
}

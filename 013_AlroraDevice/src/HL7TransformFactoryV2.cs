/*
 * Supplies the editor control, icon and catalogue categories for the V2 transform device, which
 * names this factory in its DevicePlugin attribute. GetUserInterface passes the factory's
 * Configuration to the editor.
 */
using System.Windows;
using System.Reflection;
using Alrora.Core;
using System.Windows.Media.Imaging;
using Alrora.Share;

namespace Alrora.Device
{
    public class HL7TransformFactoryV2 : BaseDeviceFactory<TransformBaseConfiguration>
    {
        private BitmapImage deviceImage;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            return new HL7TransformV2UI(Configuration,  deviceUIParams);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                // The icon is decoded from an embedded resource on first read and cached; every
                // later read returns the same BitmapImage.
                if (this.deviceImage == null)
                {
                    this.deviceImage = new BitmapImage();
                    this.deviceImage.BeginInit();
                    this.deviceImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.HL7TransformDeviceV2.HL7TransformIcon.png");
                    this.deviceImage.EndInit();
                }

                return this.deviceImage;
            }
        }

        public override string[] Categories
        {
            // A new two-entry array is built on each read.
            get { return new[] { DeviceCategories.HL7, DeviceCategories.Transform_CustomCode }; }
        }
    }
}

/*
 * Supplies the email device's editor, icon and categories to the host. The editor is built fresh
 * around the factory's Configuration on each request, while the icon is loaded once from an
 * embedded resource and kept in _image.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.EmailDevice
{
    public class EmailDeviceConfigurationFactory : BaseDeviceFactory<EmailDeviceConfiguration>
    {
        private BitmapImage _image;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            return new EmailDeviceUI(Configuration, deviceUI);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                if (_image == null)
                {
                    _image = new BitmapImage();
                    _image.BeginInit();
                    // The manifest name has to match the embedded icon's namespace-qualified path
                    // exactly, and the stream must be set between BeginInit and EndInit.
                    _image.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.EmailDevice.EmailIcon.png");
                    _image.EndInit();
                }
                return _image;
            }
        }

        public override string[] Categories
        {
            get
            {
                // A new array is built on every read, so callers may change it without affecting
                // later results.
                return new[] { DeviceCategories.System, DeviceCategories.NetworkIO };
            }
        }
    }
}

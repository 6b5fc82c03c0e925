/*
 * Gives the framework a user interface and icons for the system settings device. The interface is
 * a placeholder text block built anew on each call. The icon is decoded once from an embedded
 * resource and cached, and the small icon returns that same instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Reflection;
using Alrora.Core;
using Alrora.Device;
using Alrora.Share;

namespace Alrora.SystemDevice.SystemSettings
{
    public class SystemSettingsConfigurationFactory : BaseDeviceFactory<SystemDeviceConfiguration>
    {
        private BitmapImage settingsIcon;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            TextBlock t = new TextBlock();
            t.Text = "This shouldn't be visible";
            return t;
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                // The null check caches the image, so the resource stream is read only on the
                // first access.
                if (settingsIcon == null)
                {
                    settingsIcon = new BitmapImage();
                    // StreamSource takes effect only between BeginInit and EndInit.
                    settingsIcon.BeginInit();
                    // GetManifestResourceStream returns null when this name does not match an
                    // embedded resource.
                    settingsIcon.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.SystemSettings.SettingsIcon.png");
                    settingsIcon.EndInit();
                }
                return settingsIcon;
            }
        }

        public override BitmapImage DeviceImageSmall
        {
            get
            {
                return DeviceImage;
            }
        }
    }
}

/*
 * Creates the user interface and icon for the statistics service device. The device needs no real
 * settings screen, so GetUserInterface returns a placeholder TextBlock. The icon is read once from
 * an embedded resource and cached, and the small icon reuses that same bitmap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alrora.Core;

namespace Alrora.SystemDevice.Statistics
{
    public class StatisticsConfigurationFactory : BaseDeviceFactory<StatisticsConfiguration>
    {
        private BitmapImage _deviceImage;

        #region BaseDeviceFactory Members

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            return new TextBlock {Text = "This shouldn't be visible"};
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                // The bitmap is loaded on the first call and cached in _deviceImage, so later
                // calls return the same instance. BeginInit and EndInit bracket the StreamSource
                // assignment so the image decodes from the stream.
                if (_deviceImage == null)
                {
                    _deviceImage = new BitmapImage();
                    _deviceImage.BeginInit();
                    _deviceImage.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.Statistics.StatisticsIcon.png");
                    _deviceImage.EndInit();
                }
                return _deviceImage;
            }
        }

        public override BitmapImage DeviceImageSmall
        {
            get
            {
                // Shares the large image instance instead of loading a second one.
                return DeviceImage;
            }
        }
        #endregion
    }
}

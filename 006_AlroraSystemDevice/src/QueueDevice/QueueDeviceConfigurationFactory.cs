/*
 * Supplies the device framework with the queue device's editor, icon, category and overlay
 * visuals, all tied to the base factory's Configuration. The icon and the overlay collection are
 * built on first read and cached in fields, so later reads return the same instances, while
 * Categories builds a new array on every call.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.SystemDevice.QueueDevice
{
    public class QueueDeviceConfigurationFactory : BaseDeviceFactory<QueueDeviceConfiguration>
    {
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            return new QueueDeviceUI2(Configuration, deviceUIParams);
        }


        private BitmapImage _bitmapImage;
        public override BitmapImage DeviceImage
        {
            get
            {
                if (_bitmapImage == null)
                {
                    _bitmapImage = new BitmapImage();
                    _bitmapImage.BeginInit();
                    // The resource name must match the embedded PNG's manifest name exactly, or
                    // GetManifestResourceStream returns null.
                    _bitmapImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.QueueDevice.QueueIcon.png");
                    _bitmapImage.EndInit();
                };
                return _bitmapImage;
            }
        }

        public override string[] Categories
        {
            get
            {
                return new string[] { DeviceCategories.System };
            }
        }

        private ObservableCollection<FrameworkElement> _deviceOverlays;
        public override ObservableCollection<FrameworkElement> DeviceOverlays
        {
            get
            {
                // Created once, holding a single Overlay.
                if (_deviceOverlays == null)
                    _deviceOverlays = new ObservableCollection<FrameworkElement>(new[] { new Overlay() });
                return _deviceOverlays;
            }
        }
    }
}

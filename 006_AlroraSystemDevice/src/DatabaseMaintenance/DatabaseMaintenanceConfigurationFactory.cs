using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alrora.Core;

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    public class DatabaseMaintenanceConfigurationFactory : BaseDeviceFactory<DatabaseMaintenanceConfiguration>
    {
        private BitmapImage _image;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            // Maintenance is set on each repository, so the device has no editor of its own.
            return new TextBlock { Text = "This shouldn't be visible" };
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                if (_image == null)
                {
                    _image = new BitmapImage();
                    _image.BeginInit();
                    _image.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.DatabaseMaintenance.DatabaseMaintenanceIcon.png");
                    _image.EndInit();
                }
                return _image;
            }
        }

        public override string[] Categories
        {
            get { return new[] { DeviceCategories.System }; }
        }
    }
}

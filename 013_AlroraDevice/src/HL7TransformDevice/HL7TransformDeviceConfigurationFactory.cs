/*
 * Gives the host the configuration, editor UI, icon and categories for this device. The
 * configuration loaded by the base class is the same object passed to the UI, so edits made there
 * change it directly.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;


namespace Alrora.Device.HL7TransformDevice
{
    public class HL7TransformDeviceConfigurationFactory : BaseDeviceFactory<HL7TransformDeviceConfiguration>
    {
        private BitmapImage _image;

        public override INotifyPropertyChanged LoadConfiguration(string configuration)
        {
            base.LoadConfiguration(configuration);
            // The base call fills Configuration, and that same instance is returned.
            return Configuration;
        }

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            return new HL7TransformDeviceUI(Configuration, deviceUIParams);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                if (_image == null)
                {
                    // The icon is loaded once from an embedded resource and cached; StreamSource
                    // must be set between BeginInit and EndInit.
                    _image = new BitmapImage();
                    _image.BeginInit();
                    _image.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.HL7TransformDevice.HL7TransformIcon.png");
                    _image.EndInit();
                }
                return _image;
            }
        }

        /// <summary>
        /// A new array is built on each read.
        /// </summary>
        public override string[] Categories => new[] { DeviceCategories.HL7, DeviceCategories.Transform_CustomCode };

    }
}

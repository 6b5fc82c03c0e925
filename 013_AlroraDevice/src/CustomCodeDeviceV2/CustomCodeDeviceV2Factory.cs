using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;

namespace Alrora.Device.CustomCodeDeviceV2
{
    /// <summary>
    /// DeviceFactory of the custom code device V2: its configuration, screen and icon.
    /// </summary>
    public class CustomCodeDeviceV2Factory : BaseDeviceFactory<WPFCustomCodeConfiguration>
    {
        private BitmapImage _icon;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            return new WPFCustomCodeDeviceUI(Configuration, deviceUI);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                if (_icon == null)
                {
                    _icon = new BitmapImage();
                    _icon.BeginInit();
                    _icon.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.CustomCodeDeviceV2.CustomCodeIcon.png");
                    _icon.EndInit();
                }
                return _icon;
            }
        }

        public override string[] Categories
        {
            get { return new[] { DeviceCategories.Transform_CustomCode }; }
        }
    }
}

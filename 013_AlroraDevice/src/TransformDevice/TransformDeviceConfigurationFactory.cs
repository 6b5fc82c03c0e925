using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.TransformDevice
{
    public class TransformDeviceConfigurationFactory : BaseDeviceFactory<TransformDeviceConfiguration>
    {
        private BitmapImage _icon;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            return new TransformDeviceUI(Configuration, deviceUI);
        }

        public override System.ComponentModel.INotifyPropertyChanged LoadConfiguration(string configuration)
        {
            base.LoadConfiguration(configuration);
            // The transient boilerplate, which GetConfiguration strips, is restored on every load.
            Configuration.MergeConfigWithBoilerPlate();
            return Configuration;
        }

        public override string GetConfiguration()
        {
            var copy = Serialization.Deserialize<TransformDeviceConfiguration>(Serialization.Serialize(Configuration, false));
            copy.BaseClassCode.CodeFiles.Remove(p => p.IsTransient);
            return Serialization.Serialize(copy, false);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                if (_icon == null)
                {
                    _icon = new BitmapImage();
                    _icon.BeginInit();
                    _icon.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.TransformDevice.TransformIcon.png");
                    _icon.EndInit();
                }
                return _icon;
            }
        }

        public override string[] Categories
        {
            get { return new[] { DeviceCategories.Transform_CustomCode }; }
        }

        public override List<string> Keywords
        {
            get { return new List<string>(Configuration.Transforms.Select(t => t.Name).Where(n => !string.IsNullOrEmpty(n))); }
        }
    }
}

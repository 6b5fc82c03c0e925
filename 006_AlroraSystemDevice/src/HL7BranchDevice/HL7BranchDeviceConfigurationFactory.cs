using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;

namespace Alrora.SystemDevice.HL7BranchDevice
{
    public class HL7BranchDeviceConfigurationFactory : BaseDeviceFactory<HL7BranchDeviceConfiguration>
    {
        private BitmapImage _image;
        private ObservableCollection<FrameworkElement> _deviceOverlays;

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            return new HL7BranchDeviceUI(Configuration, deviceUIParams);
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                if (_image == null)
                {
                    _image = new BitmapImage();
                    _image.BeginInit();
                    _image.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.HL7BranchDevice.HL7BranchIcon.png");
                    _image.EndInit();
                }
                return _image;
            }
        }

        public override ObservableCollection<FrameworkElement> DeviceOverlays
        {
            get { return _deviceOverlays ?? (_deviceOverlays = new ObservableCollection<FrameworkElement>(new[] { new Overlay() })); }
        }
    }
}

using Alrora.Core;
using Alrora.Share;
using System.Windows;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Alrora.SystemDevice.Documentation
{
    public class DocumentationConfigurationFactory : BaseDeviceFactory<DocumentationConfiguration>
    {

        public override string GetConfiguration()
        {
            Configuration.Notes.ForEach(n => n.Attachments.ForEach(at => at.CompressedFileBytes = null));
            return base.GetConfiguration();
        }

        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
        {
            return new DocumentationUI(Configuration, deviceUIParams);
        }

        private BitmapImage _Image;
        public override BitmapImage DeviceImage
        {
            get
            {
                if (_Image == null)
                {
                    _Image = new BitmapImage();
                    _Image.BeginInit();
                    _Image.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.Documentation.DocumentationIcon.png");
                    _Image.EndInit();
                }
                return _Image;
            }
        }
        private BitmapImage _SmallImage;
        public override BitmapImage DeviceImageSmall
        {
            get

            {
                if (_SmallImage == null)
                {
                    _SmallImage = new BitmapImage();
                    _SmallImage.BeginInit();
                    _SmallImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.Documentation.DocumentationIconSmall.png");
                    _SmallImage.EndInit();
                }
                return _SmallImage;
            }
        }

        public override string[] Categories
        {
            get { return new[] { DeviceCategories.System }; }
        }
    }
}

/*
 * Describes the file writer device to the host: its settings UI, its cached icon, its category and
 * its search keyword, all drawn from the shared Configuration. Load and GetConfiguration wrap the
 * base serialization so that the high-limit conditions are rebuilt after loading and stored before
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.FileWriter
{
    public class FileWriterConfigurationFactory : BaseDeviceFactory<FileWriterConfiguration>
    {

        public override System.Windows.FrameworkElement GetUserInterface(Alrora.Core.IDeviceUIParams deviceUI)
        {
            return new FileWriterUI(Configuration, deviceUI);
        }


        public override string Load(string configuration)
        {
            string returnValue = base.Load(configuration);
            // Runs after base.Load so that Configuration already holds the loaded values.
            Configuration.DeserializeHighLimitConditions();
            return returnValue;
        }

        public override string GetConfiguration()
        {
            // Must run before base.GetConfiguration so the returned string carries the current
            // high-limit conditions.
            Configuration.SerializeHighLimitConditions();
            return base.GetConfiguration();
        }


        BitmapImage _deviceImage;
        public override BitmapImage DeviceImage { get {
            // The icon is read from the embedded resource on first access and reused afterwards.
            if (_deviceImage == null)
            {
                _deviceImage = new BitmapImage();
                _deviceImage.BeginInit();
                _deviceImage.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.FileWriter.FileWriterIcon.png");
                _deviceImage.EndInit();
            }

            return _deviceImage;
            }
        }

        public override string[] Categories
        {
            get
            {
                return new string[] { DeviceCategories.FileIO };
            }
        }

       

        public override List<string> Keywords
        {
            get
            {
                // A single keyword: the file path for file destinations, otherwise the FTP host.
                return new List<String>(new String[] { Configuration.DestinationType == DestinationType.File ? Configuration.FileDestination : Configuration.FtpHost });
            }
        }
    }
}

/*
 * Describes the message reader device to the host: its settings UI, icon, category and search
 * keywords, all drawn from the shared Configuration. The icon is read once from an embedded
 * resource and then cached.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using Alrora.Core;
using System.Collections.Generic;
using Alrora.Share;

namespace Alrora.Device.MessageReader
{
    public class MessageReaderConfigurationFactory : BaseDeviceFactory<MessageReaderConfiguration>
    {
        public override System.Windows.FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams) 
        {
            // UpdateFromOld runs on the configuration before the UI is built, so the UI receives
            // the configuration as that call leaves it.
            Configuration.UpdateFromOld();

            return new MessageReaderUI(Configuration, deviceUIParams); 
        }

        private BitmapImage deviceImage;
        public override BitmapImage DeviceImage
        {
            get
            {
                // Loaded only on first access; later calls return the same BitmapImage.
                if (deviceImage == null)
                {
                    deviceImage = new BitmapImage();
                    deviceImage.BeginInit();
                    deviceImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.MessageReader.MessageReaderIcon.png");
                    deviceImage.EndInit();
                }

                return deviceImage;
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
                // A one-element list holding the configured source path, rebuilt on each call.
                return new List<string>(new string[]
                {
                Configuration.SourcePath
                });
            }
        }
    }
}

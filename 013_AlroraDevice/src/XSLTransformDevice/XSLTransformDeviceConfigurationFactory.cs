/*
 * Supplies the XSL Transform device's editor UI, configuration, icon, categories and keywords.
 * Loading seeds two built-in transforms into a configuration that has none, so a new device starts
 * with a usable XSLT.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using System.Reflection;
using Alrora.Share;
using System.Xml.XPath;
using System.Xml.Xsl;
using Alrora.Device.Properties;

namespace Alrora.Device.XSLTransformDevice
{
    public class XSLTransformDeviceConfigurationFactory : BaseDeviceFactory<XSLTransformDeviceConfiguration>
    {
        private BitmapImage deviceImage;
        
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            return new XSLTransformDeviceUI(Configuration, deviceUI);
        }

        public override INotifyPropertyChanged LoadConfiguration(string configuration)
        {
            XSLTransformDeviceConfiguration config = (XSLTransformDeviceConfiguration)base.LoadConfiguration(configuration);

            // Seeding happens only when the list is empty, so a saved set, even one with no active
            // entry, is left alone. Both seeds are flagged active, and the device takes the first
            // one, "Simple".
            if (!config.Transforms.Any())
            {
                config.Transforms.Add(new XSLTransform { Name = "Simple", IsActiveTransform = true, Transform = Resources.XSLTransformSimpleTemplate });
                config.Transforms.Add(new XSLTransform { Name = "CDA to HTML", IsActiveTransform = true, Transform = Resources.XSLTransformCda });
            }

            return config;
        }

        public override BitmapImage DeviceImage
        {
            get
            {
                // The icon is read from the embedded resource on the first read and cached for
                // later reads.
                if (deviceImage == null)
                {
                    deviceImage = new BitmapImage();
                    deviceImage.BeginInit();
                    deviceImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.XSLTransformDevice.XSLTransformIcon.png");
                    deviceImage.EndInit();
                }
                return deviceImage;
            }
        }

        public override string[] Categories
        {
            get { return new[] { DeviceCategories.XML, DeviceCategories.Transform_CustomCode }; }
        }

        public override List<string> Keywords
        {
            // Recomputed on each read from the current transform names.
            get { return Configuration.Transforms.Select(t => t.Name).ToList(); }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.Device.TransformDevice;
using Alrora.Share;

namespace Alrora.Device
{
    /// <summary>
    ///     DeviceFactory for Hl7CDA device type.
    /// </summary>
    public class HL7CdaConfigurationFactory : BaseDeviceFactory<HL7CDAConfiguration>
    {
        private BitmapImage _icon;

        /// <summary>
        /// Returns the user interface for this device
        /// </summary>
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUI)
        {
            return new TransformDeviceUI(new Hl7CdaDeviceViewModel(Configuration as HL7CDAConfiguration, deviceUI), deviceUI, null);
        }

        /// <summary>
        /// Loads a TransformDevice Configuration from string
        /// </summary>
        public override System.ComponentModel.INotifyPropertyChanged LoadConfiguration(string configuration)
        {
            // The returned value is not used; callers get the merged Configuration instead.
            var val = base.LoadConfiguration(configuration);
            // The merge runs after the base load so the transient boilerplate files, which
            // GetConfiguration strips, are restored on every load.
            Configuration.MergeConfigWithBoilerPlate();
            return Configuration;
        }

        /// <summary>
        /// Returns the serialized TransformDevice Configuration
        /// </summary>
        public override string GetConfiguration()
        {
            //Custom Serialization / Deserialization
            var copy = Serialization.Deserialize<HL7CDAConfiguration>(Serialization.Serialize(Configuration, false));

            //Don't save the boilerplate code to the Configuration
            copy.BaseClassCode.CodeFiles.Remove(p => p.IsTransient);
            return Serialization.Serialize(copy, false);
        }

        /// <summary>
        /// Method to get the device GetImageBitmap
        /// </summary>
        public override BitmapImage DeviceImage
        {
            get
            {
                // The icon is built once and cached. Every device instance of this factory reuses
                // the same BitmapImage.
                if (_icon == null)
                {
                    _icon = new BitmapImage();
                    _icon.BeginInit();
                    // The name must match the embedded resource path exactly. If nothing matches,
                    // the stream is null and EndInit fails.
                    _icon.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Device.HL7_CDA_Device.HL7CdaIcon.png");
                    _icon.EndInit();
                }
                return _icon;
            }
        }

        /// <summary>
        /// Method to array containing categories for this device type
        /// </summary>
        public override string[] Categories 
        {
            get { return new[] { DeviceCategories.HL7, DeviceCategories.CDA}; }
        }

        /// <summary>
        /// Method to get List containing Keywords for this device type
        /// </summary>
        public override List<string> Keywords
        {
            // A new list is built on each read, so keywords follow the current code file names,
            // including transient boilerplate files.
            get { return new List<string>(Configuration.BaseClassCode.CodeFiles.Select(e=>e.CodeFileName)); }
        }
    }
}

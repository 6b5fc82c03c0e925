using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alrora.Core;


namespace Alrora.SystemDevice.ChangeHistory {
    /// <summary>
    /// Change history factory.
    /// </summary>
    public class ChangeHistoryFactory : BaseDeviceFactory<ChangeHistoryConfiguration> {

        private BitmapImage _image;
        /// <summary>
        /// Loads the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override string Load(string configuration) {
            // The base load fills Configuration first, so the high limit conditions can only be
            // restored after it returns.
            string result = base.Load(configuration);
            Configuration.FileWriterConfig.DeserializeHighLimitConditions();
            return result;
        }

        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        /// <returns>The device configuration.</returns>
        public override string GetConfiguration() {
            // Conditions must be written into their serializable form before the base serializes
            // the configuration, or edits to them would be lost.
            Configuration.FileWriterConfig.SerializeHighLimitConditions();
            return base.GetConfiguration();
        }

        /// <summary>
        /// Gets the user interface.
        /// </summary>
        /// <param name="deviceUIParams">The parameters used when laying out the UI for the specified device type.</param>
        /// <returns>The user interface.</returns>
        public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams) {
            // A system device has no editor of its own; this placeholder is returned only to
            // satisfy the factory contract.
            return new TextBlock() { Text = "This shouldn't be visible" };
        }
                
        /// <summary>
        /// Gets the device image.
        /// </summary>
        /// <value>The device image.</value>
        public override BitmapImage DeviceImage
        {
            get 
            {
                // Decoded once and cached; the small image reuses the same instance.
                if (_image == null) {
                    _image = new BitmapImage();
                    _image.BeginInit();
                    // The resource name must match the embedded file's namespace path exactly,
                    // otherwise the stream is null.
                    _image.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.SystemDevice.ChangeHistory.ChangeHistoryIconSmall.png");
                    _image.EndInit();
                }
                return _image;
            }
        }
        /// <summary>
        /// Gets the device image small. This is shown where there is less space and smaller images are expected.
        /// </summary>
        /// <value>The device image small.</value>
        public override BitmapImage DeviceImageSmall
        {
            get { return DeviceImage; }
        }
    }
}

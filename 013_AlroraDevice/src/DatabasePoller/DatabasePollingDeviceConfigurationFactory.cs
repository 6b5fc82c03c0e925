/*
 * Supplies the Database Polling Device's configuration screen, list icon and category to the host,
 * and prepares its configuration for export. Export works on a deserialized copy of the passed
 * configuration text, so only the returned text loses its connection string.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;
using System.Text;

namespace Alrora.Device.DatabasePoller {
    /// <summary>Creates a UI for the Database Polling Device.</summary>
    public class DatabasePollingDeviceConfigurationFactory : BaseDeviceFactory<DatabasePollingDeviceConfiguration> {
        /// <summary>Creates the user interface for configuring the Device.</summary>
        public override FrameworkElement GetUserInterface( IDeviceUIParams deviceUIParams ) {
            // The factory's Configuration object is passed straight to the UI together with the
            // host's parameters.
            return new DatabasePollingDeviceUI ( Configuration, deviceUIParams );
        }

        private BitmapImage _deviceImage;
        /// <summary>Gets an small device image appropriate for listing the device.</summary>
        public override BitmapImage DeviceImage {
            get {
                // The icon is loaded on first access only; later calls return the cached image.
                if ( _deviceImage == null ) {
                    _deviceImage = new BitmapImage ();
                    // StreamSource must be set between BeginInit and EndInit so the image decodes
                    // from the embedded resource stream.
                    _deviceImage.BeginInit ();
                    _deviceImage.StreamSource = Assembly.GetExecutingAssembly ().GetManifestResourceStream ( "Alrora.Device.DatabasePoller.DatabasePollingDeviceIcon.png" );
                    _deviceImage.EndInit ();
                }
                return _deviceImage;
            }
        }


        public override string[] Categories { get { return new string[] { DeviceCategories.Database }; } }

        public override string OnBeforeExport(string configuration, StringBuilder warnings) {
            var config = Serialization.Deserialize<DatabasePollingDeviceConfiguration>(configuration);
            // Blanking the connection string keeps database connection details out of exported
            // configurations.
            config.ConnectionString = string.Empty;
            return Serialization.Serialize(config, false);
        }
    }
}

using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Alrora.Core
{
    public class NullDeviceConfigurationFactory : IConfigurationFactory
    {
        System.ComponentModel.INotifyPropertyChanged IConfigurationFactory.LoadConfiguration(string configuration)
        {
            NullDeviceConfiguration = new NullDeviceConfig { Configuration = configuration };

            return NullDeviceConfiguration;
        }

        string IConfigurationFactory.GetConfiguration()
        {
            // LoadConfiguration must run first; until then the field is null and this throws.
            return NullDeviceConfiguration.Configuration;
        }

        FrameworkElement IConfigurationFactory.GetUserInterface(IDeviceUIParams deviceUI)
        {
            // Passes the configuration from the latest load. Panels created earlier keep the
            // object they were given, because each load replaces the field.
            return new NullDeviceUI(NullDeviceConfiguration);
        }

        string IConfigurationFactory.LoadConfigurationStatus
        {
            get { return string.Empty; }
        }

        NullDeviceConfig NullDeviceConfiguration;

        /// <summary>
        /// Device image
        /// </summary>
        public BitmapImage DeviceImage
        {
            get
            {
                // Each get builds a new, unfrozen bitmap and opens a new resource stream. Callers
                // never share an instance.
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // The name must match the embedded file's namespace path, or no stream is found.
                bitmap.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Core.NullDevice.NullDeviceIcon.png");
                bitmap.EndInit();

                return bitmap;
            }
        }

        /// <summary>
        /// Small device image
        /// </summary>
        public BitmapImage DeviceImageSmall
        {
            get
            {
                // The small image is the same full-size icon, as a separate instance.
                return DeviceImage;
            }
        }

        /// <summary>
        /// Is this device startable
        /// </summary>
        public virtual bool IsStartable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Is this device a singleton - only a single device can be part of a workflow
        /// </summary>
        public virtual bool IsSingleton
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Device categories
        /// </summary>
        public virtual string[] Categories
        {
            get 
            { 
                return new string[] { "System" };
            }
        }

        /// <summary>
        /// Whether this device requires a queue on the LHS
        /// </summary>
        public bool IsQueue
        {
            get { return false; }
        }

        /// <summary>
        /// Keywords with which to tag the model
        /// </summary>
        public List<string> Keywords
        {
            // Null rather than an empty list, so callers must handle null.
            get { return null; }
        }

        /// <summary>
        /// Some external resources may change after importing a model - allow the device author to do
        /// some processing after these changes
        /// </summary>
        /// <param name="keys">Table of GUIDs to update keys with new values</param>
        /// <returns>True if configuration has changed</returns>
        public bool OnAfterImport(Dictionary<System.Guid, System.Guid> keys)
        {
            // Nothing here is keyed by GUID, so an import never changes the configuration.
            return false;
        }

        /// <summary>
        /// On Export event is fired prior to exporting an ralleto file. It allows the device
        /// author to "clean up" their configuration string.
        /// </summary>
        /// <param name="configuration">Device configuration</param>
        /// <param name="warning">Warning or error messages</param>
        public string OnBeforeExport(string configuration, System.Text.StringBuilder warning)
        {
            // Nothing here needs cleaning, so the configuration is exported as it is, and no
            // warning is added.
            return configuration;
        }

        public ObservableCollection<FrameworkElement> DeviceOverlays
        {
            // A new empty collection is returned on each get, so anything added to it is not kept.
            get { return new ObservableCollection<FrameworkElement>(); }
        }

        /// <summary>
        /// Bitmap image of NullDevice Icon
        /// </summary>
        public static BitmapImage BitmapImage
        {
            get
            {
                if (_bitmapImage == null)
                {
                    _bitmapImage = new BitmapImage();
                    _bitmapImage.BeginInit();
                    _bitmapImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Core.NullDevice.NullDeviceIcon.png");
                    _bitmapImage.EndInit();
                    // Freezing makes the shared cached image read-only, so it can be used from any
                    // thread once it is created.
                    _bitmapImage.Freeze();
                }

                return _bitmapImage;
            }
        }
        private static BitmapImage _bitmapImage;

        /// <summary>
        /// Bitmap image of Unknown Device Icon
        /// </summary>
        public static BitmapImage UnknownDeviceBitmapImage
        {
            get
            {
                if (_unknownDeviceBitmapImage == null)
                {
                    _unknownDeviceBitmapImage = new BitmapImage();
                    _unknownDeviceBitmapImage.BeginInit();
                    _unknownDeviceBitmapImage.StreamSource = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Core.NullDevice.UnknownDeviceIcon.png");
                    _unknownDeviceBitmapImage.EndInit();
                    _unknownDeviceBitmapImage.Freeze();
                }

                return _unknownDeviceBitmapImage;
            }
        }
        private static BitmapImage _unknownDeviceBitmapImage;
    }
}

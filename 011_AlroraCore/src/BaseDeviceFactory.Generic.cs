using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;

namespace Alrora.Core
{
    /// <summary>
    /// Base of the device factories with a typed configuration: Load turns the stored text into
    /// Configuration (through the registered ISerializationProvider when there is one) and keeps
    /// the error text of a failed load in LoadConfigurationStatus; GetConfiguration writes it back.
    /// A factory supplies its interface and icon; the rest has plain defaults.
    /// </summary>
    public abstract class BaseDeviceFactory<T> : BaseDeviceFactory where T : class
    {
        private static readonly JsonSerializerSettings s_JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        private string m_LoadConfigurationStatus;
        private ObservableCollection<FrameworkElement> m_DeviceOverlays;

        public T Configuration { get; set; }

        public override object ConfigurationObject
        {
            get { return Configuration; }
            set { Configuration = (T)value; }
        }

        public override string LoadConfigurationStatus => m_LoadConfigurationStatus;

        /// <summary>
        /// Fills Configuration from the text (a new default configuration when it is empty or
        /// cannot be read) and returns null, or the reason the text could not be read.
        /// </summary>
        public override string Load(string configuration)
        {
            m_LoadConfigurationStatus = null;
            try
            {
                if (String.IsNullOrWhiteSpace(configuration))
                {
                    Configuration = Activator.CreateInstance<T>();
                }
                else
                {
                    var serializer = ServiceProvider.GetInstance<ISerializationProvider>();
                    Configuration = serializer != null
                        ? serializer.Deserialize<T>(configuration)
                        : JsonConvert.DeserializeObject<T>(configuration, s_JsonSettings);
                }
            }
            catch (Exception ex)
            {
                m_LoadConfigurationStatus = ex.GetExceptionChain();
                Configuration = Activator.CreateInstance<T>();
            }
            return m_LoadConfigurationStatus;
        }

        public override INotifyPropertyChanged LoadConfiguration(string configurationData)
        {
            Load(configurationData);
            return Configuration as INotifyPropertyChanged;
        }

        public override string GetConfiguration()
        {
            var serializer = ServiceProvider.GetInstance<ISerializationProvider>();
            return serializer != null
                ? serializer.Serialize(Configuration)
                : JsonConvert.SerializeObject(Configuration, s_JsonSettings);
        }

        public override ObservableCollection<FrameworkElement> DeviceOverlays
        {
            get { return m_DeviceOverlays ?? (m_DeviceOverlays = new ObservableCollection<FrameworkElement>()); }
        }

        public override BitmapImage DeviceImageSmall => DeviceImage;

        public override string[] Categories => new string[0];

        public override List<string> Keywords => new List<string>();

        public override bool LoadDeviceOnChannelLoad => true;

        /// <summary>
        /// Nothing to fix after an import.
        /// </summary>
        public override bool OnAfterImport(Dictionary<Guid, Guid> keys)
        {
            return true;
        }

        /// <summary>
        /// Nothing to strip or warn about: the configuration is exported as it is.
        /// </summary>
        public override string OnBeforeExport(string configuration, StringBuilder warnings)
        {
            return configuration;
        }
    }
}

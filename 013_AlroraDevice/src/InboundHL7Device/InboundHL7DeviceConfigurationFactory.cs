/*
 * Connects the inbound HL7 device configuration to the device framework. It supplies the editing
 * UI and overlay for the current Configuration, fills in a default port on load, provides the
 * icon, categories and search keywords, and removes certificate secrets before export.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;
using Alrora.Share;
using Config = Alrora.Device.InboundHL7Device.InboundHL7DeviceConfiguration;

namespace Alrora.Device.InboundHL7Device
{
	public class InboundHL7DeviceConfigurationFactory : BaseDeviceFactory<Config>
	{
		private BitmapImage _deviceImage;

		public override FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
		{
			return new InboundHL7DeviceUI(this.Configuration, deviceUIParams);
		}
		/// <summary>
		/// The base call deserializes the text; when it yields no ports, 11000 is added so the
		/// configuration passes the ListeningPorts validation.
		/// </summary>
		public override INotifyPropertyChanged LoadConfiguration(string configuration)
		{
			var syndicationDeviceConfiguration = (Config)base.LoadConfiguration(configuration);

			if (syndicationDeviceConfiguration.ListeningPorts.Count == 0)
				syndicationDeviceConfiguration.ListeningPorts.Add(11000);
		
			return syndicationDeviceConfiguration;
		}

		public override BitmapImage DeviceImage
		{
			get
			{
				// Decoded once from the embedded PNG resource and cached for later reads.
				if (_deviceImage == null)
				{
					_deviceImage = new BitmapImage();
					_deviceImage.BeginInit();
					_deviceImage.StreamSource = Assembly.GetExecutingAssembly()
						.GetManifestResourceStream("Alrora.Device.InboundHL7Device.HL7icon.png");
					_deviceImage.EndInit();
				}

				return _deviceImage;
			}
		}

		public override string[] Categories
		{
			get { return new[] { DeviceCategories.HL7, DeviceCategories.NetworkIO }; }
		}

		public override System.Collections.Generic.List<string> Keywords
		{
			get
			{
				//Start with ports;
				var kw = new System.Collections.Generic.List<string>(Configuration.ListeningPorts.Select(n => n.ToString(System.Globalization.CultureInfo.InvariantCulture)));
				//add specific interface if any
				if (string.IsNullOrWhiteSpace(Configuration.SpecificInterface) == false)
				{
					// The address becomes a keyword only while the specific-interface mode is
					// chosen, so an address left over in AllInterfaces mode is not searchable.
					if (Configuration.NetworkInterface == NetworkInterfaces.SpecificInterface)
					{
						kw.Add(Configuration.SpecificInterface);
					}
				}
				// The accepted host list is added as one keyword and is not split.
				if (string.IsNullOrWhiteSpace(Configuration.AcceptedHostList) == false)
					kw.Add(Configuration.AcceptedHostList);

				return kw;
			}
		}

		public override string OnBeforeExport(string configuration, StringBuilder warnings)
		{
			var deviceConfig = Share.Serialization.Deserialize<Config>(configuration);
			// Works on a deserialized copy. If certificate bytes or a non-blank password are
			// present, both are cleared, a warning is appended and the copy is re-serialized, so
			// the exported text carries neither.
			if (deviceConfig.SslCertificateBytes != null || string.IsNullOrWhiteSpace(deviceConfig.X509Password) == false)
			{
				deviceConfig.SslCertificateBytes = null;
				deviceConfig.X509Password = string.Empty;
				warnings.AppendFormat("SSL Certificate and X509 Password have been removed for safety.");

				return Share.Serialization.Serialize(deviceConfig, false);	
			}

			// With nothing to strip, the configuration is exported as passed in.
			return configuration;
		}

		public override ObservableCollection<FrameworkElement> DeviceOverlays
		{
			get
			{
				// A new collection holding one Overlay bound to the current Configuration is built
				// on every read.
				var overlays = new ObservableCollection<FrameworkElement>();

				overlays.Add(new Overlay(this.Configuration));

				return overlays;
			}
		}
	}
}

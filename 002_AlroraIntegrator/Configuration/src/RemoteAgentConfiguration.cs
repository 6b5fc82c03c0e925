using Ionic.Zip;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace Alrora.Integrator.Configuration
{
	/// <summary>
	/// The Integrator's registration with its hub. The hub exports it as a password-protected
	/// .cxnreg archive holding the entry key.info; the Integrator installs it into the registry,
	/// protected for the local machine.
	/// </summary>
	[DataContract]
	public class RemoteAgentConfiguration
	{
		const string RootRegKeyName = @"SOFTWARE\VelreVan\RemoteAgent\v1";
		const string RegistrationEntryName = "key.info";

		public RemoteAgentConfiguration(Guid installationKey, Guid hubKey, string siteName, string hubUri, HubSecurityType hubSecurityType)
		{
			InstallationKey = installationKey;
			HubKey = hubKey;
			SiteName = siteName;
			HubUri = hubUri;
			HubSecurityType = hubSecurityType;
		}

		RemoteAgentConfiguration()
		{ }

		[DataMember]
		public Guid InstallationKey { get; private set; }

		/// <summary>
		/// Identifies this machine; filled on load when asked for, never read from the stored data.
		/// </summary>
		public Guid? InstallationThumbprint { get; private set; }

		[DataMember]
		public Guid HubKey { get; private set; }
		[DataMember]
		public string SiteName { get; private set; }
		[DataMember]
		public string HubUri { get; private set; }
		[DataMember]
		public HubSecurityType HubSecurityType { get; private set; }

		/// <summary>
		/// Returns the installed configuration, or null when none has been installed.
		/// </summary>
		public static RemoteAgentConfiguration GetRemoteAgentConfiguration(bool loadThumbprint)
		{
			string data;
			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			using (RegistryKey rootkey = hklm.OpenSubKey(RootRegKeyName, false))
			{
				data = rootkey?.GetValue("Settings") as string;
			}
			if (string.IsNullOrEmpty(data))
				return null;

			byte[] d = ProtectedData.Unprotect(Convert.FromBase64String(data), Entropy, DataProtectionScope.LocalMachine);
			var config = Read(new MemoryStream(d));
			if (loadThumbprint)
				config.InstallationThumbprint = GetHardwareUid();
			return config;
		}

		/// <summary>
		/// Reads the configuration from a .cxnreg file.
		/// </summary>
		public static RemoteAgentConfiguration GetFromFile(string path, string password)
		{
			using (var zipFile = ZipFile.Read(path))
			{
				ZipEntry entry = zipFile[RegistrationEntryName];
				if (entry == null)
					throw new Exception(string.Format("'{0}' is not a registration file", path));

				var stream = new MemoryStream();
				entry.ExtractWithPassword(stream, password);
				stream.Position = 0;
				var config = Read(stream);
				ValidateRemoteAgentConfiguration(config);
				return config;
			}
		}

		public static void SaveRemoteAgentConfiguration(RemoteAgentConfiguration config)
		{
			ValidateRemoteAgentConfiguration(config);

			MemoryStream str = CreateHubRegistrationStream(config);
			byte[] d = ProtectedData.Protect(str.ToArray(), Entropy, DataProtectionScope.LocalMachine);

			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			using (RegistryKey rootkey = hklm.OpenSubKey(RootRegKeyName, true) ?? hklm.CreateSubKey(RootRegKeyName))
			{
				rootkey.SetValue("Settings", Convert.ToBase64String(d));
			}
		}

		public static MemoryStream CreateHubRegistrationStream(RemoteAgentConfiguration config)
		{
			MemoryStream memstr = new MemoryStream();
			new DataContractJsonSerializer(typeof(RemoteAgentConfiguration)).WriteObject(memstr, config);
			memstr.Position = 0;
			return memstr;
		}

		static void ValidateRemoteAgentConfiguration(RemoteAgentConfiguration config)
		{
			Uri uri;
			if (config.InstallationKey == Guid.Empty || string.IsNullOrEmpty(config.SiteName)
				|| !Uri.TryCreate(config.HubUri, UriKind.Absolute, out uri) || uri.Scheme != "net.tcp")
			{
				throw new Exception("Invalid RemoteAgentConfiguration");
			}
		}

		static RemoteAgentConfiguration Read(Stream stream)
		{
			return (RemoteAgentConfiguration)new DataContractJsonSerializer(typeof(RemoteAgentConfiguration)).ReadObject(stream);
		}

		static byte[] Entropy => Encoding.Unicode.GetBytes("#yarrow#");

		static Guid GetHardwareUid()
		{
			using (var hasher = MD5.Create())
			{
				return new Guid(hasher.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant())));
			}
		}
	}
}

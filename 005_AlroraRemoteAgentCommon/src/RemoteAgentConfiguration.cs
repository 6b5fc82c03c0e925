/*
 * Stores and loads a remote agent's hub connection settings in the 32-bit registry view of the
 * local machine hive. Saving reads JSON, validates it, reserializes it, protects the bytes with
 * DPAPI at machine scope and writes them as a Base64 string. Loading reverses those steps and then
 * fills InstallationThumbprint from a hash of the machine's SID, so that field reflects the
 * computer doing the load rather than any stored value. Save and Decode must use the same entropy
 * and scope or loading fails.
 */
using Alrora.RemoteAgent;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace Alrora.RemoteAgent.Common
{
	[DataContract]
	public class RemoteAgentConfiguration
	{
		const string RootRegKeyName = @"SOFTWARE\VelreVan\RemoteAgent\v1";

		public RemoteAgentConfiguration(Guid intallationKey, Guid hubKey, string siteName, string hubUri, string hubPublicKey)
		{
			InstallationKey = intallationKey;
			HubKey = hubKey;
			SiteName = siteName;
			HubUri = hubUri;
			HubPublicKey = hubPublicKey;
		}

		RemoteAgentConfiguration()
		{ }

		[DataMember]
		public Guid InstallationKey { get; private set; }
		[DataMember]
		public Guid InstallationThumbprint { get; private set; }

		[DataMember]
		public Guid HubKey { get; private set; }
		[DataMember]
		public string SiteName { get; private set; }
		[DataMember]
		public string HubUri { get; private set; }
		[DataMember]
		public string HubPublicKey { get; private set; }

		public static void ValidateRemoteAgentConfiguration(RemoteAgentConfiguration config)
		{
			// HubKey is not checked; the URI must parse and use the net.tcp scheme, so an http
			// address or a null one (whose Uri constructor throws) fails validation.
			bool success = config.InstallationKey != Guid.Empty
				&& !string.IsNullOrEmpty(config.SiteName)
				&& !string.IsNullOrEmpty(config.HubPublicKey);
			if (success)
			{
				//check the uri is valid
				try
				{
					Uri uri = new Uri(config.HubUri);
					success = uri.Scheme == "net.tcp";
				}
				catch
				{
					success = false;
				}
			}
			if (!success)
			{
				throw new Exception("Invalid RemoteAgentConfiguration");
			}
		}

		public static RemoteAgentConfiguration GetRemoteAgentConfiguration()
		{
			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			{
				using (RegistryKey rootkey = hklm.OpenSubKey(RootRegKeyName, false))
				{
					// Expects the key and the Settings value written by
					// SaveRemoteAgentConfiguration to exist.
					var data = rootkey.GetValue("Settings") as string;

					return Decode(data);
				}
			}
		}

		[System.Reflection.Obfuscation(Feature = "msil encryption", Exclude = false)]
		static RemoteAgentConfiguration Decode(string data)
		{
			byte[] entropy = Encoding.Unicode.GetBytes("#yarrow#");
			byte[] d = ProtectedData.Unprotect(Convert.FromBase64String(data), entropy, DataProtectionScope.LocalMachine);
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(RemoteAgentConfiguration));
			var config = (RemoteAgentConfiguration)ser.ReadObject(new MemoryStream(d));
			// Overwrites whatever thumbprint was deserialized with one computed for the current
			// machine.
			config.InstallationThumbprint = GetHardwareUid();
			return config;
		}

		[System.Reflection.Obfuscation(Feature = "msil encryption", Exclude = false)]
		public static void SaveRemoteAgentConfiguration(Stream stream)
		{
			//check they are valid
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(RemoteAgentConfiguration));
			var config = (RemoteAgentConfiguration)ser.ReadObject(stream);
			ValidateRemoteAgentConfiguration(config);

			MemoryStream str = CreateHubRegistrationStream(config);
			byte[] entropy = Encoding.Unicode.GetBytes("#yarrow#");
			byte[] d = ProtectedData.Protect(str.ToArray(), entropy, DataProtectionScope.LocalMachine);

			using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			{
				// Opens the key for writing, creating it on the first save.
				using (RegistryKey rootkey = hklm.OpenSubKey(RootRegKeyName, true) ?? hklm.CreateSubKey(RootRegKeyName))
				{
					rootkey.SetValue("Settings", Convert.ToBase64String(d));
				}
			}
		}

		public static MemoryStream CreateHubRegistrationStream(RemoteAgentConfiguration config)
		{
			MemoryStream memstr = new MemoryStream();
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(RemoteAgentConfiguration));
			ser.WriteObject(memstr, config);
			// Rewound so a reader starts at the first byte; ToArray in the save path ignores the
			// position anyway.
			memstr.Position = 0;
			return memstr;
		}

		[System.Reflection.Obfuscation(Feature = "msil encryption", Exclude = false)]
		static Guid GetHardwareUid()
		{
			var machineId = MachineSidHelper.GetMachineSid().Trim();

			// An empty result from every SID lookup lands here; anything shorter than five
			// characters after trimming is rejected.
			if (machineId.Length < 5)
			{
				throw new Exception("Could not get HardwareId for this computer");
			}
			MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
			// MD5 yields exactly 16 bytes, the length the Guid constructor requires, so the same
			// SID always maps to the same Guid.
			byte[] visitorIDHash = hasher.ComputeHash(Encoding.UTF8.GetBytes(machineId));

			return new Guid(visitorIDHash);
		}
	}
}

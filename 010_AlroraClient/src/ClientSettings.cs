/*
 * Stores client state as user-scoped application settings. Server entities, package settings and
 * device import folders are kept as serialized strings, next to a window state string, a startup
 * device key, a shutdown value, a message-totals flag and a version string. One shared instance,
 * created by the static constructor, backs every static Get and Set method, and most of them lock
 * on it so reads and writes do not interleave. Each static Set method writes the property and
 * saves at once, logging exceptions instead of rethrowing them. The startup key, shutdown value
 * and totals flag are cached in nullable statics after the first read, and their Set methods
 * refresh that cache after writing and saving.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.Client {
	public class ClientSettings : ApplicationSettingsBase {
		private static readonly ILogger Logger = LogManager.GetLogger("ClientSettings");

		//CLIENT STATE!

		public override void Save() {
			// Exceptions from the base save are logged with their chain and swallowed, so a failed
			// save does not reach callers, including the static Set methods.
			try {
				base.Save();
			}
			catch (Exception ex) {
				Logger.ErrorFormat(5777, "Error saving Client settings. {0}", ex.GetExceptionChain());
			}
		}

		//Put version upgrade code in here
		public static void Upgrade(string version) {
			try {
				// Does nothing without the shared instance. Otherwise it calls the settings
				// framework's Upgrade, which migrates user settings from a previous version's
				// store, only when the stored version differs from the given one.
				if (m_ClientSettings == null) return;

				//Perform migration
				if (m_ClientSettings.Version != version) {
					m_ClientSettings.Upgrade();
				}

				// The given version is written and saved even when no upgrade ran, so the next
				// call with the same version skips migration.
				m_ClientSettings.Version = version;
				m_ClientSettings.Save();
			}
			catch (Exception ex) {
				Logger.ErrorFormat(5811, "Error upgrading Client settings. {0}", ex.GetExceptionChain());
			}
		}

		//========================
		//VERSION
		//========================
		[UserScopedSetting, DefaultSettingValue("")]
		public string Version {
			get { return this["Version"].ToString(); }
			set { this["Version"] = value; }
		}

		//========================
		//SERVER CONNECTION STRING
		//========================
		[UserScopedSetting, DefaultSettingValue("")]
		public string ServerEntities {
			get { return this["ServerEntities"].ToString(); }
			set { this["ServerEntities"] = value; }
		}

		public static List<ServerEntity> GetServerEntities() {
			// Unlike GetDeviceImportFolders, this makes no blank-text check, so the stored text
			// always goes straight to the deserializer.
			lock (m_ClientSettings) {
				return Serialization.Deserialize<List<ServerEntity>>(m_ClientSettings.ServerEntities);
			}
		}

		public static void SetServerEntities(List<ServerEntity> endpoints) {
			lock (m_ClientSettings) {
				try {
					Console.WriteLine(endpoints.Count);
					m_ClientSettings.ServerEntities = Serialization.Serialize(endpoints, true);
					m_ClientSettings.Save();
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5778, "Failed to save server connection settings to application configuration file: {0}", ex.GetExceptionChain());
				}
			}
		}

		//========================
		//WINDOW PERSISTENCE
		//========================
		[UserScopedSetting, DefaultSettingValue("")]
		public string WindowState {
			get { return this["WindowState"].ToString(); }
			set { this["WindowState"] = value; }
		}

		public static string GetWindowStartupParameters() {
			lock (m_ClientSettings) {
				return m_ClientSettings.WindowState;
			}
		}

		public static void SetWindowStartParameters(string windowState) {
			lock (m_ClientSettings) {
				try {
					m_ClientSettings.WindowState = windowState;
					m_ClientSettings.Save();
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5779, "Failed to save window state parameters to application configuration file. {0}", ex.GetExceptionChain());
				}
			}
		}

		//========================
		//NUGET
		//========================
		[UserScopedSetting, DefaultSettingValue("")]
		public string NugetSettings {
			get { return this["NugetSettings"].ToString(); }
			set { this["NugetSettings"] = value; }
		}

		public static NugetSettings GetNugetSettings() {
			// Falls back to a new NugetSettings when deserialization yields null, and reads
			// without taking the lock.
			return Serialization.Deserialize<NugetSettings>(m_ClientSettings.NugetSettings) ?? new NugetSettings();
		}

		public static void SetNugetSettings(NugetSettings settings) {
			lock (m_ClientSettings) {
				try {
					m_ClientSettings.NugetSettings = Serialization.Serialize(settings, true);
					m_ClientSettings.Save();
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5780, "Failed to save nuget settings configuration file.",
						ex.GetExceptionChain());
				}
			}
		}

		//========================
		//STARTUP DEVICE
		//========================
		[UserScopedSetting, DefaultSettingValue("")]
		public string StartupDeviceKey {
			get { return this["StartupDeviceKey"].ToString(); }
			set { this["StartupDeviceKey"] = value; }
		}

		public static Guid? GetStartupDeviceKey() {
			// The cache is filled only from a parsable key. Unparsable stored text returns null
			// and leaves the cache empty, so the parse is tried again on the next call.
			if (m_StartupDeviceKey == null) {
				Guid key;
				bool success = Guid.TryParse(m_ClientSettings.StartupDeviceKey, out key);
				if (success == false) {
					return null;
				}
				m_StartupDeviceKey = key;
			}
			return m_StartupDeviceKey;
		}

		public static void SetStartupDevice(Guid startupDeviceKey) {
			lock (m_ClientSettings) {
				try {
					// The key is stored in Guid's default hyphenated text form, which
					// Guid.TryParse in GetStartupDeviceKey reads back.
					m_ClientSettings.StartupDeviceKey = startupDeviceKey.ToString();
					m_ClientSettings.Save();
					m_StartupDeviceKey = startupDeviceKey;
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5782, "Failed to save startup device settings.", ex.GetExceptionChain());
				}
			}
		}

		//========================
		//IMPORT FOLDERS
		//========================
		[UserScopedSetting, DefaultSettingValue("")]
		public string DeviceImportFolders {
			get { return this["DeviceImportFolders"].ToString(); }
			set { this["DeviceImportFolders"] = value; }
		}

		public static List<DeviceImportSetting> GetDeviceImportFolders() {
			lock (m_ClientSettings) {
				// Blank or whitespace-only text yields an empty list instead of reaching the
				// deserializer.
				if (string.IsNullOrWhiteSpace(m_ClientSettings.DeviceImportFolders)) return new List<DeviceImportSetting>();

				return Serialization.Deserialize<List<DeviceImportSetting>>(m_ClientSettings.DeviceImportFolders);
			}
		}

		public static void SetDeviceImportFolders(List<DeviceImportSetting> deviceImportFolders) {
			lock (m_ClientSettings) {
				try {
					m_ClientSettings.DeviceImportFolders = Serialization.Serialize(deviceImportFolders, true);
					m_ClientSettings.Save();
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5783, "Failed to save device import settings to application configuration file: {0}", ex.GetExceptionChain());
				}
			}
		}

		// SHUTDOWN VALUE SETTINGS KEY
		[UserScopedSetting, DefaultSettingValue("0")]
		public int ShutdownValueKey {
			// The stored value is unboxed directly as int, the type the settings system produces
			// from the property type and its default.
			get { return (int)this["ShutdownValueKey"]; }
			set { this["ShutdownValueKey"] = value; }
		}

		public static int? GetShutdownValue() {
			if (m_ShutdownValue == null) {
				// After the first read the cached value is returned, so later direct writes to
				// ShutdownValueKey are not seen here; only SetShutdownValue refreshes it.
				m_ShutdownValue = m_ClientSettings.ShutdownValueKey;
			}
			return m_ShutdownValue;
		}

		public static void SetShutdownValue(int shutdownValue) {
			lock (m_ClientSettings) {
				try {
					m_ClientSettings.ShutdownValueKey = shutdownValue;
					m_ClientSettings.Save();
					m_ShutdownValue = shutdownValue;
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5784, "Failed to save shutdown value.", ex.GetExceptionChain());
				}
			}
		}

		// SHOW MESSAGE TOTALS SETTINGS KEY
		[UserScopedSetting, DefaultSettingValue("false")]
		public bool ShowMessageTotals {
			// The stored value is unboxed directly as bool, matching the property type.
			get { return (bool)this["ShowMessageTotals"]; }
			set { this["ShowMessageTotals"] = value; }
		}

		public static bool? GetShowMessageTotals() {
			if (m_ShowMessageTotals == null) {
				// Uses the same read-once caching as GetShutdownValue; only SetShowMessageTotals
				// refreshes the cached flag.
				m_ShowMessageTotals = m_ClientSettings.ShowMessageTotals;
			}
			return m_ShowMessageTotals;
		}

		public static void SetShowMessageTotals(bool value) {
			lock (m_ClientSettings) {
				try {
					m_ClientSettings.ShowMessageTotals = value;
					m_ClientSettings.Save();
					m_ShowMessageTotals = value;
				}
				catch (Exception ex) {
					Logger.ErrorFormat(5812, "Failed to save ShowMessageTotals value.", ex.GetExceptionChain());
				}
			}
		}

		/// <summary>
		/// The single settings instance that every static accessor reads and writes; it is also
		/// their lock object.
		/// </summary>
		private static readonly ClientSettings m_ClientSettings;

		/// <summary>
		/// Lazily filled caches, where null means the value has not been read yet.
		/// </summary>
		private static Guid? m_StartupDeviceKey;
		private static int? m_ShutdownValue;
		private static bool? m_ShowMessageTotals;

		/// <summary>
		/// Runs before any static member is used, so the shared instance and lock object are set
		/// before the first Get or Set call.
		/// </summary>
		static ClientSettings() {
			m_ClientSettings = new ClientSettings();
		}
	}
}

/*
 * Persists two user-scoped settings, the hub connection and the window state, as strings through
 * the .NET application settings store. One static instance backs the static getters and setters,
 * and each of them locks that instance so reads, writes and saves do not overlap. The hub is
 * stored as a serialized HubConnection and deserialized on every read; save failures are logged at
 * Info level and swallowed.
 */
namespace Alrora.Integrator.ManagementUi {

	using System;
	using Common;
	using Core;
	using Share.Logger;
	using Share;
	using ILogger = Core.ILogger;

	public class ClientSettings : global::System.Configuration.ApplicationSettingsBase {
		private static readonly ILogger Logger = LogManager.GetLogger("ClientSettings");
		/// <summary>
		/// Shared instance that every static accessor uses and locks.
		/// </summary>
		private static readonly ClientSettings m_ClientSettings = new ClientSettings();

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string Hub {
			get {
				return (this["Hub"].ToString());
			}
			set {
				this["Hub"] = value;
			}
		}

		static public HubConnection GetHub() {
			lock (m_ClientSettings) {
				// Deserializes on each call; no try block here, so a deserialization failure
				// reaches the caller.
				return Serialization.Deserialize<HubConnection>(m_ClientSettings.Hub);
			}
		}

		static public void SetHub(HubConnection hub) {
			lock (m_ClientSettings) {
				try {
					// The stored value is the serialized text, and Save writes it to the user's
					// configuration file at once.
					m_ClientSettings.Hub = Serialization.Serialize(hub, true);
					m_ClientSettings.Save();
				}
				catch (Exception ex) {
					// The new value may still sit in memory even though saving failed.
					Logger.Info(string.Format("Failed to save hub connection settings to application configuration file: {0}", ex.GetExceptionChain()));
				}
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string WindowState {
			get {
				return (this["WindowState"].ToString());
			}
			set {
				this["WindowState"] = value;
			}
		}

		static public string GetWindowStartupParameters() {
			lock (m_ClientSettings) {
				// Returned exactly as stored; callers interpret the string.
				return m_ClientSettings.WindowState;
			}
		}

		static public void SetWindowStartParameters(string windowState) {
			lock (m_ClientSettings) {
				try {
					m_ClientSettings.WindowState = windowState;
					m_ClientSettings.Save();
				}
				catch {
					Logger.Info("Failed to save window state parameters to application configuration file.");
				}
			}
		}
	}
}

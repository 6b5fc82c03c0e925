/*
 * ServerEntity holds one server connection entry (name, host, port, user, domain, default flag and
 * instance key), saved through its data contract, and derives net.tcp service addresses from host
 * and port. Each setter raises change notifications, and setting Name, Host or Port also reruns
 * Validate, which puts its messages in ValidationErrors. BeginEdit copies the current values into
 * Original and hooks a handler that marks IsDirty on any later property change. CancelEdit
 * restores that copy, and both CancelEdit and EndEdit clear IsDirty and take a new copy, so the
 * entry stays in edit mode.
 */
using Alrora.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security;
using System.Text;

namespace Alrora.Client {

	[DataContract]
	public class ServerEntity : NotifyBase, IEditableObject, IDataErrorInfo {
		[DataMember]
		public string Name { get { return m_Name; } set { if (m_Name != value) { m_Name = value; RaisePropertyChanged("Name"); Validate(); } } }
		private string m_Name;

		[DataMember]
		public string Host { get { return m_Host; } set { if (m_Host != value) { m_Host = value; RaisePropertyChanged("Host"); RaisePropertyChanged("Uri"); Validate(); } } }
		private string m_Host;

		[DataMember]
		public string Port { get { return m_Port; } set { if (m_Port != value) { m_Port = value; RaisePropertyChanged("Port"); RaisePropertyChanged("Uri"); Validate(); } } }
		private string m_Port;

		[DataMember]
		public string DefaultUser { get { return m_DefaultUser; } set { if (m_DefaultUser != value) { m_DefaultUser = value; RaisePropertyChanged("DefaultUser"); } } }
		private string m_DefaultUser;

		[DataMember]
		public string Domain { get { return m_Domain; } set { if (m_Domain != value) { m_Domain = value; RaisePropertyChanged("Domain"); } } }
		private string m_Domain;

		[DataMember]
		public bool IsDefault { get { return m_IsDefault; } set { if (m_IsDefault != value) { m_IsDefault = value; RaisePropertyChanged("IsDefault"); } } }
		private bool m_IsDefault;

		[DataMember]
		public string InstanceKeyString { get { return m_InstanceKeyString; } set { if (m_InstanceKeyString != value) { m_InstanceKeyString = value; RaisePropertyChanged("InstanceKeyString"); Guid newGuid; m_InstanceKey = Guid.TryParse(m_InstanceKeyString, out newGuid) ? newGuid : Guid.Empty; } } }
		private string m_InstanceKeyString;

		private Guid m_InstanceKey = Guid.Empty;
		public Guid InstanceKey { get { return m_InstanceKey; } }

		/// <summary>
		/// Key is not a data member, so it is not saved; each constructed entity gets a new one.
		/// Password is not saved either.
		/// </summary>
		public System.Guid Key { get; private set; }
		public SecureString Password { get; set; }
		public string Uri { get { return string.Format("net.tcp://{0}:{1}/AlroraV14/ChannelService.svc", Host, Port); } }
		public string ProxyUri { get { return string.Format("net.tcp://{0}:{1}/DistributedAlrora/0/ClientChannelService.svc", Host, Port); } }

		/// <summary>
		/// The address of the server's channel service, with the DNS identity its service
		/// certificate carries.
		/// </summary>
		public System.ServiceModel.EndpointAddress EndpointAddress
		{
			// Constructing System.Uri throws when Uri is malformed, which is the case Validate
			// reports.
			get { return new System.ServiceModel.EndpointAddress(new System.Uri(Uri), System.ServiceModel.EndpointIdentity.CreateDnsIdentity("AlroraV14")); }
		}

		/// <summary>
		/// The server entry named by the command-line switches /host= (required), /port= (8081 when
		/// absent), /name= (the host when absent) and /instance=; null without /host=. Only the
		/// first of each switch is used; a port that is no number throws.
		/// </summary>
		public static ServerEntity FromCommandLine(IList<string> args)
		{
			var serverArg = args.FirstOrDefault(a => a.StartsWith("/host=", StringComparison.InvariantCultureIgnoreCase));
			if (serverArg == null)
				return null;

			// 6 is the length of "/host=". The same fixed offset strips "/port=" and "/name=",
			// and 10 strips "/instance=".
			var host = serverArg.Substring(6, serverArg.Length - 6);
			var port = 8081;
			var portArg = args.FirstOrDefault(a => a.StartsWith("/port=", StringComparison.InvariantCultureIgnoreCase));
			if (portArg != null)
				port = Int32.Parse(portArg.Substring(6, portArg.Length - 6));
			var serverName = String.Empty;
			var nameArg = args.FirstOrDefault(a => a.StartsWith("/name=", StringComparison.InvariantCultureIgnoreCase));
			if (nameArg != null)
				serverName = nameArg.Substring(6, nameArg.Length - 6);
			var instanceKeyString = String.Empty;
			var instanceArg = args.FirstOrDefault(a => a.StartsWith("/instance=", StringComparison.InvariantCultureIgnoreCase));
			if (instanceArg != null)
				instanceKeyString = instanceArg.Substring(10, instanceArg.Length - 10);

			return new ServerEntity()
			{
				Host = host,
				Port = port.ToString(CultureInfo.InvariantCulture),
				Name = String.IsNullOrWhiteSpace(serverName) ? host : serverName,
				InstanceKeyString = instanceKeyString,
				DefaultUser = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName)
			};
		}

		public ServerEntity()
		{
			Key = System.Guid.NewGuid();
		}

		public override string ToString()
		{
			return string.Format("{0} - {1}:{2}", Name, Host, Port);
		}

		public string NameAndHost { get { return string.Format("{0} ({1})", Name, Host); } }

		public ServerEntity Clone()
		{
			// Key is copied, so the clone carries the same identity. InstanceKeyString and
			// Password are not copied, so the clone's InstanceKey is Guid.Empty.
			return new ServerEntity() { Name = Name, Host = Host, Port = Port, IsDefault = IsDefault, DefaultUser = DefaultUser, Domain = Domain, Key=Key };
		}

		public void UpdateFrom(ServerEntity serverEntity)
		{
			// Values go through the setters, so each change raises notifications and revalidates.
			// Key and Password are not copied, so this entity keeps its own identity.
			Name = serverEntity.Name;
			Host = serverEntity.Host;
			Port = serverEntity.Port;
			IsDefault = serverEntity.IsDefault;
			DefaultUser = serverEntity.DefaultUser;
			Domain = serverEntity.Domain;
			InstanceKeyString = serverEntity.InstanceKeyString;
		}

		public string ValidationErrors { get { return m_ValidationErrors; } set { if (m_ValidationErrors != value) { m_ValidationErrors = value; RaisePropertyChanged("ValidationErrors"); } } }
		private string m_ValidationErrors;

		public void Validate()
		{
			StringBuilder sb = new StringBuilder();

			if (string.IsNullOrWhiteSpace(Name)) sb.AppendLine("Name cannot be empty or whitespace.");
			if (string.IsNullOrWhiteSpace(Host)) sb.AppendLine("Host cannot be empty or whitespace.");
			int port;
			// Port "abc" yields the conversion message, and "0" or "70000" the range message; the
			// else makes the two exclusive.
			if (!int.TryParse(Port, out port)) sb.AppendLine("Could not convert Port to a valid integer.");
			else if (port <= 0 || port > 65535) sb.AppendLine("Port number must be between 1 and 65535");
			if (!System.Uri.IsWellFormedUriString(Uri, UriKind.Absolute)) sb.AppendLine("The Uri could not be parsed. Please verify the Hostname");

			// Trim drops the trailing newline, and a valid entry yields an empty string.
			ValidationErrors = sb.ToString().Trim();
		}

		private ServerEntity m_Original;
		public ServerEntity Original { get { return m_Original; } }
		private bool m_IsDirty;
		public bool IsDirty {
			get { return m_IsDirty; }
			set { if (m_IsDirty != value) { m_IsDirty = value; RaisePropertyChanged("IsDirty"); } }
		}
		private bool m_IsPropChangedHooked = false;

		public void BeginEdit()
		{
			// The copy is a separate entity, so Original has its own Key.
			m_Original = new ServerEntity();
			m_Original.UpdateFrom(this);
			// The flag makes sure the handler is added once, because CancelEdit and EndEdit call
			// BeginEdit again. Skipping IsDirty itself lets those methods reset it to false.
			if (!m_IsPropChangedHooked) { PropertyChanged += (o, e) => { if (e.PropertyName != "IsDirty") IsDirty = true; }; m_IsPropChangedHooked = true; }
		}

		public void CancelEdit()
		{
			// Needs a prior BeginEdit; with no copy, m_Original is null here. Restoring raises
			// change events that set IsDirty, so the reset to false must come after it.
			UpdateFrom(m_Original);
			m_Original = null;
			IsDirty = false;
			// Takes a new copy so the next edit is compared with the restored values.
			BeginEdit();
		}

		public void EndEdit()
		{
			m_Original = null;
			IsDirty = false;
			BeginEdit();
		}

		/// <summary>
		/// False when no copy exists; otherwise it compares against the values at the last
		/// BeginEdit.
		/// </summary>
		public bool HasUriChanged { get { return (m_Original != null && m_Original.Uri != Uri); } }

		#region IDataErrorInfo Interface
		public string Error { get { return "Validation Error"; } }
		/// <summary>
		/// Only InstanceKeyString is checked here, and an empty or whitespace value passes. The
		/// other properties report through ValidationErrors.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				if (columnName == "InstanceKeyString" && !string.IsNullOrWhiteSpace(InstanceKeyString)) {
					Guid instanceKey;
					if (!Guid.TryParse(InstanceKeyString, out instanceKey)) return "Could not convert Instance Key to a GUID";
				}
				return null;
			}
		}
		#endregion
	}
}

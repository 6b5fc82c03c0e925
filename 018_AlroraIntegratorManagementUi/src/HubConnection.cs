/*
 * Holds the address, port and credentials for reaching a hub and derives its net.tcp service URI
 * from them. The address and port setters notify bindings and clear the cached URI, which HubUri
 * rebuilds on its next read. As a DataContract, only DataMember members serialize, so Password is
 * left out of stored data.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alrora.Integrator.ManagementUi
{
	[DataContract]
	public class HubConnection : INotifyPropertyChanged
	{
		[DataMember]
		public string HubAddress
		{
			get { return m_HubAddress; }
			set
			{
				if (value == m_HubAddress)
					return;
				m_HubAddress = value;
				m_HubUri = null;
				OnPropertyChanged();
			}
		}


		[DataMember]
		public string HubPort
		{
			get { return m_HubPort; }
			set
			{
				if (value == m_HubPort)
					return;
				m_HubPort = value;
				m_HubUri = null;
				OnPropertyChanged();
			}
		}

		public string HubUri { get { return m_HubUri ?? (m_HubUri = $"net.tcp://{HubAddress}:{HubPort}/AlroraV14/RemoteAgentHubService.svc"); } }

		[DataMember]
		public string User { get; set; }
		public string Password { get; set; }
		[DataMember]
		public string Domain { get; set; } 


		public string DefaultUser
		{
			get
			{
				if (String.IsNullOrWhiteSpace(Domain))
					return User;
				// Example: Domain CORP and User svc give CORP\svc, while a blank Domain gives User
				// alone.
				return $@"{Domain}\{User}";
			}
		}


		/// <summary>
		/// Copies everything except Password, so a password already entered on this instance is
		/// kept.
		/// </summary>
		public void UpdateFrom(HubConnection hubConnection)
		{
			if (hubConnection == null)
				return;

			HubAddress = hubConnection.HubAddress;
			HubPort = hubConnection.HubPort;
			User = hubConnection.User;
			Domain = hubConnection.Domain;
		}


		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}



		private string m_HubAddress;
		private string m_HubPort;
		private string m_HubUri;
	}
}

namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Collections.ObjectModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// A remote agent (site) registered with the hub; the columns of the RemoteAgent table.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class RemoteAgent : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Guid _remoteAgentKey;

		private Guid _installationKey;

		private Guid? _installationThumbprint;

		private Guid _hubKey;

		private string _siteName;

		private string _keywords;

		private bool _isProduction;

		private string _machineName;

		private string _iPAddress;

		private string _city;

		private string _state;

		private string _country;

		private string _timezone;

		private string _softwareVersion;

		private string _hubCertificate;

		private string _note;

		private bool _isDeleted;

		private byte[] _rowversion;

		private string _authorizedByUser;

		private DateTime? _authorizedDateTime;

		private string _createdByUser;

		private DateTime _createdDateTime;

		private DateTime _modifiedDateTime;

		[DataMember]
		public Guid RemoteAgentKey
		{
			get
			{
				return this._remoteAgentKey;
			}

			set
			{
				if (value == this._remoteAgentKey) return;
				this._remoteAgentKey = value;
				this.OnPropertyChanged("RemoteAgentKey");
			}
		}

		[DataMember]
		public Guid InstallationKey
		{
			get
			{
				return this._installationKey;
			}

			set
			{
				if (value == this._installationKey) return;
				this._installationKey = value;
				this.OnPropertyChanged("InstallationKey");
			}
		}

		[DataMember]
		public Guid? InstallationThumbprint
		{
			get
			{
				return this._installationThumbprint;
			}

			set
			{
				if (value == this._installationThumbprint) return;
				this._installationThumbprint = value;
				this.OnPropertyChanged("InstallationThumbprint");
			}
		}

		[DataMember]
		public Guid HubKey
		{
			get
			{
				return this._hubKey;
			}

			set
			{
				if (value == this._hubKey) return;
				this._hubKey = value;
				this.OnPropertyChanged("HubKey");
			}
		}

		[DataMember]
		public string SiteName
		{
			get
			{
				return this._siteName;
			}

			set
			{
				if (value == this._siteName) return;
				this._siteName = value;
				this.OnPropertyChanged("SiteName");
			}
		}

		[DataMember]
		public string Keywords
		{
			get
			{
				return this._keywords;
			}

			set
			{
				if (value == this._keywords) return;
				this._keywords = value;
				this.OnPropertyChanged("Keywords");
			}
		}

		[DataMember]
		public bool IsProduction
		{
			get
			{
				return this._isProduction;
			}

			set
			{
				if (value == this._isProduction) return;
				this._isProduction = value;
				this.OnPropertyChanged("IsProduction");
			}
		}

		[DataMember]
		public string MachineName
		{
			get
			{
				return this._machineName;
			}

			set
			{
				if (value == this._machineName) return;
				this._machineName = value;
				this.OnPropertyChanged("MachineName");
			}
		}

		[DataMember]
		public string IPAddress
		{
			get
			{
				return this._iPAddress;
			}

			set
			{
				if (value == this._iPAddress) return;
				this._iPAddress = value;
				this.OnPropertyChanged("IPAddress");
			}
		}

		[DataMember]
		public string City
		{
			get
			{
				return this._city;
			}

			set
			{
				if (value == this._city) return;
				this._city = value;
				this.OnPropertyChanged("City");
			}
		}

		[DataMember]
		public string State
		{
			get
			{
				return this._state;
			}

			set
			{
				if (value == this._state) return;
				this._state = value;
				this.OnPropertyChanged("State");
			}
		}

		[DataMember]
		public string Country
		{
			get
			{
				return this._country;
			}

			set
			{
				if (value == this._country) return;
				this._country = value;
				this.OnPropertyChanged("Country");
			}
		}

		[DataMember]
		public string Timezone
		{
			get
			{
				return this._timezone;
			}

			set
			{
				if (value == this._timezone) return;
				this._timezone = value;
				this.OnPropertyChanged("Timezone");
			}
		}

		[DataMember]
		public string SoftwareVersion
		{
			get
			{
				return this._softwareVersion;
			}

			set
			{
				if (value == this._softwareVersion) return;
				this._softwareVersion = value;
				this.OnPropertyChanged("SoftwareVersion");
			}
		}

		[DataMember]
		public string HubCertificate
		{
			get
			{
				return this._hubCertificate;
			}

			set
			{
				if (value == this._hubCertificate) return;
				this._hubCertificate = value;
				this.OnPropertyChanged("HubCertificate");
			}
		}

		[DataMember]
		public string Note
		{
			get
			{
				return this._note;
			}

			set
			{
				if (value == this._note) return;
				this._note = value;
				this.OnPropertyChanged("Note");
			}
		}

		[DataMember]
		public bool IsDeleted
		{
			get
			{
				return this._isDeleted;
			}

			set
			{
				if (value == this._isDeleted) return;
				this._isDeleted = value;
				this.OnPropertyChanged("IsDeleted");
			}
		}

		[DataMember]
		public byte[] Rowversion
		{
			get
			{
				return this._rowversion;
			}

			set
			{
				if (value == this._rowversion) return;
				this._rowversion = value;
				this.OnPropertyChanged("Rowversion");
			}
		}

		[DataMember]
		public string AuthorizedByUser
		{
			get
			{
				return this._authorizedByUser;
			}

			set
			{
				if (value == this._authorizedByUser) return;
				this._authorizedByUser = value;
				this.OnPropertyChanged("AuthorizedByUser");
			}
		}

		[DataMember]
		public DateTime? AuthorizedDateTime
		{
			get
			{
				return this._authorizedDateTime;
			}

			set
			{
				if (value == this._authorizedDateTime) return;
				this._authorizedDateTime = value;
				this.OnPropertyChanged("AuthorizedDateTime");
			}
		}

		[DataMember]
		public string CreatedByUser
		{
			get
			{
				return this._createdByUser;
			}

			set
			{
				if (value == this._createdByUser) return;
				this._createdByUser = value;
				this.OnPropertyChanged("CreatedByUser");
			}
		}

		[DataMember]
		public DateTime CreatedDateTime
		{
			get
			{
				return this._createdDateTime;
			}

			set
			{
				if (value == this._createdDateTime) return;
				this._createdDateTime = value;
				this.OnPropertyChanged("CreatedDateTime");
			}
		}

		[DataMember]
		public DateTime ModifiedDateTime
		{
			get
			{
				return this._modifiedDateTime;
			}

			set
			{
				if (value == this._modifiedDateTime) return;
				this._modifiedDateTime = value;
				this.OnPropertyChanged("ModifiedDateTime");
			}
		}

		private Hub _hub;

		private RemoteAgentStatus _remoteAgentStatus;

		private ObservableCollection<Contact> _contacts = new ObservableCollection<Contact>();

		private ObservableCollection<Channel> _channels = new ObservableCollection<Channel>();

		[DataMember]
		public virtual Hub Hub
		{
			get
			{
				return this._hub;
			}

			set
			{
				if (value == this._hub) return;
				this._hub = value;
				this.OnPropertyChanged("Hub");
			}
		}

		[DataMember]
		public virtual RemoteAgentStatus RemoteAgentStatus
		{
			get
			{
				return this._remoteAgentStatus;
			}

			set
			{
				if (value == this._remoteAgentStatus) return;
				this._remoteAgentStatus = value;
				this.OnPropertyChanged("RemoteAgentStatus");
			}
		}

		[DataMember]
		public virtual ObservableCollection<Contact> Contacts
		{
			get
			{
				return this._contacts;
			}

			set
			{
				if (value == this._contacts) return;
				this._contacts = value;
				this.OnPropertyChanged("Contacts");
			}
		}

		[DataMember]
		public virtual ObservableCollection<Channel> Channels
		{
			get
			{
				return this._channels;
			}

			set
			{
				if (value == this._channels) return;
				this._channels = value;
				this.OnPropertyChanged("Channels");
			}
		}

		/// <summary>
		/// Set by the hub on an agent it has just created and not yet saved; not a column and not sent.
		/// </summary>
		public bool IsNew { get; set; }
	}
}

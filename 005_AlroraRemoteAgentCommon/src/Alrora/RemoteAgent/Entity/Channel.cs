namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using Alrora.Core;
	using System.Runtime.Serialization;

	/// <summary>
	/// A channel of a remote agent; the columns of the Channel table.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class Channel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Guid _channelKey;

		private Guid _remoteAgentKey;

		private string _channelName;

		private Guid _activeChannelConfigurationKey;

		private bool _isProduction;

		private string _requestedStateTypeCode;

		private string _actualStateTypeCode;

		private bool _isDeleted;

		private byte[] _rowversion;

		private DateTime? _configurationModifiedDateTime;

		private DateTime _createdDateTime;

		private DateTime _modifiedDateTime;

		[DataMember]
		public Guid ChannelKey
		{
			get
			{
				return this._channelKey;
			}

			set
			{
				if (value == this._channelKey) return;
				this._channelKey = value;
				this.OnPropertyChanged("ChannelKey");
			}
		}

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
		public string ChannelName
		{
			get
			{
				return this._channelName;
			}

			set
			{
				if (value == this._channelName) return;
				this._channelName = value;
				this.OnPropertyChanged("ChannelName");
			}
		}

		[DataMember]
		public Guid ActiveChannelConfigurationKey
		{
			get
			{
				return this._activeChannelConfigurationKey;
			}

			set
			{
				if (value == this._activeChannelConfigurationKey) return;
				this._activeChannelConfigurationKey = value;
				this.OnPropertyChanged("ActiveChannelConfigurationKey");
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
		public string RequestedStateTypeCode
		{
			get
			{
				return this._requestedStateTypeCode;
			}

			set
			{
				if (value == this._requestedStateTypeCode) return;
				this._requestedStateTypeCode = value;
				this.OnPropertyChanged("RequestedStateTypeCode");
			}
		}

		[DataMember]
		public string ActualStateTypeCode
		{
			get
			{
				return this._actualStateTypeCode;
			}

			set
			{
				if (value == this._actualStateTypeCode) return;
				this._actualStateTypeCode = value;
				this.OnPropertyChanged("ActualStateTypeCode");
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
		public DateTime? ConfigurationModifiedDateTime
		{
			get
			{
				return this._configurationModifiedDateTime;
			}

			set
			{
				if (value == this._configurationModifiedDateTime) return;
				this._configurationModifiedDateTime = value;
				this.OnPropertyChanged("ConfigurationModifiedDateTime");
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

		private ChannelConfiguration _channelConfiguration;

		[DataMember]
		public virtual ChannelConfiguration ChannelConfiguration
		{
			get
			{
				return this._channelConfiguration;
			}

			set
			{
				if (value == this._channelConfiguration) return;
				this._channelConfiguration = value;
				this.OnPropertyChanged("ChannelConfiguration");
			}
		}

		/// <summary>
		/// RequestedStateTypeCode as a channel state: the code is the state's name, and a missing or
		/// unknown code reads as the default state.
		/// </summary>
		public ChannelState RequestedState
		{
			get
			{
				ChannelState state;
				Enum.TryParse(this.RequestedStateTypeCode, out state);
				return state;
			}

			set
			{
				this.RequestedStateTypeCode = value.ToString();
			}
		}
	}
}

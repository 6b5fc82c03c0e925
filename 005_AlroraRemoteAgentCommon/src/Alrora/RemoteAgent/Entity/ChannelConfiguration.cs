namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// A stored configuration (the exported channel) of a remote agent's channel; the columns of the
	/// ChannelConfiguration table.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class ChannelConfiguration : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Guid _channelConfigurationKey;

		private Guid _channelKey;

		private byte[] _channelBytes;

		private string _description;

		private bool _isDeleted;

		private DateTime _exportedModifiedDateTime;

		private string _createdByUser;

		private DateTime _createdDateTime;

		[DataMember]
		public Guid ChannelConfigurationKey
		{
			get
			{
				return this._channelConfigurationKey;
			}

			set
			{
				if (value == this._channelConfigurationKey) return;
				this._channelConfigurationKey = value;
				this.OnPropertyChanged("ChannelConfigurationKey");
			}
		}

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
		public byte[] ChannelBytes
		{
			get
			{
				return this._channelBytes;
			}

			set
			{
				if (value == this._channelBytes) return;
				this._channelBytes = value;
				this.OnPropertyChanged("ChannelBytes");
			}
		}

		[DataMember]
		public string Description
		{
			get
			{
				return this._description;
			}

			set
			{
				if (value == this._description) return;
				this._description = value;
				this.OnPropertyChanged("Description");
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
		public DateTime ExportedModifiedDateTime
		{
			get
			{
				return this._exportedModifiedDateTime;
			}

			set
			{
				if (value == this._exportedModifiedDateTime) return;
				this._exportedModifiedDateTime = value;
				this.OnPropertyChanged("ExportedModifiedDateTime");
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
	}
}

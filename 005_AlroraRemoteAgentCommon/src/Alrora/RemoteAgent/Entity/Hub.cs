namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// A hub of the data center; the columns of the Hub table.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class Hub : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Guid _hubKey;

		private string _hostname;

		private string _internalUri;

		private string _externalUri;

		private DateTime _createdDateTime;

		private DateTime _modifiedDateTime;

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
		public string Hostname
		{
			get
			{
				return this._hostname;
			}

			set
			{
				if (value == this._hostname) return;
				this._hostname = value;
				this.OnPropertyChanged("Hostname");
			}
		}

		[DataMember]
		public string InternalUri
		{
			get
			{
				return this._internalUri;
			}

			set
			{
				if (value == this._internalUri) return;
				this._internalUri = value;
				this.OnPropertyChanged("InternalUri");
			}
		}

		[DataMember]
		public string ExternalUri
		{
			get
			{
				return this._externalUri;
			}

			set
			{
				if (value == this._externalUri) return;
				this._externalUri = value;
				this.OnPropertyChanged("ExternalUri");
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
	}
}

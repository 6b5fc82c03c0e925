namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// A contact person of a remote agent's site; the columns of the Contact table. IsDeleted is no column:
	/// a caller sends a contact with it set to have the hub remove that contact.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class Contact : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Guid _contactKey;

		private Guid _remoteAgentKey;

		private bool _isPrimaryContact;

		private string _firstName;

		private string _lastName;

		private string _emailAddress;

		private string _note;

		private DateTime _createdDateTime;

		private bool _isDeleted;

		[DataMember]
		public Guid ContactKey
		{
			get
			{
				return this._contactKey;
			}

			set
			{
				if (value == this._contactKey) return;
				this._contactKey = value;
				this.OnPropertyChanged("ContactKey");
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
		public bool IsPrimaryContact
		{
			get
			{
				return this._isPrimaryContact;
			}

			set
			{
				if (value == this._isPrimaryContact) return;
				this._isPrimaryContact = value;
				this.OnPropertyChanged("IsPrimaryContact");
			}
		}

		[DataMember]
		public string FirstName
		{
			get
			{
				return this._firstName;
			}

			set
			{
				if (value == this._firstName) return;
				this._firstName = value;
				this.OnPropertyChanged("FirstName");
			}
		}

		[DataMember]
		public string LastName
		{
			get
			{
				return this._lastName;
			}

			set
			{
				if (value == this._lastName) return;
				this._lastName = value;
				this.OnPropertyChanged("LastName");
			}
		}

		[DataMember]
		public string EmailAddress
		{
			get
			{
				return this._emailAddress;
			}

			set
			{
				if (value == this._emailAddress) return;
				this._emailAddress = value;
				this.OnPropertyChanged("EmailAddress");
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
	}
}

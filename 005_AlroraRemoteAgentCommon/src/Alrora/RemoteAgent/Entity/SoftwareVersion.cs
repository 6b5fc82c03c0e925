namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// A remote agent software package; the columns of the SoftwareVersion table.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class SoftwareVersion : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private string _version;

		private byte[] _softwareBytes;

		private DateTime _createdDateTime;

		[DataMember]
		public string Version
		{
			get
			{
				return this._version;
			}

			set
			{
				if (value == this._version) return;
				this._version = value;
				this.OnPropertyChanged("Version");
			}
		}

		[DataMember]
		public byte[] SoftwareBytes
		{
			get
			{
				return this._softwareBytes;
			}

			set
			{
				if (value == this._softwareBytes) return;
				this._softwareBytes = value;
				this.OnPropertyChanged("SoftwareBytes");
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

/*
 * Serializable, bindable record of one version string, its binary payload and a creation time.
 * Each setter raises PropertyChanged with the property's name only when the new value differs from
 * the stored one.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Alrora.Integrator.Entity
{
	/// <summary>
	/// Executable definition.
	/// </summary>
	[DataContract(IsReference = true)]
	[Serializable]
	public class SoftwareVersion : INotifyPropertyChanged
	{
		private string _version;
		private byte[] _softwareBytes;
		private DateTime _createdDateTime;

		[DataMember]
		public string Version
		{
			get { return _version; }
			set 
			{
				if (_version != value)
				{
					_version = value;
					OnPropertyChanged("Version");
				}
			}
		}

		[DataMember]
		public byte[] SoftwareBytes
		{
			get { return _softwareBytes; }
			set 
			{
				// Reference comparison: assigning a new array with identical bytes still counts as
				// a change, while mutating the existing array raises nothing.
				if (_softwareBytes != value)
				{
					_softwareBytes = value;
					OnPropertyChanged("SoftwareBytes");
				}
			}
		}

		[DataMember]
		public DateTime CreatedDateTime
		{
			get { return _createdDateTime; }
			set 
			{
				if (_createdDateTime != value)
				{
					_createdDateTime = value;
					OnPropertyChanged("CreatedDateTime");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}

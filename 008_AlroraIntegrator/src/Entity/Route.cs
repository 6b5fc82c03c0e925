/*
 * Bindable, serializable route entity holding a remote agent channel key and an Alrora channel key
 * and name, a direction, a destination queue, a deletion flag, a row version and creation details.
 * Each DataMember setter compares the new value with the stored one and raises PropertyChanged,
 * passing the property name as a string, only when they differ. RouteDirectionType is a typed view
 * over the int RouteDirection and is not serialized.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Alrora.Integrator.Entity
{
	/// <summary>
	/// Bi-directional route definition.
	/// </summary>
	[DataContract(IsReference = true)]
	[Serializable]
	public class Route : INotifyPropertyChanged
	{
		private Guid _routeKey;
		private Guid _remoteAgentChannelKey;
		private Guid _alroraChannelKey;
		private string _alroraChannelName;
		/// <summary>
		/// Kept as a plain int; RouteDirectionType casts it to and from the RouteDirection enum.
		/// </summary>
		private int _routeDirection;
		private Guid _destinationQueueKey;
		private bool _isDeleted;
		private byte[] _rowversion;
		private string _createdByUser;
		private DateTime _createdDateTime;
		private Channel _channel;

		[DataMember]
		public Guid RouteKey
		{
			get { return _routeKey; }
			set 
			{
				if (_routeKey != value)
				{
					_routeKey = value;
					OnPropertyChanged("RouteKey");
				}
			}
		}

		[DataMember]
		public Guid RemoteAgentChannelKey
		{
			get { return _remoteAgentChannelKey; }
			set 
			{
				if (_remoteAgentChannelKey != value)
				{
					_remoteAgentChannelKey = value;
					OnPropertyChanged("RemoteAgentChannelKey");
				}
			}
		}

		[DataMember]
		public Guid AlroraChannelKey
		{
			get { return _alroraChannelKey; }
			set 
			{
				if (_alroraChannelKey != value)
				{
					_alroraChannelKey = value;
					OnPropertyChanged("AlroraChannelKey");
				}
			}
		}

		[DataMember]
		public string AlroraChannelName
		{
			get { return _alroraChannelName; }
			set 
			{
				// String inequality compares text, so assigning an equal string raises no event.
				if (_alroraChannelName != value)
				{
					_alroraChannelName = value;
					OnPropertyChanged("AlroraChannelName");
				}
			}
		}

		[DataMember]
		public Int32 RouteDirection
		{
			get { return _routeDirection; }
			set 
			{
				if (_routeDirection != value)
				{
					_routeDirection = value;
					OnPropertyChanged("RouteDirection");
				}
			}
		}

		/// <summary>
		/// Has no DataMember, so it is not serialized. Setting it goes through RouteDirection, so
		/// the event fires as "RouteDirection" and only on a change. Casting any int, e.g. 5,
		/// yields an enum value even when no named member matches it.
		/// </summary>
		public RouteDirection RouteDirectionType
		{
			get { return (RouteDirection)RouteDirection; }
			set { RouteDirection = (Int32)value; }
		}

		[DataMember]
		public Guid DestinationQueueKey
		{
			get { return _destinationQueueKey; }
			set 
			{
				if (_destinationQueueKey != value)
				{
					_destinationQueueKey = value;
					OnPropertyChanged("DestinationQueueKey");
				}
			}
		}

		[DataMember]
		public Boolean IsDeleted
		{
			get { return _isDeleted; }
			set 
			{
				if (_isDeleted != value)
				{
					_isDeleted = value;
					OnPropertyChanged("IsDeleted");
				}
			}
		}

		[DataMember]
		public byte[] Rowversion
		{
			get { return _rowversion; }
			set 
			{
				// Compares array references, not contents: a new array with the same bytes still
				// raises PropertyChanged, while changing bytes inside the current array raises
				// nothing.
				if (_rowversion != value)
				{
					_rowversion = value;
					OnPropertyChanged("Rowversion");
				}
			}
		}

		[DataMember]
		public string CreatedByUser
		{
			get { return _createdByUser; }
			set 
			{
				if (_createdByUser != value)
				{
					_createdByUser = value;
					OnPropertyChanged("CreatedByUser");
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
		
		[DataMember]
		public virtual Channel Channel
		{
			get { return _channel; }
			set 
			{
				if (_channel != value)
				{
					_channel = value;
					OnPropertyChanged("Channel");
				}
			}
		}

		/// <summary>
		/// Has no DataMember, so data contract serialization skips it, and its setter raises no
		/// PropertyChanged.
		/// </summary>
		public Guid RemoteAgentKey { get; set; }

		/// <summary>
		/// Explicit parameterless constructor.
		/// </summary>
		public Route()
		{

		}
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Passes the name through unchanged; it must match the property's name exactly for
		/// listeners to react to the change.
		/// </summary>
		protected virtual void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}

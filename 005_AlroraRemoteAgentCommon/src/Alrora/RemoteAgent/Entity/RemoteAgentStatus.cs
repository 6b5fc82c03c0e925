/*
 * Holds the status record of one remote agent as a data contract that also raises change
 * notifications, so the same object can be serialized and bound to a view. Each setter stores its
 * value and raises PropertyChanged only when the new value differs from the stored one. UpdateFrom
 * copies the status fields from another instance through those setters, so only fields that change
 * notify. It then announces the computed local heartbeat time, which has no setter of its own.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.RemoteAgent.Entity
{
	/// <summary>
	/// IsReference keeps object identity when serialized, so the RemoteAgent link and any object
	/// reached twice in a graph are written once and referenced after that.
	/// </summary>
	[DataContract(IsReference=true)]
	[Serializable]
	public class RemoteAgentStatus : INotifyPropertyChanged
	{
		#region Members
		private Guid _remoteAgentKey;
		private int _channelCount;
		private int _channelRunningCount;
		private int _channelErrorCount;
		private DateTime? _lastConnectionDateTime;
		private DateTime? _lastHeatbeatDateTime;
		private DateTime? _lastErrorDateTime;
		private byte[] _lastChannelStatisticsJson;
		private DateTimeOffset _remoteDateTime;
		private byte[] _rowversion;
		private DateTime _modifiedDateTime;
		private RemoteAgent _remoteAgent;
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// between the null check and the call cannot leave a null to invoke.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
		#region Properties

		[DataMember]
		public Guid RemoteAgentKey
		{
			get{ return _remoteAgentKey; }
			set
			{
				if(value != _remoteAgentKey)
				{
					_remoteAgentKey = value;
					OnPropertyChanged("RemoteAgentKey");
				}
			}
		}

		[DataMember]
		public int ChannelCount
		{
			get{ return _channelCount; }
			set
			{
				if(value != _channelCount)
				{
					_channelCount = value;
					OnPropertyChanged("ChannelCount");
				}
			}
		}
		
		[DataMember]
		public int ChannelRunningCount
		{
			get{ return _channelRunningCount; }
			set
			{
				if(value != _channelRunningCount)
				{
					_channelRunningCount = value;
					OnPropertyChanged("ChannelRunningCount");
				}
			}
		}

		[DataMember]
		public int ChannelErrorCount
		{
			get{ return _channelErrorCount; }
			set
			{
				if(value != _channelErrorCount)
				{
					_channelErrorCount = value;
					OnPropertyChanged("ChannelErrorCount");
				}
			}
		}

		[DataMember]
		public DateTime? LastConnectionDateTime
		{
			get{ return _lastConnectionDateTime; }
			set
			{
				if(value != _lastConnectionDateTime)
				{
					_lastConnectionDateTime = value;
					OnPropertyChanged("LastConnectionDateTime");
				}
			}
		}

		[DataMember]
		public DateTime? LastHeatbeatDateTime
		{
			get{ return _lastHeatbeatDateTime; }
			set
			{
				if(value != _lastHeatbeatDateTime)
				{
					_lastHeatbeatDateTime = value;
					OnPropertyChanged("LastHeatbeatDateTime");
				}
			}
		}

		[DataMember]
		public DateTime? LastErrorDateTime
		{
			get{ return _lastErrorDateTime; }
			set
			{
				if(value != _lastErrorDateTime)
				{
					_lastErrorDateTime = value;
					OnPropertyChanged("LastErrorDateTime");
				}
			}
		}

		[DataMember]
		public byte[] LastChannelStatisticsJson
		{
			get{ return _lastChannelStatisticsJson; }
			set
			{
				// Arrays compare by reference here, so assigning a new array with the same bytes
				// still raises the event, while changing bytes inside the stored array raises
				// none.
				if(value != _lastChannelStatisticsJson)
				{
					_lastChannelStatisticsJson = value;
					OnPropertyChanged("LastChannelStatisticsJson");
				}
			}
		}

		[DataMember]
		public DateTimeOffset RemoteDateTime
		{
			get{ return _remoteDateTime; }
			set
			{
				if(value != _remoteDateTime)
				{
					_remoteDateTime = value;
					OnPropertyChanged("RemoteDateTime");
				}
			}
		}

		[DataMember]
		public byte[] Rowversion
		{
			get{ return _rowversion; }
			set
			{
				if(value != _rowversion)
				{
					_rowversion = value;
					OnPropertyChanged("Rowversion");
				}
			}
		}

		[DataMember]
		public DateTime ModifiedDateTime
		{
			get{ return _modifiedDateTime; }
			set
			{
				if(value != _modifiedDateTime)
				{
					_modifiedDateTime = value;
					OnPropertyChanged("ModifiedDateTime");
				}
			}
		}

		[DataMember]
		public virtual Entity.RemoteAgent RemoteAgent
		{
			get{ return _remoteAgent; }
			set
			{
				// Casting both sides to object forces a reference comparison even if the entity
				// type defines its own equality operator.
				if((object)value != (object)_remoteAgent)
				{
					_remoteAgent = value;
					OnPropertyChanged("RemoteAgent");
				}
			}
		}
		#endregion


		/// <summary>
		/// RemoteAgentKey and RemoteAgent are not copied, so the target keeps its own identity and
		/// link; the argument must not be null.
		/// </summary>
		public void UpdateFrom(RemoteAgentStatus status)
		{
			this.ChannelCount = status.ChannelCount;
			this.ChannelErrorCount = status.ChannelErrorCount;
			this.ChannelRunningCount = status.ChannelRunningCount;
			this.LastChannelStatisticsJson = status.LastChannelStatisticsJson;
			this.LastConnectionDateTime = status.LastConnectionDateTime;
			this.LastErrorDateTime = status.LastErrorDateTime;
			this.LastHeatbeatDateTime = status.LastHeatbeatDateTime;
			this.ModifiedDateTime = status.ModifiedDateTime;
			this.RemoteDateTime = status.RemoteDateTime;
			this.Rowversion = status.Rowversion;
			// The computed property has no setter to raise its own notification, so it is raised
			// here in case the heartbeat changed; it is raised even when nothing changed.
			OnPropertyChanged("LastHeartbeatLocalDateTime");
		}

		/// <summary>
		/// Not a DataMember, so it is recomputed on each side rather than serialized; a heartbeat
		/// of Unspecified kind is treated as UTC when converted, a Local one comes back unchanged,
		/// and null stays null.
		/// </summary>
		public DateTime? LastHeartbeatLocalDateTime
		{
			get
			{
				if(this.LastHeatbeatDateTime != null)
				{
					return this.LastHeatbeatDateTime.Value.ToLocalTime();
				}
				return null;
			}
		}
	}
}

namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// A route between a remote agent's channel and a data-center channel; the columns of the Route table.
	/// </summary>
	[Serializable]
	[DataContract(IsReference = true)]
	public class Route : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Guid _routeKey;

		private Guid _remoteAgentChannelKey;

		private Guid? _remoteAgentQueueKey;

		private Guid _alroraChannelKey;

		private Guid? _alroraQueueKey;

		private string _alroraChannelName;

		private RouteDirection _routeDirection;

		private string _createdByUser;

		private DateTime _createdDateTime;

		[DataMember]
		public Guid RouteKey
		{
			get
			{
				return this._routeKey;
			}

			set
			{
				if (value == this._routeKey) return;
				this._routeKey = value;
				this.OnPropertyChanged("RouteKey");
			}
		}

		[DataMember]
		public Guid RemoteAgentChannelKey
		{
			get
			{
				return this._remoteAgentChannelKey;
			}

			set
			{
				if (value == this._remoteAgentChannelKey) return;
				this._remoteAgentChannelKey = value;
				this.OnPropertyChanged("RemoteAgentChannelKey");
			}
		}

		[DataMember]
		public Guid? RemoteAgentQueueKey
		{
			get
			{
				return this._remoteAgentQueueKey;
			}

			set
			{
				if (value == this._remoteAgentQueueKey) return;
				this._remoteAgentQueueKey = value;
				this.OnPropertyChanged("RemoteAgentQueueKey");
			}
		}

		[DataMember]
		public Guid AlroraChannelKey
		{
			get
			{
				return this._alroraChannelKey;
			}

			set
			{
				if (value == this._alroraChannelKey) return;
				this._alroraChannelKey = value;
				this.OnPropertyChanged("AlroraChannelKey");
			}
		}

		[DataMember]
		public Guid? AlroraQueueKey
		{
			get
			{
				return this._alroraQueueKey;
			}

			set
			{
				if (value == this._alroraQueueKey) return;
				this._alroraQueueKey = value;
				this.OnPropertyChanged("AlroraQueueKey");
			}
		}

		[DataMember]
		public string AlroraChannelName
		{
			get
			{
				return this._alroraChannelName;
			}

			set
			{
				if (value == this._alroraChannelName) return;
				this._alroraChannelName = value;
				this.OnPropertyChanged("AlroraChannelName");
			}
		}

		[DataMember]
		public RouteDirection RouteDirection
		{
			get
			{
				return this._routeDirection;
			}

			set
			{
				if (value == this._routeDirection) return;
				this._routeDirection = value;
				this.OnPropertyChanged("RouteDirection");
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

		private Channel _channel;

		[DataMember]
		public virtual Channel Channel
		{
			get
			{
				return this._channel;
			}

			set
			{
				if (value == this._channel) return;
				this._channel = value;
				this.OnPropertyChanged("Channel");
			}
		}
	}
}

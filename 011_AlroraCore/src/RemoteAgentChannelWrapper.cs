using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Core
{
	/// <summary>
	/// A channel of the data center that a route can connect a remote agent's channel to: its
	/// first queue device receives messages, and its connector devices tell which way it can be
	/// routed.
	/// </summary>
	[DataContract]
	public class RemoteAgentChannelWrapper : INotifyPropertyChanged
	{
		private Guid _channelKey;
		private string _channelName;
		private Guid? _firstQueueDevice;
		private bool _hasInboundConnectorDevice;
		private bool _hasOutboundConnectorDevice;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		[DataMember]
		public Guid ChannelKey
		{
			get { return _channelKey; }
			set { if (_channelKey != value) { _channelKey = value; OnPropertyChanged("ChannelKey"); } }
		}

		[DataMember]
		public string ChannelName
		{
			get { return _channelName; }
			set { if (_channelName != value) { _channelName = value; OnPropertyChanged("ChannelName"); } }
		}

		[DataMember]
		public Guid? FirstQueueDevice
		{
			get { return _firstQueueDevice; }
			set { if (_firstQueueDevice != value) { _firstQueueDevice = value; OnPropertyChanged("FirstQueueDevice"); } }
		}

		[DataMember]
		public bool HasInboundConnectorDevice
		{
			get { return _hasInboundConnectorDevice; }
			set { if (_hasInboundConnectorDevice != value) { _hasInboundConnectorDevice = value; OnPropertyChanged("HasInboundConnectorDevice"); } }
		}

		[DataMember]
		public bool HasOutboundConnectorDevice
		{
			get { return _hasOutboundConnectorDevice; }
			set { if (_hasOutboundConnectorDevice != value) { _hasOutboundConnectorDevice = value; OnPropertyChanged("HasOutboundConnectorDevice"); } }
		}

		/// <summary>
		/// Copies a newer copy of the same channel onto this instance, so bindings stay attached.
		/// </summary>
		public void UpdateFrom(RemoteAgentChannelWrapper channel)
		{
			ChannelName = channel.ChannelName;
			FirstQueueDevice = channel.FirstQueueDevice;
			HasInboundConnectorDevice = channel.HasInboundConnectorDevice;
			HasOutboundConnectorDevice = channel.HasOutboundConnectorDevice;
		}
	}
}

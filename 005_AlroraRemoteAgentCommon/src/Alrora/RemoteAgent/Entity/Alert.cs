/*
 * Holds one alert record that can be sent as a data contract and bound to a UI through
 * property-change notification. Each serialized property stores into a private field and raises
 * PropertyChanged only when the new value differs. IsReference makes the data contract serializer
 * keep object identity, so an alert reached twice in one graph is written once.
 * LocalCreatedDateTime, EventSnippet and AuthorizedRemoteAgent carry no DataMember, so they are
 * not serialized.
 */
namespace Alrora.RemoteAgent.Entity
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	using Alrora.Core;

	[Serializable]
	[DataContract(IsReference = true)]
	public class Alert : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first means a subscriber removed between the null check and the
			// call cannot cause a null reference.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private long _alertId;

		private Guid _remoteAgentKey;

		private Guid? _channelKey;

		private Guid? _deviceKey;

		private int _eventSeverity;

		private int _eventId;

		private string _alertText;

		private DateTime _createdDateTime;

		[DataMember]
		public long AlertId
		{
			get
			{
				return this._alertId;
			}

			set
			{
				// Returning early on an equal value keeps bindings from seeing events for no-op
				// assignments.
				if (value == this._alertId) return;
				this._alertId = value;
				this.OnPropertyChanged("AlertId");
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
		public Guid? ChannelKey
		{
			get
			{
				return this._channelKey;
			}

			set
			{
				// Lifted Guid? equality treats two nulls as equal, so assigning null twice raises
				// one event at most.
				if (value == this._channelKey) return;
				this._channelKey = value;
				this.OnPropertyChanged("ChannelKey");
			}
		}

		[DataMember]
		public Guid? DeviceKey
		{
			get
			{
				return this._deviceKey;
			}

			set
			{
				if (value == this._deviceKey) return;
				this._deviceKey = value;
				this.OnPropertyChanged("DeviceKey");
			}
		}

		[DataMember]
		public int EventSeverity
		{
			get
			{
				return this._eventSeverity;
			}

			set
			{
				if (value == this._eventSeverity) return;
				this._eventSeverity = value;
				this.OnPropertyChanged("EventSeverity");
			}
		}

		[DataMember]
		public int EventId
		{
			get
			{
				return this._eventId;
			}

			set
			{
				if (value == this._eventId) return;
				this._eventId = value;
				this.OnPropertyChanged("EventId");
			}
		}

		[DataMember]
		public string AlertText
		{
			get
			{
				return this._alertText;
			}

			set
			{
				// String == compares text, not references, so a new string with the same
				// characters raises no event.
				if (value == this._alertText) return;
				this._alertText = value;
				this.OnPropertyChanged("AlertText");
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
				// DateTime == compares ticks only, so a value that differs just in Kind is neither
				// stored nor announced.
				if (value == this._createdDateTime) return;
				this._createdDateTime = value;
				this.OnPropertyChanged("CreatedDateTime");
			}
		}

		public DateTime LocalCreatedDateTime
		{
			get
			{
				// ToLocalTime leaves a Local value unchanged and converts an Unspecified one as if
				// it were UTC.
				return this.CreatedDateTime.ToLocalTime();
			}
		}

		public string EventSnippet
		{
			get
			{
				// Replace runs on the Truncate result and removes only CRLF pairs; a lone \r or \n
				// remains.
				return this.AlertText.Truncate(250, true).Replace("\r\n", string.Empty);
			}
		}

		/// <summary>
		/// Without DataMember, the data contract serializer leaves this reference out.
		/// </summary>
		public AuthorizedRemoteAgent AuthorizedRemoteAgent { get; set; }
	}
}

/*
 * Carries one device's state as a data contract: its channel, device and plugin keys, name,
 * keywords, recent error count, deleted and paused flags, and a serialized status. The
 * display-facing setters raise NotifyBase change notifications only when the value actually
 * changes. The Status string is the source of RealtimeDeviceDisplayStatus, and each change to it
 * is deserialized into that object. Because the serializer fills data members through their
 * property setters, a freshly deserialized instance gets RealtimeDeviceDisplayStatus rebuilt the
 * same way. UpdateFrom merges a newer instance into an existing one, so observers bound to it see
 * only the differences.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// IsReference = true makes the serializer write each instance once and refer back to it by id,
    /// so an object reached twice in one graph deserializes as one shared instance.
    /// </summary>
    [DataContract(IsReference = true)]
    public class DeviceStateInfo : NotifyBase
    {
        /// <summary>
        /// Set when an error-count update reported this device, so the reset pass leaves it alone.
        /// </summary>
        internal bool _touch4ErrorsLastHour;

        private string deviceName;

        private string keywords;

        private int errorCountLast30Min;

        private bool isDeleted;

        private String status;

        private bool isPaused;

        /// <summary>
        /// Not a data member; it is filled only from Status by UnpackStatus, so it travels as the
        /// Status string and is rebuilt on the receiving side.
        /// </summary>
        private RealtimeDeviceDisplayStatus realtimeDeviceDisplayStatus;

        private Guid channelKey;

        private Guid deviceKey;

        private Guid pluginKey;

        private long version;

        /// <summary>
        /// Neither this nor Rowversion is a data member, so a deserialized copy has it null;
        /// UpdateFrom still copies it as a reference to the same array.
        /// </summary>
        private byte[] rowversion;

        /// <summary>
        /// The three keys, Version and Rowversion assign without comparing and raise no
        /// notification, so observers are never told when they change.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid ChannelKey
        {
            get
            {
                return this.channelKey;
            }
            set
            {
                this.channelKey = value;
            }
        }

        [DataMember(Order = 2)]
        public Guid DeviceKey
        {
            get
            {
                return this.deviceKey;
            }
            set
            {
                this.deviceKey = value;
            }
        }

        [DataMember(Order = 3)]
        public Guid PluginKey
        {
            get
            {
                return this.pluginKey;
            }
            set
            {
                this.pluginKey = value;
            }
        }

        [DataMember(Order = 4)]
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
            set
            {
                // String != compares contents, so assigning an equal string, including null over
                // null, raises nothing.
                if (this.deviceName != value)
                {
                    this.deviceName = value;
                    this.RaisePropertyChanged("DeviceName");
                }
            }
        }

        [DataMember(Order = 5)]
        public string Keywords
        {
            get
            {
                return this.keywords;
            }
            set
            {
                if (this.keywords != value)
                {
                    this.keywords = value;
                    this.RaisePropertyChanged("Keywords");
                }
            }
        }

        [DataMember(Order = 6)]
        public int ErrorCountLast30Min
        {
            get
            {
                return this.errorCountLast30Min;
            }
            set
            {
                if (this.errorCountLast30Min != value)
                {
                    this.errorCountLast30Min = value;
                    this.RaisePropertyChanged("ErrorCountLast30Min");
                }
            }
        }

        [DataMember(Order = 7)]
        public bool IsDeleted
        {
            get
            {
                return this.isDeleted;
            }
            set
            {
                if (this.isDeleted != value)
                {
                    this.isDeleted = value;
                    this.RaisePropertyChanged("IsDeleted");
                }
            }
        }

        [DataMember(Order = 8)]
        public bool IsPaused
        {
            get
            {
                return this.isPaused;
            }
            set
            {
                if (this.isPaused != value)
                {
                    this.isPaused = value;
                    this.RaisePropertyChanged("IsPaused");
                }
            }
        }

        [DataMember(Order = 9)]
        public long Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// The serialized version of RealtimeDeviceDisplayStatus
        /// </summary>
        [DataMember(Order = 10)]
        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                if (this.status != value)
                {
                    this.status = value;
                    // Status is announced before UnpackStatus runs, so a Status handler still
                    // reads the previous RealtimeDeviceDisplayStatus; that property's own
                    // notification follows once the new value is set.
                    RaisePropertyChanged("Status");
                    UnpackStatus();
                }
            }
        }

        /// <summary>
        /// A null or empty Status clears RealtimeDeviceDisplayStatus; otherwise
        /// Serialization.Deserialize parses it. Any exception is swallowed and leaves the previous
        /// RealtimeDeviceDisplayStatus in place, so after an unparsable Status string the two can
        /// disagree.
        /// </summary>
        private void UnpackStatus()
        {
            try
            {
                if (string.IsNullOrEmpty(this.Status))
                {
                    this.RealtimeDeviceDisplayStatus = null;
                }
                else
                {
                    this.RealtimeDeviceDisplayStatus =
                        Serialization.Deserialize<RealtimeDeviceDisplayStatus>(
                            this.Status);
                }
            }
            catch
            {

            }
        }
        public RealtimeDeviceDisplayStatus RealtimeDeviceDisplayStatus
        {
            get
            {
                return this.realtimeDeviceDisplayStatus;
            }
            set
            {
                // Uses the type's != operator, which is a reference check unless the type
                // overloads it; in that case each successful unpack of a changed Status raises a
                // notification even when the content is equal.
                if (this.realtimeDeviceDisplayStatus != value)
                {
                    this.realtimeDeviceDisplayStatus = value;
                    this.RaisePropertyChanged("RealtimeDeviceDisplayStatus");
                }
            }
        }

        public byte[] Rowversion
        {
            get
            {
                return this.rowversion;
            }
            set
            {
                this.rowversion = value;
            }
        }


        private bool localChange = false;

        /// <summary>
        /// Not a data member and not touched by UpdateFrom, so it stays local to this instance; it
        /// starts false.
        /// </summary>
        internal bool LocalChange
        {
            get
            {
                return this.localChange;
            }
            set
            {
                this.localChange = value;
            }
        }

        /// <summary>
        /// Copies every member except LocalChange, going through the setters so that only changed
        /// values raise notifications. Status is assigned before Rowversion and Version, so
        /// handlers fired by it still see the old Rowversion and Version. A null argument throws
        /// NullReferenceException.
        /// </summary>
        /// <summary>
        /// When the device's worker last reported its state (UTC).
        /// </summary>
        [DataMember(Order = 20)]
        public DateTime LastUpdateDateTime { get; set; }

        /// <summary>
        /// The state the device's worker reported (its DeviceState name).
        /// </summary>
        [DataMember(Order = 21)]
        public string OperationalState { get; set; }

        /// <summary>
        /// RealtimeDeviceDisplayStatus is not copied directly: it follows from the Status
        /// assignment, and only if Status differs. LastUpdateDateTime, OperationalState and
        /// _touch4ErrorsLastHour are not assigned here, so they keep this instance's values.
        /// </summary>
        public void UpdateFrom(DeviceStateInfo deviceStateInfo)
        {
            this.ChannelKey = deviceStateInfo.ChannelKey;
            this.DeviceKey = deviceStateInfo.DeviceKey;
            this.PluginKey = deviceStateInfo.PluginKey;
            this.DeviceName = deviceStateInfo.DeviceName;
            this.Keywords = deviceStateInfo.Keywords;
            this.ErrorCountLast30Min = deviceStateInfo.ErrorCountLast30Min;
            this.IsDeleted = deviceStateInfo.IsDeleted;
            this.IsPaused = deviceStateInfo.IsPaused;
            this.Status = deviceStateInfo.Status;
            this.Rowversion = deviceStateInfo.Rowversion;
            this.Version = deviceStateInfo.Version;
        }
    }
}

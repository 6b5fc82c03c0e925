using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// State and message counts of one channel as shown in the statistics views.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ChannelStatistic : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember(Order = 1)]
        public Guid ChannelKey { get; set; }

        [DataMember(Order = 2)]
        public Guid ChannelGroupKey { get; set; }

        [DataMember(Order = 3)]
        public Guid ExecutionGroupKey { get; set; }

        [DataMember(Order = 4)]
        public string ChannelName { get; set; }

        [DataMember(Order = 5)]
        public int Sequence { get; set; }

        [DataMember(Order = 6)]
        public string RequestedStateTypeCode { get; set; }

        [DataMember(Order = 7)]
        public string ActualStateTypeCode { get; set; }

        [DataMember(Order = 8)]
        public int ConfigurationVersion { get; set; }

        [DataMember(Order = 9)]
        public string LastError { get; set; }

        [DataMember(Order = 10)]
        public bool IsDeleted { get; set; }

        [DataMember(Order = 11)]
        public int Flags { get; set; }

        [DataMember(Order = 12)]
        public string LockUser { get; set; }

        [DataMember(Order = 13)]
        public DateTime? LockDateTime { get; set; }

        [DataMember(Order = 14)]
        public int ErrorCountLast30Min { get; set; }

        [DataMember(Order = 15)]
        public long MessageCount { get; set; }

        [DataMember(Order = 16)]
        public long InProcessCount { get; set; }

        [DataMember(Order = 17)]
        public int CacheCountOverride { get; set; }

        [DataMember(Order = 18)]
        public long MaximumLifetimeMessageCount { get; set; }

        [DataMember(Order = 19)]
        public long CurrentLifetimeMessageCount { get; set; }

        [DataMember(Order = 20)]
        public int OverheadCount { get; set; }

        [DataMember(Order = 21)]
        public int InputValidationErrors { get; set; }

        [DataMember(Order = 22)]
        public int InputRunTimeErrors { get; set; }

        [DataMember(Order = 23)]
        public int OutputValidationErrors { get; set; }

        [DataMember(Order = 24)]
        public int OutputRunTimeErrors { get; set; }

        [DataMember(Order = 25)]
        public long MessagesReceived24Hour { get; set; }

        [DataMember(Order = 26)]
        public long MessagesSent24Hour { get; set; }

        [DataMember(Order = 27)]
        public long CommandsReceived24Hour { get; set; }

        [DataMember(Order = 28)]
        public long CommandsSent24Hour { get; set; }

        [DataMember(Order = 29)]
        public int InputRunTimeErrors24Hour { get; set; }

        [DataMember(Order = 30)]
        public int InputValidationErrors24Hour { get; set; }

        [DataMember(Order = 31)]
        public int OutputRunTimeErrors24Hour { get; set; }

        [DataMember(Order = 32)]
        public int OutputValidationErrors24Hour { get; set; }

        [DataMember(Order = 33)]
        public DateTime LastUpdateDateTime { get; set; }

        [DataMember(Order = 34)]
        public int StateIteration { get; set; }

        [DataMember(Order = 35)]
        public int NumberOfBuffers { get; set; }

        [DataMember(Order = 36)]
        public long Version { get; set; }

        [DataMember(Order = 37)]
        public byte[] Rowversion { get; set; }

        private bool? _stateErrored;

        /// <summary>
        /// True when the channel's last state change failed (it holds an error), unless the client
        /// set it from the requested and actual states.
        /// </summary>
        public bool StateErrored
        {
            get { return _stateErrored ?? !string.IsNullOrEmpty(LastError); }
            set
            {
                if (_stateErrored == value) return;
                _stateErrored = value;
                OnPropertyChanged("StateErrored");
            }
        }

        /// <summary>Counts of the channel's devices by device key (filled by the client's cache).</summary>
        public Dictionary<Guid, DeviceStatistic> DeviceStatistics { get; } = new Dictionary<Guid, DeviceStatistic>();

        /// <summary>States of the channel's devices by device key (filled by the client's cache).</summary>
        public Dictionary<Guid, DeviceStateInfo> DeviceStates { get; } = new Dictionary<Guid, DeviceStateInfo>();

        /// <summary>True for channels flagged as production channels.</summary>
        public bool IsProductionChannel => (Flags & (int)Entity.ChannelFlags.Production_Channel) != 0;

        /// <summary>Copies every reported value of another snapshot of this channel.</summary>
        public void UpdateFrom(ChannelStatistic other)
        {
            foreach (var property in typeof(ChannelStatistic).GetProperties())
            {
                if (property.CanWrite && property.IsDefined(typeof(DataMemberAttribute), false))
                {
                    var value = property.GetValue(other);
                    if (Equals(property.GetValue(this), value)) continue;
                    property.SetValue(this, value);
                    OnPropertyChanged(property.Name);
                }
            }
        }

        /// <summary>
        /// Set when an error-count update reported this channel, so the reset pass leaves it alone.
        /// </summary>
        internal bool _touch4ErrorsLastHour;
    }
}

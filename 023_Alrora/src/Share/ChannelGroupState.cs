using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// State of one channel group (execution group process) and the counts of its channels by state.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ChannelGroupState
    {
        [DataMember(Order = 1)]
        public Guid ChannelGroupKey { get; set; }

        [DataMember(Order = 2)]
        public Guid? ParentKey { get; set; }

        [DataMember(Order = 3)]
        public Guid ApplicationServerKey { get; set; }

        [DataMember(Order = 4)]
        public Guid RepositoryKey { get; set; }

        [DataMember(Order = 5)]
        public Guid ExecutionGroupKey { get; set; }

        [DataMember(Order = 6)]
        public string Name { get; set; }

        [DataMember(Order = 7)]
        public string Keywords { get; set; }

        [DataMember(Order = 8)]
        public int Sequence { get; set; }

        [DataMember(Order = 9)]
        public Guid? NoteKey { get; set; }

        [DataMember(Order = 10)]
        public string ProcessInfo { get; set; }

        [DataMember(Order = 11)]
        public int ProcessId { get; set; }

        [DataMember(Order = 12)]
        public bool IsDeleted { get; set; }

        [DataMember(Order = 13)]
        public bool IsAlive { get; set; }

        [DataMember(Order = 14)]
        public int ChannelCount { get; set; }

        [DataMember(Order = 15)]
        public int RunningChannels { get; set; }

        [DataMember(Order = 16)]
        public int ChangingStateChannels { get; set; }

        [DataMember(Order = 17)]
        public int FailedChannels { get; set; }

        [DataMember(Order = 18)]
        public int StoppedChannels { get; set; }

        [DataMember(Order = 19)]
        public int DisabledChannels { get; set; }

        [DataMember(Order = 20)]
        public long InputValidationErrors { get; set; }

        [DataMember(Order = 21)]
        public long InputRunTimeErrors { get; set; }

        [DataMember(Order = 22)]
        public long OutputValidationErrors { get; set; }

        [DataMember(Order = 23)]
        public long OutputRunTimeErrors { get; set; }

        [DataMember(Order = 24)]
        public DateTime LastUpdateDateTime { get; set; }

        [DataMember(Order = 25)]
        public int StateIteration { get; set; }

        [DataMember(Order = 26)]
        public long Version { get; set; }

        [DataMember(Order = 27)]
        public byte[] Rowversion { get; set; }

        /// <summary>Copies every reported value of another snapshot of this channel group.</summary>
        public void UpdateFrom(ChannelGroupState other)
        {
            foreach (var property in typeof(ChannelGroupState).GetProperties())
            {
                if (property.CanWrite && property.IsDefined(typeof(DataMemberAttribute), false))
                    property.SetValue(this, property.GetValue(other));
            }
        }
    }
}

/*
 * Observable, serializable status of a process within an execution group. An empty key or the
 * fixed system key marks the system execution group.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share
{
    [DataContract]
    public class ProcessStatus : NotifyBase
    {
        readonly public static Guid SystemExecutionGroup = Guid.Parse("919028aa-ff78-11dd-93ea-14644c2cd085");

        int processId;

        [DataMember(Order = 1)]
        public Guid ExecutionGroupKey { get; set; }

        [DataMember(Order = 2)]
        public int ProcessId
        {
            get { return processId; }
            set 
            {
                // Raises a change notification only on a real change, so assigning the same id is
                // silent.
                if (processId != value)
                {
                    processId = value;
                    RaisePropertyChanged("ProcessId");
                }
            }
        }

        [DataMember(Order = 3)]
        public long Version { get; set; }

        /// <summary>
        /// Copies only ProcessId; ExecutionGroupKey and Version keep their current values.
        /// </summary>
        public void UpdateFrom(ProcessStatus ps)
        {
            ProcessId = ps.ProcessId;
        }

        public bool IsSystemExecutionGroup
        {
            get
            {
                return (ExecutionGroupKey == Guid.Empty || ExecutionGroupKey == ProcessStatus.SystemExecutionGroup);
            }
        }
    }

}

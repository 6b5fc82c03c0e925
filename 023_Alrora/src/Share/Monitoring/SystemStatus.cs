using System;
using System.Runtime.Serialization;

namespace Alrora.Share.Monitoring
{
    /// <summary>
    /// IsReference keeps object identity when serialized, so one instance referenced twice is
    /// written once.
    /// </summary>
    [DataContract(IsReference = true)]
    public class SystemStatus
    {
        /// <summary>
        /// Fields copied from SystemStatusProvider may be -1 where that provider could not read a
        /// value.
        /// </summary>
        private int _cpuUsePercentage;
        private int _totalMemoryMB;
        private int _availableMemory;
        private DateTime _startDateTime;

        /// <summary>
        /// The percentage of the CPU being used on the Machine.
        /// </summary>
        [DataMember]
        public int ProcessorPercentageUsed
        {
            get { return _cpuUsePercentage; }
            set { _cpuUsePercentage = value; }
        }

        /// <summary>
        /// The total memory (in MegaBytes) of this PC
        /// </summary>
        [DataMember]
        public int TotalMemoryMB
        {
            get { return _totalMemoryMB; }
            set { _totalMemoryMB = value; }
        }

        /// <summary>
        /// The amount of memory (in MegaBytes) available on this PC.
        /// </summary>
        [DataMember]
        public int AvailableMemoryMB
        {
            get { return _availableMemory; }
            set { _availableMemory = value; }
        }

        /// <summary>
        /// The start date of the system
        /// </summary>
        [DataMember]
        public DateTime SystemStartDateTime
        {
            get { return _startDateTime; }
            set { _startDateTime = value; }
        }
     
        public override string ToString()
        {
            // Example output: "CPU: 12%, Available Memory 2048MB/16384MB".
            return string.Format("CPU: {0}%, Available Memory {1}MB/{2}MB", this.ProcessorPercentageUsed,
                this.AvailableMemoryMB, this.TotalMemoryMB);
        }
    }
}

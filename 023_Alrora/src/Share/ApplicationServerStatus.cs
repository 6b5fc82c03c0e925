using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// Heartbeat state of one application server of the cluster.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ApplicationServerStatus
    {
        [DataMember(Order = 1)]
        public Guid ApplicationServerKey { get; set; }

        [DataMember(Order = 2)]
        public Guid ClusterKey { get; set; }

        [DataMember(Order = 3)]
        public string MachineName { get; set; }

        [DataMember(Order = 4)]
        public string Description { get; set; }

        [DataMember(Order = 5)]
        public string AlroraVersion { get; set; }

        [DataMember(Order = 6)]
        public bool IsDisabled { get; set; }

        [DataMember(Order = 7)]
        public bool IsOwner { get; set; }

        [DataMember(Order = 8)]
        public bool IsClusterAlive { get; set; }

        [DataMember(Order = 9)]
        public bool IsDevelopmentServer { get; set; }

        [DataMember(Order = 10)]
        public int ServicePort { get; set; }

        [DataMember(Order = 11)]
        public string ServiceUser { get; set; }

        [DataMember(Order = 12)]
        public string Note { get; set; }

        [DataMember(Order = 13)]
        public byte[] HeartBeatRowVersion { get; set; }

        [DataMember(Order = 14)]
        public byte[] ClusterHeartBeatRowVersion { get; set; }

        [DataMember(Order = 15)]
        public DateTime LastHeartBeatDateTime { get; set; }

        [DataMember(Order = 16)]
        public DateTime ClusterLastHeartBeatDateTime { get; set; }

        [DataMember(Order = 17)]
        public DateTime? LastTimeOwnershipTaken { get; set; }

        [DataMember(Order = 18)]
        public DateTime? LastStartedDateTime { get; set; }

        [DataMember(Order = 19)]
        public int OfflineDurationInSeconds { get; set; }

        [DataMember(Order = 20)]
        public DateTime CreatedDateTime { get; set; }

        [DataMember(Order = 21)]
        public DateTime ModifiedDateTime { get; set; }

        [DataMember(Order = 22)]
        public long Version { get; set; }
    }
}

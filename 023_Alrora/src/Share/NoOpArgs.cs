/*
 * Serializable payload carrying an instance key, machine name, version text and a dashboard flag.
 * The Order values fix the sequence of members in the data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    [DataContract]
    public class NoOpArgs
    {
        [DataMember(Order = 1)]
        public Guid InstanceKey { get; set; }

        [DataMember(Order = 2)]
        public string MachineName { get; set; }

        [DataMember(Order = 3)]
        public string Version { get; set; }

        [DataMember(Order = 4)]
        public bool IsWpfDashboard { get; set; }
    }
}

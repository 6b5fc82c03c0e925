/*
 * Status message holding a receive rate, a timestamp with offset, and statistics stored only as
 * bytes. SetStatistics converts a RemoteAgentStatistics to those bytes and GetStatistics converts
 * them back, both through the shared Serialization helper.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Integrator.Common;
using Alrora.Share;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class PushStatusRequest
    {
        public PushStatusRequest()
        {
        }

        [DataMember]
        public int LastStatsReceiveRateInBytesPerSecond { get; set; }

        [DataMember]
        public byte[] RemoteAgentStatisticsCompressedProtobuf { get; private set; }

        [DataMember]
        public DateTimeOffset RemoteDateTimeOffset { get; set; }

        public RemoteAgentStatistics GetStatistics()
        {
            // Null bytes return null instead of attempting deserialization.
            if (RemoteAgentStatisticsCompressedProtobuf == null)
                return null;
            return Serialization.ProtoDeserialize<RemoteAgentStatistics>(RemoteAgentStatisticsCompressedProtobuf);
        }

        public void SetStatistics(RemoteAgentStatistics stats)
        {
            RemoteAgentStatisticsCompressedProtobuf = Serialization.ProtoSerialize(stats);
        }
    }
}

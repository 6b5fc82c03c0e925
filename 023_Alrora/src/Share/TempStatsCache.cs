using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// Statistics of one device held for a statistics client until they are pushed to it.
    /// </summary>
    [DataContract]
    public class TempStatsCache
    {
        [DataMember]
        public DeviceStatistic Statistic { get; set; }
    }
}

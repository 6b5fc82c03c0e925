/*
 * Empty data contract used as the configuration type argument for this device's base classes.
 */
using System.Runtime.Serialization;

namespace Alrora.SystemDevice.Statistics
{
    [DataContract]
    public class StatisticsConfiguration : Core.NotifyBase
    {
    }
}

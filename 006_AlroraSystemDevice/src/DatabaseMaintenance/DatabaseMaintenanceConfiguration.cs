using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    /// <summary>
    /// The device has no settings of its own: what to maintain and when is held on each repository.
    /// </summary>
    [DataContract]
    public class DatabaseMaintenanceConfiguration : NotifyBase
    {
    }
}

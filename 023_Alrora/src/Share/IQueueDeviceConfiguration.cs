using System.Collections.Generic;

namespace Alrora.Share
{
    /// <summary>
    /// Alrora Queue Device Configuration Interface
    /// </summary>
    public interface IQueueDeviceConfiguration
    {
        /// <summary>
        /// Gets a value indicating whether this instance is synchronous.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is synchronous; otherwise, <c>false</c>.
        /// </value>
        bool IsSynchronous { get; }
    }
}

using System;

namespace Alrora.Share
{
    /// <summary>
    /// Query Option flag as enums
    /// </summary>
    [Flags()]
    public enum QueryOptions
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        /// <summary>
        /// The include results
        /// </summary>
        IncludeResults = 1,
        /// <summary>
        /// The include total count
        /// </summary>
        IncludeTotalCount = 2,
        /// <summary>
        /// The include message data
        /// </summary>
        IncludeMessageData = 4,
        /// <summary>
        /// The include processing history data
        /// </summary>
        IncludeProcessingHistoryData = 8
    }
}

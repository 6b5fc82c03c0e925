using System;
using System.Linq;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Bit flags per channel; values are powers of two so they can be combined.
    /// </summary>
    [Flags]
    public enum ChannelFlags
    {
        /// <summary>
        /// No flags set.
        /// </summary>
        None = 0,

        /// <summary>
        /// Exclude channel from receiving email alerts.
        /// </summary>
        Exclude_From_Email_Alerts = 1,

        /// <summary>
        /// System will fire an exception, if a production channel tries to send
        /// to a non-production channel.
        /// </summary>
        Production_Channel = 2,

        /// <summary>
        /// Include channel in email statistics HTML Message report
        /// </summary>
        Include_Historical_Charts_In_Status_Email = 4
    }
}

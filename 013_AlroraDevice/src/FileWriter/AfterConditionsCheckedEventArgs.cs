using System;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Cancelable event parameter used by the AfterConditionsChecked event.
    /// </summary>
    public class AfterConditionsCheckedEventArgs : EventArgs
    {
        /// <summary>
        /// Only code in this assembly sets the context and mode; handlers read them.
        /// </summary>
        public FileContext FileContext { get; internal set; }

        public bool IsSynchronous { get; internal set; }

        /// <summary>
        /// Set/Get whether the file should be processed (after conditions are checked).
        /// </summary>
        public bool ShouldProcess { get; set; }
    }
}

using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Delegate for use by long running operations to report incremental progress
    /// </summary>
    /// <param name="portionComplete">The estimated portion complete, as a ratio where 0 means complete and 1 means at the beginning</param>
    /// <returns>True if the callback believes there is work left to do in the operation, false otherwise</returns>
    public delegate bool ProgressDelegate(int portionComplete);
}

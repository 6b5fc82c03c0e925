using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    ///assessment of content state (so any operation needed on data can be performed)
    /// </summary>
    [Flags]
    public enum DataContentState : short
    {
        /// <summary>
        /// Zero means nothing is known, not that the data is free of CR, LF and illegal characters;
        /// the other bits only carry meaning once Set is on.
        /// </summary>
        None = 0,
        /// <summary>
        /// this bit used to determine wether this assessment actually has been performed
        /// </summary>
        Set = 0b00000001,
        /// <summary>
        /// data contains ASCII code 0x0D
        /// </summary>
        Has0x0D = 0b00000010,
        /// <summary>
        /// data contains ASCII code 0x0A
        /// </summary>
        Has0x0A = 0b00000100,
        /// <summary>
        /// data contains illegal HL7 separator etc. characters
        /// </summary>
        HasIllegalCharacters = 8
    }
}

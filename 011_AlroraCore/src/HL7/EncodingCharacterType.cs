using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Specifies whether a range token represents an encoding character or
    /// from the HL7 Escape Sequences.
    /// </summary>
    [Flags]
    public enum EncodingCharacterType
    {
        /// <summary>
        /// The range token is not a reserved character.
        /// </summary>
        None = 0,

        /// <summary>
        /// The range token is the Escape Character
        /// </summary>
        /// <remarks>
        /// The default value is backslash.
        /// </remarks>
        Escape = 0x0001,

        /// <summary>
        /// The range token is the truncation indicator.
        /// </summary>
        Truncation = 0x0002,

        /// <summary>
        /// The range token is the sub-component separator.
        /// </summary>
        /// <remarks>
        /// The default value is ampersand (&amp;).
        /// </remarks>
        SubComponent = 0x0004,

        /// <summary>
        /// The range token is the component separator.
        /// </summary>
        /// <remarks>
        /// The default value is carat (^).
        /// </remarks>
        Component = 0x0008,

        /// <summary>
        /// The range token is the repetition separator. 
        /// </summary>
        /// <remarks>
        /// The default value is tilde (~).
        /// </remarks>
        Repeat = 0x0010,

        /// <summary>
        /// The range token is the field separator. 
        /// </summary>
        /// <remarks>
        /// The default value is pipe (|).
        /// </remarks>
        Field = 0x0020,

        /// <summary>
        /// The range token is anything except a field separator or repetition separator.
        /// </summary>
        AllButFieldAndRepeat = Escape | Truncation | SubComponent | Component,

        /// <summary>
        /// The range token is anything except the field separator.
        /// </summary>
        AllButField = AllButFieldAndRepeat | Repeat,

        /// <summary>
        /// The range token is any reserved token.
        /// </summary>
        All = AllButField | Field
    }
}

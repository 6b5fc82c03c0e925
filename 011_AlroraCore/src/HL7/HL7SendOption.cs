using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Specifies various combination of outbound connection semantics.
    /// </summary>
    [Flags]
    public enum HL7SendOption
    {
        /// <summary>
        /// Do not request an ACK from the client after sending the message.
        /// </summary>
        DataOnly = 0,

        /// <summary>
        /// Send the start block prior to sending the message.
        /// </summary>
        SendStartFrame = 0x0001,

        /// <summary>
        /// Send the end block after sending the message.
        /// </summary>
        SendEndFrame = 0x0002,

        /// <summary>
        /// Read an ACK from the client after sending the message.
        /// </summary>
        ReceiveAck = 0x0004,

        /// <summary>
        /// The standard MLLP semantics.
        /// </summary>
        Standard = SendStartFrame | SendEndFrame | ReceiveAck
    }
}

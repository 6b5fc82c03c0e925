using System;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// Specifies the state of a file transfer.
    /// </summary>
    [Flags]
    public enum FileTransferState
    {
        /// <summary>
        /// File transfer has not started.
        /// </summary>
        None,

        /// <summary>
        /// Transfer has been initialized.
        /// </summary>
        Initialize = 0x0001,

        /// <summary>
        /// Chunk of data has been transferred.
        /// </summary>
        TransferChunk = 0x0002,

        /// <summary>
        /// File has been transferred.
        /// </summary>
        TransferComplete = 0x0004
    }
}

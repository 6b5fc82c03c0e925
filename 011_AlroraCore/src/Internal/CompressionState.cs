namespace Alrora.Core.Internal
{
    /// <summary>
    /// Specifies if the message has been compressed on transport
    /// </summary>
    public enum CompressionState
    {
        /// <summary>
        /// Specify that the compression state has not been set yet
        /// </summary>
        NotSet,

        /// <summary>
        /// Specify that the message has been compressed
        /// </summary>
        CompressedByTransport
    }
}

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Compression type to be used
    /// </summary>
    public enum CompressionType
    {
        /// <summary>
        /// Compression applied to stored data, either none or GZIP.
        /// </summary>
        NONE,
        GZIP
    }
}

namespace MiscUtil.Conversion
{
    /// <summary>
    /// Enumeration determining the endianness of a converter / bit converter / ordered binary reader.
    /// </summary>
    public enum Endianness
    {
        /// <summary>
        /// Data is encoded in little-endian format, with the least significant bytes first
        /// </summary>
        LittleEndian,
        /// <summary>
        /// Data is encoded in big-endian format, with the most significant bytes first.
        /// </summary>
        BigEndian
    }
}

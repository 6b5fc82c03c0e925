/*
 * Two thin wrappers forward to the static block functions of LZ4mm's LZ4Codec: Lz4Codec64 to the
 * 64-bit variants and Lz4Codec32 to the 32-bit ones. Every method passes its arguments through
 * unchanged and returns the library's int result as is.
 */
using System;
using LZ4mm;

/// <summary>
/// Wraps the 64-bit block-mode functions of the LZ4mm codec.
/// </summary>
internal class Lz4Codec64 : Lz4CodecBase
{
    #region Properties
    /// <summary>
    /// Each read calls StringResources.cxw again.
    /// </summary>
    public string CodecName
    {
        get { return StringResources.cxw(26830); }
    }
    #endregion

    /// <summary>
    /// Offsets and lengths are not checked in this wrapper, so any range checks are left to
    /// LZ4Codec.
    /// </summary>
    public int Encode64(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset, int targetLength)
    {
        return LZ4Codec.Encode64(source, sourceOffset, sourceLength, target, targetOffset, targetLength);
    }

    /// <summary>
    /// knownOutput is forwarded untouched to LZ4Codec.Decode64.
    /// </summary>
    public int Decode64(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset, int targetLength, bool knownOutput)
    {
        return LZ4Codec.Decode64(source, sourceOffset, sourceLength, target, targetOffset, targetLength, knownOutput);
    }

    public int EncodeHighCompression64(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset, int targetLength)
    {
        // The high-compression method maps to Encode64HC, not to Encode64.
        return LZ4Codec.Encode64HC(source, sourceOffset, sourceLength, target, targetOffset, targetLength);
    }
}
/// <summary>
/// Wraps the 32-bit block-mode functions of the LZ4mm codec.
/// </summary>
internal class Lz4Codec32 : Lz4CodecBase
{
    #region Properties
    /// <summary>
    /// Returns the codec's name, qualified by whether the process is running as a 32-bit process.
    /// </summary>
    public string PlatformName
    {
        // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. In a 64-bit process, for
        // example, resource 26805 is therefore inserted into format resource 26811.
        get { return String.Format(StringResources.cxw(26811), IntPtr.Size == 4 ? StringResources.cxw(26792) : StringResources.cxw(26805)); }
    }
    #endregion

    public int Encode32(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset, int targetLength)
    {
        return LZ4Codec.Encode32(source, sourceOffset, sourceLength, target, targetOffset, targetLength);
    }

    public int Decode32(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset, int targetLength, bool knownOutput)
    {
        return LZ4Codec.Decode32(source, sourceOffset, sourceLength, target, targetOffset, targetLength, knownOutput);
    }

    public int EncodeHighCompression32(byte[] source, int sourceOffset, int sourceLength, byte[] target, int targetOffset, int targetLength)
    {
        // This is the 32-bit high-compression counterpart, Encode32HC.
        return LZ4Codec.Encode32HC(source, sourceOffset, sourceLength, target, targetOffset, targetLength);
    }
}

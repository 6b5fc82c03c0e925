/// <summary>
/// Common base of the 32- and 64-bit LZ4 block codecs (Lz4Codec32, Lz4Codec64).
/// </summary>
internal abstract class Lz4CodecBase
{
}

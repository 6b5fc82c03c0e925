// Stand-in for the LZ4 package's LZ4.LZ4CodecEx (used by Alrora.Core.Compression in the share library);
// the block format work is done by K4os.Compression.LZ4.
using System;

namespace LZ4
{
    public static class LZ4CodecEx
    {
        /// <summary>The LZ4 block of the given bytes.</summary>
        public static byte[] Encode(byte[] input, int inputOffset, int inputLength)
        {
            var output = new byte[K4os.Compression.LZ4.LZ4Codec.MaximumOutputSize(inputLength)];
            var length = K4os.Compression.LZ4.LZ4Codec.Encode(input, inputOffset, inputLength, output, 0, output.Length);
            Array.Resize(ref output, length);
            return output;
        }

        /// <summary>Decodes an LZ4 block whose decoded length is known.</summary>
        public static byte[] Decode(byte[] input, int inputOffset, int inputLength, int outputLength)
        {
            var output = new byte[outputLength];
            var length = K4os.Compression.LZ4.LZ4Codec.Decode(input, inputOffset, inputLength, output, 0, outputLength);
            if (length != outputLength)
                throw new ArgumentException("LZ4 block is corrupted, or the output length is not the one given.");
            return output;
        }
    }
}

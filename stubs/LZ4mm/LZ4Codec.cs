// Stand-in for the LZ4mm package's LZ4Codec block functions; the work is done by K4os.Compression.LZ4.
// The 32- and 64-bit variants of the original produce the same LZ4 block format, so both hand on to one codec.
using System;
using K4os.Compression.LZ4;

namespace LZ4mm
{
    public static class LZ4Codec
    {
        public static int Encode32(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength)
        {
            return Encode(input, inputOffset, inputLength, output, outputOffset, outputLength, LZ4Level.L00_FAST);
        }

        public static int Encode64(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength)
        {
            return Encode(input, inputOffset, inputLength, output, outputOffset, outputLength, LZ4Level.L00_FAST);
        }

        public static int Encode32HC(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength)
        {
            return Encode(input, inputOffset, inputLength, output, outputOffset, outputLength, LZ4Level.L09_HC);
        }

        public static int Encode64HC(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength)
        {
            return Encode(input, inputOffset, inputLength, output, outputOffset, outputLength, LZ4Level.L09_HC);
        }

        public static int Decode32(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength, bool knownOutputLength)
        {
            return Decode(input, inputOffset, inputLength, output, outputOffset, outputLength, knownOutputLength);
        }

        public static int Decode64(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength, bool knownOutputLength)
        {
            return Decode(input, inputOffset, inputLength, output, outputOffset, outputLength, knownOutputLength);
        }

        /// <summary>Returns the compressed length, or -1 when the output buffer is too small.</summary>
        private static int Encode(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength, LZ4Level level)
        {
            var length = K4os.Compression.LZ4.LZ4Codec.Encode(input, inputOffset, inputLength, output, outputOffset, outputLength, level);
            return length <= 0 && inputLength > 0 ? -1 : length;
        }

        /// <summary>Returns the decoded length; with knownOutputLength the block must fill outputLength exactly.</summary>
        private static int Decode(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength, bool knownOutputLength)
        {
            var length = K4os.Compression.LZ4.LZ4Codec.Decode(input, inputOffset, inputLength, output, outputOffset, outputLength);
            if (length < 0 || (knownOutputLength && length != outputLength))
                throw new ArgumentException("LZ4 block is corrupted, or the output length is not the one given.");
            return length;
        }
    }
}

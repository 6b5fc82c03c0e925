/*
 * Compresses and decompresses data with GZip, working on byte arrays, UTF-8 strings and streams.
 * It also stores text in an ICompressedStorage object as either LZ4 or GZip, and can give back a
 * GZip stream that counts the bytes written to it. Memory buffers start at a capacity hint; when
 * no hint is given, decompression guesses ten times the input length and compression guesses half
 * of it. Compression writes a header containing a timestamp, so CompareGzipBytes skips the header
 * when it compares two outputs.
 */
namespace Alrora.Core
{
    using Newtonsoft.Json.Converters;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class Compression
    {


        public static byte[] Uncompress(byte[] data, int bufferSize = -1)
        {
            // With no positive hint, a 1,000-byte input gives a starting capacity of 10,000 bytes.
            // The MemoryStream can still grow past that.
            return Uncompress(new MemoryStream(data), bufferSize > 0 ? bufferSize : data.Length * 10);
        }

        public static byte[] Uncompress(Stream stream, int bufferSize)
        {
            var outStream = new MemoryStream(bufferSize);

            // The GZipStream does not use leaveOpen, so disposing it also disposes the source
            // stream passed in.
            using (var fileStream = new GZipStream(stream, CompressionMode.Decompress))
            {
                fileStream.WriteTo(outStream);
            }

            return outStream.ToArray();
        }

        public static string Decompress(byte[] data, int uncompressedSizeHint = -1)
        {
            var outStream = new MemoryStream(uncompressedSizeHint > 0 ? uncompressedSizeHint : data.Length * 10);

            using (var fileStream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                fileStream.WriteTo(outStream);
            }

            // GetBuffer returns the whole underlying array, which can be longer than the written
            // data. Decoding therefore stops at Length, and the copy that ToArray would make is
            // avoided.
            return Encoding.UTF8.GetString(outStream.GetBuffer(), 0, (int)outStream.Length);
        }

        public static byte[] Compress(string data)
        {
            return Compress(Encoding.UTF8.GetBytes(data), -1);
        }

        public static byte[] Compress(byte[] data, int bufferSize = -1)
        {
            // An empty input gives a starting capacity of zero, which is valid.
            using (var outStream = new MemoryStream(bufferSize > 0 ? bufferSize : data.Length / 2))
            {
                // Using leaveOpen keeps outStream open after the GZipStream is disposed. Disposal
                // writes the final block and the footer, so ToArray must run only after this inner
                // using ends.
                using (var inputStream = new GZipStream(outStream, CompressionLevel.Optimal, leaveOpen: true))
                {
                    inputStream.Write(data, 0, data.Length);
                }

                return outStream.ToArray();
            }
        }

        public static GZipInputStreamWithCounter GetCompressionStream(Stream stream)
        {
            return new GZipInputStreamWithCounter(stream);
        }

        public static Stream GetDecompressionStream(Stream stream)
        {
            return new GZipStream(stream, CompressionMode.Decompress, leaveOpen: false);
        }

        public static byte[] Compress(Stream stream, int bufferSize)
        {
            var outStream = new MemoryStream(bufferSize);

            using (var fileStream = new GZipStream(outStream, CompressionLevel.Optimal, leaveOpen: false))
            {
                stream.WriteTo(fileStream);
            }

            // Here outStream has already been closed by the GZipStream, but MemoryStream.ToArray
            // still works on a closed stream.
            return outStream.ToArray();
        }

        public static bool CompareGzipBytes(byte[] array1, byte[] array2)
        {
            // Two nulls are equal and exactly one null is not. Equal-length arrays shorter than
            // ten bytes always count as equal.
            if (array1 != null && array2 != null)
            {
                if (array1.Length != array2.Length)
                {
                    return false;
                }

                // skip the gzip header, which holds the modification time
                for (int i = 10; i < array1.Length; i++)
                {
                    if (array1[i] != array2[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            return array1 == null && array2 == null;
        }


        public static void Compress(ICompressedStorage cs, string data, DataFormatType compressionType)
        {
            var bytes = Encoding.UTF8.GetBytes(data);
            // MessageSize holds the uncompressed UTF-8 byte count, and the LZ4 decoding path needs
            // it as the output length.
            var messageSize = bytes.Length;

            cs.MessageSize = messageSize;
            cs.StorageFormat = compressionType;

            if (compressionType == DataFormatType.Lz4)
            {
                cs.MessageDataBytes = LZ4.LZ4CodecEx.Encode(bytes, 0, bytes.Length);
            }
            else
            {
                // Any format other than Lz4 is stored as GZip, and StorageFormat is overwritten so
                // that Decompress takes the matching path.
                cs.MessageDataBytes = Compress(bytes, -1);
                cs.StorageFormat = DataFormatType.GZip;
            }
        }

        public static string Decompress(ICompressedStorage cs)
        {
            var messageSize = cs.MessageSize;

            switch (cs.StorageFormat)
            {
                case DataFormatType.Lz4:
                    {
                        var bytes = LZ4.LZ4CodecEx.Decode(cs.MessageDataBytes, 0, cs.MessageDataBytes.Length, messageSize);
                        return Encoding.UTF8.GetString(bytes);
                    }
            }

            // Every format except Lz4 is treated as GZip. A missing or non-positive size falls
            // back to ten times the stored length.
            if (messageSize <= 0)
            {
                messageSize = cs.MessageDataBytes.Length * 10;
            }

            var outStream = new MemoryStream(messageSize);
            using (var fileStream = new GZipStream(new MemoryStream(cs.MessageDataBytes), CompressionMode.Decompress))
            {
                fileStream.WriteTo(outStream);
            }

            return Encoding.UTF8.GetString(outStream.GetBuffer(), 0, (int)outStream.Length);
        }


        /// <summary>
        /// Counts the bytes written to the <see cref="GZipStream"/> so far.
        /// </summary>
        public class GZipInputStreamWithCounter : GZipStream
        {
            /// <summary>
            /// Using leaveOpen keeps the wrapped stream open after this stream is disposed.
            /// </summary>
            public GZipInputStreamWithCounter(Stream stream)
                : base(stream, CompressionLevel.Optimal, leaveOpen: true)
            {
            }

            public override void Write(byte[] array, int offset, int count)
            {
                // TotalIn counts the uncompressed bytes handed in, not the compressed output, and
                // the caller can reset it through the setter.
                this.TotalIn += count;
                base.Write(array, offset, count);
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                this.TotalIn += count;
                return base.WriteAsync(buffer, offset, count, cancellationToken);
            }

            public override void WriteByte(byte value)
            {
                this.TotalIn++;
                base.WriteByte(value);
            }

            public long TotalIn { get; set; }
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Stores file contents in an attachment: GZip-compressed bytes with their sizes; the hash key
    /// is the MD5 of the uncompressed contents, so equal files share one key.
    /// </summary>
    public static class AttachmentHelpers
    {
        private const string GZipCode = "GZIP";
        private const string NoneCode = "NONE";

        public static Guid Store(IAttachment attachment, Stream stream, bool computeHash)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return SetFileBytes(attachment, memory.ToArray(), computeHash);
            }
        }

        /// <summary>Compresses and stores the contents; returns their hash key, or empty without computeHash.</summary>
        public static Guid SetFileBytes(IAttachment attachment, byte[] uncompressedData, bool computeHash)
        {
            using (var memory = new MemoryStream())
            {
                using (var gzip = new GZipStream(memory, CompressionMode.Compress, true))
                    gzip.Write(uncompressedData, 0, uncompressedData.Length);
                attachment.CompressedFileBytes = memory.ToArray();
            }
            attachment.CompressionTypeCode = GZipCode;
            attachment.UncompressedSize = uncompressedData.Length;
            attachment.CompressedSize = attachment.CompressedFileBytes.Length;
            if (!computeHash)
                return Guid.Empty;
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(uncompressedData));
        }

        public static byte[] GetFileBytes(IAttachment attachment)
        {
            var bytes = attachment.CompressedFileBytes;
            if (bytes == null || !IsCompressed(attachment))
                return bytes;
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var memory = new MemoryStream(Math.Max(attachment.UncompressedSize, 0)))
            {
                gzip.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static bool IsCompressed(IAttachment attachment)
        {
            return string.Equals(attachment.CompressionTypeCode, GZipCode, StringComparison.OrdinalIgnoreCase);
        }
    }
}

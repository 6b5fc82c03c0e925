/*
 * Presents one DotNetZip archive entry as an IMessageAttachment, exposing its metadata and
 * offering its content as a stream, raw bytes, text or a deserialized object. CreationTime and
 * Comment write through to the entry.
 */
using System.IO;
using Ionic.Zip;
using Alrora.Core;

namespace Alrora.Share
{
    public class MessageAttachment : IMessageAttachment
    {
        private readonly ZipEntry zipEntry;

        public MessageAttachment(ZipEntry zipEntry)
        {
            this.zipEntry = zipEntry;
        }

        internal ZipEntry ZipEntry => zipEntry;

        public System.DateTime CreationTime
        {
            get => zipEntry.CreationTime;
            set => zipEntry.CreationTime = value;
        }
        public string Path => zipEntry.FileName;
        public string Comment
        {
            get => zipEntry.Comment;
            set => zipEntry.Comment = value;
        }
        public bool Compressed => zipEntry.CompressionMethod != CompressionMethod.None;
        public long CompressedSize => zipEntry.CompressedSize;
        public long UncompressedSize => zipEntry.UncompressedSize;

        public Stream GetStream()
        {
            return zipEntry.OpenReader();
        }

        public byte[] GetBytes()
        {
            // Presizing to the uncompressed size lets a full read fill the capacity exactly. For
            // example, a 1000-byte entry gives capacity and length 1000, so the buffer is returned
            // without the ToArray copy; otherwise a trimmed copy is returned.
            using (MemoryStream stream = new MemoryStream((int)zipEntry.UncompressedSize))
            using (var reader = zipEntry.OpenReader())
            {
                reader.CopyTo(stream);
                return stream.Capacity == stream.Length ? stream.GetBuffer() : stream.ToArray();
            }
        }

        public string GetString()
        {
            using (Stream stream = GetStream())
            {
                if (stream == null)
                {
                    return null;
                }
                // StreamReader reads UTF-8 by default and switches encoding if it detects a byte
                // order mark.
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public T Deserialize<T>()
        {
            using (Stream stream = GetStream())
            {
                // A null stream yields default(T), for example null for reference types.
                return stream != null ? Serialization.Deserialize<T>(stream) : default(T);
            }
        }

        public override string ToString()
        {
            return zipEntry.Info;
        }
    }
}

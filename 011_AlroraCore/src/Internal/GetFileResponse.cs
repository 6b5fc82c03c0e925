/*
 * One download chunk. Data is gzip-compressed, and TotalSize is the uncompressed file length that
 * ends ChunkManager's download loop.
 */
using System.Runtime.Serialization;

namespace Alrora.Core.Internal
{
    [DataContract]
    public class GetFileResponse
    {
        public GetFileResponse(long totalSize, byte[] data)
        {
            this.TotalSize = totalSize;
            this.Data = data;
        }

        [DataMember]
        public long TotalSize { get; private set; }

        [DataMember]
        public byte[] Data { get; private set; }
    }
}

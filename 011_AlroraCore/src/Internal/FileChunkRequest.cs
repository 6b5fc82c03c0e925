/*
 * Serializable description of one ChunkManager chunk: the path, the chunk's start offset, the
 * whole file size and whether it is the final chunk.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Core.Internal
{
    [DataContract]
    public class FileChunkRequest
    {
        [DataMember]
        public Guid ObjectKey { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public FileTransferState FileTransferState { get; set; }

        [DataMember]
        public CompressionState CompressionState { get; set; }

        [DataMember]
        public long Position { get; set; }

        [DataMember]
        public long TotalSize { get; set; }

    }
}

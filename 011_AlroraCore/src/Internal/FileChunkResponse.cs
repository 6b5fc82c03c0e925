/*
 * Upload reply with the receiver's file length, or -1 if the file already exists.
 */
using System.Runtime.Serialization;

namespace Alrora.Core.Internal
{
    [DataContract]
    public class FileChunkResponse : RedirectToGatewayResponse
    {
        [DataMember]
        public long Position { get; set; }
    }
}

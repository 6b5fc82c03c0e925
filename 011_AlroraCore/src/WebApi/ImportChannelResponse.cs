/*
 * Wraps channel entries as the single serialized member of a channel import response.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core.WebApi
{
    [DataContract]
    public class ImportChannelResponse
    {
        public ImportChannelResponse(List<AlroraChannel> channels)
        {
            // Keeps the caller's list reference, so no copy is made.
            Channels = channels;
        }

        [DataMember]
        public List<AlroraChannel> Channels { get; private set; }
    }
}

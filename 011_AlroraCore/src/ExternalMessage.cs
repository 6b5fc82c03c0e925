/*
 * Data contract carrying queue and source channel keys plus message and public key bytes,
 * serialized in the given member order.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Alrora.Core
{
    [DataContract]
    public class ExternalMessage
    {
        [DataMember(Order = 1)]
        public Guid QueueKey { get; set; }

        [DataMember(Order = 2)]
        public byte[] Message { get; set; }

        [DataMember(Order = 3)]
        public byte[] PublicKey { get; set; }

        [DataMember(Order = 4)]
        public Guid SourceChannelKey { get; set; }

        /// <summary>
        /// Not a DataMember, so serialization leaves it out.
        /// </summary>
        public string SourceUri { get; set; }

    }
}

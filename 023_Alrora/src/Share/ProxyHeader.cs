/*
 * Data contract that serializes one Guid, InstanceKey, held in a private field.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    [DataContract] public class ProxyHeader
    {
        private Guid _instanceKey;
        [DataMember]
        public Guid InstanceKey
        {
            get { return _instanceKey; }
            set { _instanceKey = value; }
        }
    }
}

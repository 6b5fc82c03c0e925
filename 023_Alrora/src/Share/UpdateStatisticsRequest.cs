/*
 * A serializable request that carries an instance key and an operational status as raw bytes. Only
 * those two values are part of the contract.
 */
using System;
using System.Runtime.Serialization;

namespace Alrora.Share 
{
    [DataContract]
    public class UpdateStatisticsRequest
    {
        private Guid? _instanceKey;
        private byte[] _opStatusBytes;
        private OperationalStatus _opStatus;
        public UpdateStatisticsRequest(Guid? instanceKey, byte[] opStatusBytes)
        {
            this.InstanceKey = instanceKey;
            // The private setters leave these values fixed after construction, apart from
            // deserialization.
            this.OpStatusBytes = opStatusBytes;
        }

        [DataMember]
        public Guid? InstanceKey
        {
            get { return _instanceKey; }
            private set { _instanceKey = value; }
        }

        [DataMember]
        public byte[] OpStatusBytes
        {
            get { return _opStatusBytes; }
            private set { _opStatusBytes = value; }
        }

        /// <summary>
        /// Not a DataMember, so it is not serialized, and nothing here derives it from
        /// OpStatusBytes.
        /// </summary>
        public OperationalStatus OpStatus
        {
            get { return _opStatus; }
            set { _opStatus = value; }
        }
    }
}

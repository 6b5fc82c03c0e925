/*
 * A serializable clipboard payload that pairs an optional copy index, which may be null, with a
 * whole TransformBaseConfiguration.
 */
using Alrora.Core;
using System.Runtime.Serialization;

namespace Alrora.Device.TransformBase
{
    [DataContract]
    public class TransformBaseClipboardContainer
    {                
        [DataMember]
        public int? CopyIndex
        {
            get { return _CopyIndex; }
            set { _CopyIndex = value; }
        }
        private int? _CopyIndex;

        [DataMember]
        public TransformBaseConfiguration Configuration 
        {
            get { return _Configuration; }
            set { _Configuration = value; }
        }
        private TransformBaseConfiguration _Configuration;
    }
}

/*
 * Holds one XML namespace prefix and its URI for the XSL Transform device. Each setter raises a
 * change only when the value differs, and the owning configuration re-raises that change as its
 * own.
 */
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device.XSLTransformDevice
{
    [DataContract(IsReference = true)]
    public class XSLTransformNamespace : NotifyBase
    {
        [DataMember]
        public string Prefix
        {
            get { return prefix; }
            set
            {
                if (prefix != value)
                {
                    prefix = value;
                    RaisePropertyChanged("Prefix");
                }
            }
        }
        private string prefix;

        [DataMember]
        public string NamespaceUri
        {
            get { return namespaceUri; }
            set
            {
                if (namespaceUri != value)
                {
                    namespaceUri = value;
                    RaisePropertyChanged("NamespaceUri");
                }
            }
        }
        private string namespaceUri;
    }
}

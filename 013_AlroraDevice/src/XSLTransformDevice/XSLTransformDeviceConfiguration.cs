/*
 * Holds the device's XSLTs and namespace prefix mappings in trackers created on first read. Only
 * member property changes are subscribed, and each is re-raised on this configuration under the
 * member's property name; adds and removes are not subscribed here.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Alrora.Core;

namespace Alrora.Device.XSLTransformDevice
{

    [DataContract(IsReference = true)]
    public class XSLTransformDeviceConfiguration : NotifyBase
    {
        [DataMember]
        public Tracker<XSLTransform> Transforms
        {
            get
            {
                if (transforms == null)
                {
                    transforms = new Tracker<XSLTransform>();
                    transforms.MemberPropertyChanged += InsureChildPropertyMakesDirty;
                }
                return transforms;
            }
        }
        private Tracker<XSLTransform> transforms;

        [DataMember]
        public Tracker<XSLTransformNamespace> Namespaces
        {
            get
            {
                if (nameCspaces == null)
                {
                    nameCspaces = new Tracker<XSLTransformNamespace>();
                    nameCspaces.MemberPropertyChanged += InsureChildPropertyMakesDirty;
                }
                return nameCspaces;
            }
        }
        private Tracker<XSLTransformNamespace> nameCspaces;
        
        private void InsureChildPropertyMakesDirty(object sender, PropertyChangedEventArgs e)
        {
            // The child's property name is passed on unchanged, together with true.
            RaisePropertyChanged(e.PropertyName, true);
        }
	}
}

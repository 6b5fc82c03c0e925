using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// An object kept as its serialized text with the assembly-qualified name of its type; Object
    /// deserializes it (once).
    /// </summary>
    [DataContract]
    public class SerializedObject
    {
        private object m_Object;

        [DataMember(Order = 1)]
        public string ObjectType { get; set; }

        [DataMember(Order = 2)]
        public string ObjectData { get; set; }

        public object Object
        {
            get
            {
                if (m_Object == null && ObjectType != null)
                    m_Object = Serialization.Deserialize(ObjectType, ObjectData);
                return m_Object;
            }
        }
    }
}

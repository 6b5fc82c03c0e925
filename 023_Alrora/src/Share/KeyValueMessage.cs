using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Share
{
    /// <summary>
    /// A message made of named values; MessageFactory serializes it as JSON.
    /// </summary>
    [DataContract]
    public class KeyValueMessage
    {
        private Dictionary<string, string> m_Values = new Dictionary<string, string>();

        [DataMember]
        public Dictionary<string, string> Values
        {
            get { return m_Values; }
            set { m_Values = value ?? new Dictionary<string, string>(); }
        }

        public string this[string key]
        {
            get
            {
                string value;
                return m_Values.TryGetValue(key, out value) ? value : null;
            }
            set { m_Values[key] = value; }
        }
    }
}

/*
 * Names a file and its archive location and carries case-insensitive string metadata. The
 * constants are the metadata keys in use, such as the message count or size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class FilePointerMessage
    {
        public const string BatchHeader = "Header";
        public const string MessageCountKey = "Message Count";
        public const string Ft1CountKey = "FT1 Count";
        public const string FirstMessageDateTime = "First Message Date/Time";
        public const string LastMessageDateTime = "Last Message Date/Time";
        public const string SizeKey = "Size";

        public FilePointerMessage(string path, string archivePath)
        {
            Path = path;
            ArchivePath = archivePath;
        }
        
        [DataMember]
        public string Path { get; private set; }

        [DataMember]
        public string ArchivePath { get; private set; }

        List<KeyValue> m_MetaDictionary;
        [DataMember]
        public List<KeyValue> MetaDictionary { get { return m_MetaDictionary ?? (m_MetaDictionary = new List<KeyValue>()); } }

        public void Add(string key, string val) { MetaDictionary.Add(new KeyValue(key, val)); }

        public string this[string key]
        {
            // Returns null when the key is absent.
            get { string ret; TryGetValue(key, out ret); return ret; }
            set
            {
                // Goes through MetaDictionary first, so the list exists before the append below.
                // The setter updates the first case-insensitive match or appends: after
                // Add("Size","10"), setting this["size"]="20" replaces that entry.
                var dic = MetaDictionary.FirstOrDefault(d => string.Compare(d.Key, key, StringComparison.OrdinalIgnoreCase) == 0);
                if(dic == null) m_MetaDictionary.Add(new KeyValue(key, value));
                else dic.Value = value;
            }
        }

        public bool TryGetValue(string key, out string val)
        {
            val = null;
            // Returns false without creating the list when no metadata has been added; otherwise
            // it returns the first case-insensitive match.
            var dic = m_MetaDictionary?.FirstOrDefault(d => string.Compare(d.Key, key, StringComparison.OrdinalIgnoreCase) == 0);
            if(dic == null) return false;
            val = dic.Value;
            return true;
        }

        [DataContract]
        public class KeyValue
        {
            public KeyValue(string key, string value) { Key = key; Value = value; }
            [DataMember] public string Key { get; set; }
            [DataMember] public string Value { get; set; }
        }
    }
}

/*
 * Describes an HL7 2.x code table by name, type and description. It wraps a key-to-value
 * dictionary that can be queried by key, enumerated as pairs or copied into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 2.x table definition
    /// </summary>
    public class HL7TableInfo : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly string name;
        private readonly string type;
        private readonly string description;
        private readonly Dictionary<string, string> mappings;

        public HL7TableInfo(string name, string type, string desc, Dictionary<string, string> mappings)
        {
            this.name = name;
            this.type = type;
            this.description = desc;
            // The dictionary is kept by reference rather than copied.
            this.mappings = mappings;
        }

        public List<KeyValuePair<string, string>> ToList()
        {
            // Capacity is preset to the entry count, and the list is filled by enumerating this
            // table, giving a separate list of the same pairs.
            var merp = new List<KeyValuePair<string, string>>(mappings.Count);
            merp.AddRange(this);
            return merp;
        }

        public string Name => name;
        public string Type => type;
        public string Description => description;

        public bool Contains(string key)
        {
            return mappings.ContainsKey(key);
        }

        public string MapValue(string key)
        {
            string value;
            // The lookup result is ignored: a missing key leaves value at null, and null is
            // returned.
            mappings.TryGetValue(key, out value);
            return value;
        }

        #region IEnumerable<KeyValuePair<string, string>>

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return mappings.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}

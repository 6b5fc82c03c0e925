/*
 * Holds user-defined HL7 code tables read from an XML file, keyed by table name, and returns them
 * by name. LoadUserDefinedTables must run before GetTableInfo(String) can find anything.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Alrora.Core.HL7
{
    internal class HL7StandardUserProfile
    {
        private class UserPathProfile
        {
            private readonly Dictionary<HL7Path, HL7FieldInfo> _fields = new Dictionary<HL7Path, HL7FieldInfo>();
            private String _description = null;
            public String PathDescription
            {
                get => _description;
                set => _description = value;
            }
        }

        /// <summary>
        /// Filled only by LoadUserDefinedTables; keys use the default comparer, so table names are
        /// case-sensitive.
        /// </summary>
        private readonly Dictionary<String, HL7TableInfo> _tables = new Dictionary<String, HL7TableInfo>();

        /// <summary>
        /// Returns null rather than throwing for a null, empty or unknown name.
        /// </summary>
        public HL7TableInfo GetTableInfo(String userTableName)
        {
            HL7TableInfo info = null;
            if (!String.IsNullOrEmpty(userTableName))
            {
                _tables.TryGetValue(userTableName, out info);
            }
            return info;
        }

        public void LoadUserDefinedTables(String filename)
        {
            // DTDs are prohibited and no resolver is set, so the document cannot pull in external
            // entities.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            XDocument doc;
            using (XmlReader reader = XmlReader.Create(filename, settings))
            {
                doc = XDocument.Load(reader);
            }
            // Descendants finds table elements at any depth; a table without a name attribute is
            // skipped.
            foreach (XElement tableElement in doc.Descendants("table"))
            {
                String name = (String)tableElement.Attribute("name");
                if (!String.IsNullOrEmpty(name))
                {
                    String description = (String)tableElement.Attribute("description");
                    Dictionary<String, String> values = new Dictionary<string, string>();
                    // Items without a value attribute are dropped, and a missing description is
                    // stored as null. A repeated item value or an already loaded table name throws
                    // ArgumentException from Dictionary.Add, and tables added before it stay in
                    // place.
                    foreach (XElement itemElement in tableElement.Descendants("item"))
                    {
                        String v = (String)itemElement.Attribute("value");
                        String d = (String)itemElement.Attribute("description");
                        if (v != null)
                        {
                            values.Add(v, d);
                        }
                    }
                    _tables.Add(name, new HL7TableInfo(name, "User", description, values));
                }
            }
        }

        internal HL7TableInfo GetTableInfo(String userTableName, HL7Path path)
        {
            return null;
        }

        public HL7FieldInfo GetFieldInfo(String version, String segment, Int32 field)
        {
            return null;
        }

        internal HL7FieldInfo GetFieldInfo(String version, HL7Path path)
        {
            return null;
        }
    }
}

using System;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 2.x field definition
    /// </summary>
    public class HL7FieldInfo : IEnumerable<HL7FieldInfo>
    {
        /// <summary>
        /// Gets the path of this field.
        /// </summary>
        public HL7Path Path { get; private set; }

        /// <summary>
        /// Gets the item number of the HL7 field matching the specified path.
        /// </summary>
        public int Item { get; private set; }

        /// <summary>
        /// Gets a description of this HL7 field.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the min occurrence value for this HL7 field.
        /// </summary>
        public int MinOccurrence { get; private set; }

        /// <summary>
        /// Gets the max occurrence value for this HL7 field.
        /// </summary>
        public int MaxOccurrence { get; private set; }

        /// <summary>
        /// Gets the name of the HL7 2.x data type for this field.
        /// </summary>
        public string DataTypeName { get; private set; }

        /// <summary>
        /// Gets the table name for this HL7 2.x field, if there is one.
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// Gets/sets the next field, if there are any.
        /// </summary>
        public HL7FieldInfo Next { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="HL7FieldInfo"/> class.
        /// </summary>
        public HL7FieldInfo(HL7Path fieldPath, int item, string type, string table, string desc, int min, int max)
        {
            Path = fieldPath;
            Item = item;
            // Null description, type and table become empty strings, so callers can test them with
            // a length check or String.IsNullOrEmpty without a null guard.
            Description = desc ?? String.Empty;
            MinOccurrence = min;
            MaxOccurrence = max;
            DataTypeName = type ?? String.Empty;
            TableName = table ?? String.Empty;
        }

        #region IEnumerable<HL7FieldInfo>

        /// <summary>
        /// Enumerates this field and then each one reached through Next, so a chain of three linked
        /// fields yields three items starting at this one. A cycle in Next would never end.
        /// </summary>
        public IEnumerator<HL7FieldInfo> GetEnumerator()
        {
            // The walk stops at the first null Next; a field with no Next yields only itself.
            for (var n = this; n != null; n = n.Next)
                yield return n;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}

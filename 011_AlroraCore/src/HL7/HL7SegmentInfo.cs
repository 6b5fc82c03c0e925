/*
 * Describes an HL7 2.x segment by its name, path and field definitions, exposed by zero-based
 * index, count and enumeration in array order.
 */
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 2.x segment definition
    /// </summary>
    public class HL7SegmentInfo : IEnumerable<HL7FieldInfo>
    {
        private readonly HL7Path path;
        private readonly string name;
        private readonly HL7FieldInfo[] fields;

        public HL7SegmentInfo(HL7Path path, string name, HL7FieldInfo[] fields)
        {
            this.path = path;
            this.name = name;
            // The array is stored as given, so later changes to it show through this object.
            this.fields = fields;
        }

        public string Name => name;

        /// <summary>
        /// Unlike the data type indexer, no clamping happens here, so out-of-range indexes throw.
        /// </summary>
        public HL7FieldInfo this[int i] => fields[i];

        public int FieldCount => fields.Length;
        public HL7Path HL7Path => path;

        #region IEnumerable<HL7FieldInfo>

        public IEnumerator<HL7FieldInfo> GetEnumerator()
        {
            foreach (var field in fields)
                yield return field;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}

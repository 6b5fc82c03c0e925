/*
 * Describes an HL7 2.x data type as an ordered list of component descriptors that can be
 * enumerated and indexed. A type built with no components becomes primitive and gets one
 * synthesized component that describes its own value. Because of that, index 0 is always present
 * on a primitive type.
 */
using System;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 2.x data type definition
    /// </summary>
    public class HL7DataTypeInfo : IEnumerable<HL7DataTypeComponentInfo>
    {
        private readonly List<HL7DataTypeComponentInfo> _componentList;
        public string Name { get; private set; }
        public bool AllowEscapeSequences { get; private set; }
        public bool IsPrimitive { get; private set; }

        /// <summary>
        /// Shared placeholder: its list starts empty, so it is primitive, named Unknown, with the
        /// single component Unknown.1.
        /// </summary>
        public static readonly HL7DataTypeInfo Empty =
            new HL7DataTypeInfo("Unknown", new List<HL7DataTypeComponentInfo>(0), false);

        public HL7DataTypeInfo(string name, List<HL7DataTypeComponentInfo> components, bool allowEscape)
        {
            Name = name;
            // The caller's list is kept, not copied, and for a primitive type the constructor
            // appends to that same list.
            _componentList = components;
            if (components.Count == 0)
            {
                IsPrimitive = true;
                AllowEscapeSequences = allowEscape;
                // For a type named ST this adds component ST.1 of type ST, described as Value,
                // with no table.
                _componentList.Add(new HL7DataTypeComponentInfo(name + ".1", "Value", name, null));
            }
            else
            {
                IsPrimitive = false;
                // Composite types never allow escape sequences, whatever allowEscape says.
                AllowEscapeSequences = false;
            }
        }

        public int ComponentCount => _componentList.Count;

        public HL7DataTypeComponentInfo this[int i]
        {
            // Negative indexes clamp to the first component; an index at or past ComponentCount
            // still throws.
            get { return _componentList[Math.Max(0, i)]; }
        }

        #region IEnumerable<HL7DataTypeComponentInfo>

        public IEnumerator<HL7DataTypeComponentInfo> GetEnumerator()
        {
            foreach (var component in _componentList)
            {
                yield return component;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }

    public class HL7DataTypeComponentInfo
    {
        private readonly string _name;
        private readonly string _description;

        public static readonly HL7DataTypeComponentInfo Empty =
            new HL7DataTypeComponentInfo("", "", "", "");

        public HL7DataTypeComponentInfo(string name, string desc, string type, string table)
        {
            _name = name;
            _description = desc;
            DataTypeName = type;
            TableName = table;
        }

        public string Name => _name;
        public string Description => _description;
        public string DataTypeName { get; private set; }
        public string TableName { get; private set; }
    }
}

/*
 * Describes a query on an HL7 path with an optional constraint path and a case-insensitive set of
 * allowed values parsed from a comma-separated string; equality and hashing use only the path.
 */
namespace Alrora.Core.HL7
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class QueryItem
    {
        private HashSet<string> _constraintItems;

        public HL7Path Path { get; private set; }

        public string Description { get; set; }

        public HL7Path ConstraintPath { get; set; }

        public string ConstraintString
        {
            set
            {
                // A null value empties an existing set, so ConstraintValues stays null until a
                // non-null string is first assigned.
                if (value is null)
                {
                    _constraintItems?.Clear();
                    return;
                }

                if (_constraintItems is null)
                {
                    _constraintItems = new(StringComparer.InvariantCultureIgnoreCase);
                }

                _constraintItems.Clear();

                // Pieces are not trimmed, so "A, b" stores "A" and " b".
                value.Split(',').ForEach(c => _constraintItems.Add(c));
            }
        }

        public HashSet<string> ConstraintValues => _constraintItems;

        public QueryItem(HL7Path path)
            => Path = path;

        public override bool Equals(object obj) => Equals(obj as QueryItem);

        /// <summary>
        /// Items with the same Path are equal even when their Description or constraints differ.
        /// </summary>
        public bool Equals(QueryItem item) => item is null ? false : Path.Equals(item.Path);

        public override int GetHashCode() => Path.GetHashCode();
    }
}

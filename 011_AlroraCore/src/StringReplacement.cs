/*
 * Applies one find-and-replace rule to strings, either as literal text or as a case-insensitive
 * regular expression, and compares rules by value. The regex path builds its pattern on the first
 * call and reuses it afterwards, while the three data-member properties hold the rule's state for
 * serialization.
 */
using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContractAttribute]
    public class StringReplacement : IEquatable<StringReplacement>
    {
        /// <summary>
        /// Cache for the built pattern, null until Replace first runs with IsRegex set.
        /// </summary>
        private Regex _regex;

        #region constructors

        public StringReplacement()
        {
        }

        public StringReplacement(string toReplace, string replaceWith, bool isRegex)
        {
            ToReplace = toReplace;
            ReplaceWith = replaceWith;
            IsRegex = isRegex;
        }

        #endregion

        #region methods

        public string Replace(string input)
        {
            // Literal path: ToReplace must be non-null and non-empty, or string.Replace throws.
            if (!IsRegex) return input.Replace(ToReplace, ReplaceWith);

            if (_regex == null)
                _regex = new Regex(ToReplace, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

            // A null ReplaceWith deletes matches, so the pattern "a" turns "BAb" into "Bb" under
            // IgnoreCase.
            return _regex.Replace(input, ReplaceWith ?? string.Empty);
        }

        #endregion

        #region properties

        [DataMemberAttribute]
        public bool IsRegex { get; private set; }

        [DataMemberAttribute]
        public string ToReplace { get; private set; }

        [DataMemberAttribute]
        public string ReplaceWith { get; private set; }

        #endregion

        #region IEquatable<StringReplacement> implementation

        public bool Equals(StringReplacement other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.IsRegex.Equals(IsRegex) && Equals(other.ToReplace, ToReplace) && Equals(other.ReplaceWith, ReplaceWith);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(StringReplacement)) return false;
            return Equals((StringReplacement)obj);
        }

        /// <summary>
        /// IsRegex is left out of the hash, which still agrees with Equals because equal rules
        /// share both strings.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = ToReplace != null ? ToReplace.GetHashCode() : 0;
                result = (result * 397) ^ (ReplaceWith != null ? ReplaceWith.GetHashCode() : 0);
                return result;
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Core
{
    /// <summary>
    /// Represents a collection of values that can be used when evaluating a value starting with the IN keyword.
    /// </summary>
    [DataContract]
    public class InTable : NotifyBase
    {
        private Guid _tableId;
        private string _inTableName = "New Table";
        private string _freeText;
        private HashSet<string> _freeTextHashSet;

        /// <summary>
        /// Gets or sets the table identifier.
        /// </summary>
        /// <value>The table identifier.</value>
        [DataMember]
        public Guid TableId
        {
            // Each setter returns early on an unchanged value, so PropertyChanged fires only on
            // real changes.
            get { return _tableId; }
            set
            {
                if (_tableId == value)
                    return;

                _tableId = value;
                RaisePropertyChanged("TableId");
            }
        }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>The name of the table.</value>
        [DataMember]
        public string InTableName
        {
            get { return _inTableName; }
            set
            {
                if (_inTableName == value)
                    return;

                _inTableName = value;
                RaisePropertyChanged("InTableName");
            }
        }

        /// <summary>
        /// Gets or sets the free text.
        /// </summary>
        /// <value>The free text.</value>
        [DataMember]
        public string FreeText
        {
            get { return _freeText; }
            set
            {
                if (_freeText == value)
                    return;

                _freeText = value;
                RaisePropertyChanged("FreeText");
                // Dropping the cached set makes the next GetFreeTextHashSet rebuild it from the
                // new text.
                _freeTextHashSet = null;
            }
        }

        /// <summary>
        /// Gets the free text HashSet.
        /// </summary>
        /// <returns>The free text hashset.</returns>
        /// <remarks>
        /// Makes sure that any changes to the free text is cached.
        /// </remarks>
        public HashSet<string> GetFreeTextHashSet()
        {
            // Entries are the lines of FreeText split on "\r\n", with blank lines dropped. The set
            // ignores case, so "A\r\nb\r\n\r\na" yields two entries, A and b. A line that differs
            // only in case from an earlier one is not kept.
            return _freeTextHashSet ?? (_freeTextHashSet = new HashSet<string>((FreeText ?? string.Empty).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries), StringComparer.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Evaluates the given input to check if it is contained within the collection.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> [is case sensitive].</param>
        /// <returns></returns>
        public bool Evaluate(string input, bool isCaseSensitive)
        {
            var freeTextHashSet = GetFreeTextHashSet();
            // The explicit comparer sends this through LINQ's Contains, which scans every entry
            // instead of hashing. A case-sensitive check therefore only finds the spelling kept in
            // the set, not a case variant that was collapsed when the set was built.
            return freeTextHashSet.Contains(input, isCaseSensitive ? StringComparer.CurrentCulture : StringComparer.InvariantCultureIgnoreCase);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Core
{
    /// <summary>
    /// The search keywords of a message: a set of distinct, trimmed, non-blank words kept in the
    /// order they were added. Stored as one string joined by a separator ("|" in the queue).
    /// </summary>
    public class Keywords : IEnumerable<string>
    {
        private static readonly char[] s_Separators = { '|' };
        private readonly List<string> m_Keywords = new List<string>();
        private readonly object m_Lock = new object();

        public int Count
        {
            get { lock (m_Lock) return m_Keywords.Count; }
        }

        /// <summary>
        /// Adds one keyword; null, blank and repeated values are ignored.
        /// </summary>
        public void Add(string keyword)
        {
            if (String.IsNullOrWhiteSpace(keyword)) return;
            keyword = keyword.Trim();
            lock (m_Lock)
            {
                if (!m_Keywords.Contains(keyword, StringComparer.OrdinalIgnoreCase))
                    m_Keywords.Add(keyword);
            }
        }

        /// <summary>
        /// Adds every keyword of a stored keyword string (as written by Get("|")).
        /// </summary>
        public void Set(string keywords)
        {
            if (String.IsNullOrEmpty(keywords)) return;
            foreach (var keyword in keywords.Split(s_Separators, StringSplitOptions.RemoveEmptyEntries))
                Add(keyword);
        }

        public void Remove(string keyword)
        {
            lock (m_Lock)
                m_Keywords.RemoveAll(k => String.Equals(k, keyword, StringComparison.OrdinalIgnoreCase));
        }

        public void Clear()
        {
            lock (m_Lock)
                m_Keywords.Clear();
        }

        /// <summary>
        /// Returns the keywords joined by the separator.
        /// </summary>
        public string Get(string separator)
        {
            lock (m_Lock)
                return String.Join(separator, m_Keywords);
        }

        public IEnumerator<string> GetEnumerator()
        {
            List<string> copy;
            lock (m_Lock)
                copy = m_Keywords.ToList();
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return Get(" ");
        }
    }
}

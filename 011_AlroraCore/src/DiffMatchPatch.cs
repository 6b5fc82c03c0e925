using System;
using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// Compares two texts line by line. diff_lineMode returns the texts as a list of Diff runs:
    /// EQUAL runs of lines both have, and DELETE (only in the first) followed by INSERT (only in
    /// the second) runs where they differ. Every run carries its lines, line ends included.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class diff_match_patch
    {
        /// <summary>
        /// Above this many cells of the comparison table the differing middle part is reported
        /// as one DELETE and one INSERT run instead of being compared line by line.
        /// </summary>
        private const long MaxTableCells = 25000000;

        public List<Diff> diff_lineMode(string text1, string text2)
        {
            var a = SplitLines(text1 ?? string.Empty);
            var b = SplitLines(text2 ?? string.Empty);
            var diffs = new List<Diff>();

            // Common head and tail need no table.
            var prefix = 0;
            while (prefix < a.Count && prefix < b.Count && a[prefix] == b[prefix]) prefix++;
            var suffix = 0;
            while (suffix < a.Count - prefix && suffix < b.Count - prefix && a[a.Count - 1 - suffix] == b[b.Count - 1 - suffix]) suffix++;

            for (var i = 0; i < prefix; i++) Add(diffs, Operation.EQUAL, a[i]);

            var n = a.Count - prefix - suffix;
            var m = b.Count - prefix - suffix;
            if ((long)(n + 1) * (m + 1) > MaxTableCells)
            {
                for (var i = 0; i < n; i++) Add(diffs, Operation.DELETE, a[prefix + i]);
                for (var j = 0; j < m; j++) Add(diffs, Operation.INSERT, b[prefix + j]);
            }
            else
            {
                // lcs[i, j] = length of the longest common line sequence of a[i..] and b[j..].
                var lcs = new int[n + 1, m + 1];
                for (var i = n - 1; i >= 0; i--)
                    for (var j = m - 1; j >= 0; j--)
                        lcs[i, j] = a[prefix + i] == b[prefix + j] ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

                int x = 0, y = 0;
                var deleted = new List<string>();
                var inserted = new List<string>();
                while (x < n || y < m)
                {
                    if (x < n && y < m && a[prefix + x] == b[prefix + y])
                    {
                        Flush(diffs, deleted, inserted);
                        Add(diffs, Operation.EQUAL, a[prefix + x]);
                        x++;
                        y++;
                    }
                    else if (y < m && (x == n || lcs[x, y + 1] >= lcs[x + 1, y]))
                    {
                        inserted.Add(b[prefix + y++]);
                    }
                    else
                    {
                        deleted.Add(a[prefix + x++]);
                    }
                }
                Flush(diffs, deleted, inserted);
            }

            for (var i = a.Count - suffix; i < a.Count; i++) Add(diffs, Operation.EQUAL, a[i]);
            return diffs;
        }

        private static void Flush(List<Diff> diffs, List<string> deleted, List<string> inserted)
        {
            deleted.ForEach(line => Add(diffs, Operation.DELETE, line));
            inserted.ForEach(line => Add(diffs, Operation.INSERT, line));
            deleted.Clear();
            inserted.Clear();
        }

        /// <summary>
        /// Appends the line to the last run when that run has the same operation.
        /// </summary>
        private static void Add(List<Diff> diffs, Operation operation, string line)
        {
            var last = diffs.Count > 0 ? diffs[diffs.Count - 1] : null;
            if (last != null && last.operation == operation)
                last.text += line;
            else
                diffs.Add(new Diff(operation, line));
        }

        /// <summary>
        /// The lines of the text, each keeping its "\n" (the last one may have none).
        /// </summary>
        private static List<string> SplitLines(string text)
        {
            var lines = new List<string>();
            var start = 0;
            while (start < text.Length)
            {
                var end = text.IndexOf('\n', start);
                if (end < 0) end = text.Length - 1;
                lines.Add(text.Substring(start, end - start + 1));
                start = end + 1;
            }
            return lines;
        }
    }
}

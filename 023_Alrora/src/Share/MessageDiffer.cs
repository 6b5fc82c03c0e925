using System;
using System.Linq;
using DiffMatchPatch;

namespace Alrora.Share
{
    /// <summary>
    /// Stores a changed message as a text patch against the previous version (diff-match-patch
    /// patch text) and rebuilds the changed message from that patch.
    /// </summary>
    public class MessageDiffer
    {
        private readonly diff_match_patch m_Dmp = new diff_match_patch();

        /// <summary>The patch turning original into changed; StringsEqual when there is none.</summary>
        public DiffResults CreateDiff(string original, string changed, out string diff)
        {
            diff = null;
            if (string.Equals(original, changed, StringComparison.Ordinal))
                return DiffResults.StringsEqual;
            try
            {
                diff = m_Dmp.patch_toText(m_Dmp.patch_make(original ?? string.Empty, changed ?? string.Empty));
                return DiffResults.DiffSuccess;
            }
            catch (Exception)
            {
                return DiffResults.DiffFail;
            }
        }

        /// <summary>Applies a stored patch to the original text; fails when a hunk does not apply.</summary>
        public string ReconstructFromDiff(string original, DiffInfo diff)
        {
            if (diff == null || string.IsNullOrEmpty(diff.diff))
                return original;
            var result = m_Dmp.patch_apply(m_Dmp.patch_fromText(diff.diff), original ?? string.Empty);
            var applied = (bool[])result[1];
            if (applied.Any(a => !a))
                throw new InvalidOperationException("The stored message difference does not apply to the original message.");
            return (string)result[0];
        }
    }
}

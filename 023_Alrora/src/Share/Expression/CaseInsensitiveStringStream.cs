using System;
using Antlr.Runtime;

namespace Alrora.Share.Expression
{
    /// <summary>
    /// Character stream whose look-ahead is upper case, so keywords match in any case; token text
    /// keeps the case of the input.
    /// </summary>
    public class CaseInsensitiveStringStream : ANTLRStringStream
    {
        public CaseInsensitiveStringStream(string input)
            : base(input)
        {
        }

        public override int LA(int i)
        {
            int c = base.LA(i);
            return c <= 0 ? c : char.ToUpperInvariant((char)c);
        }
    }
}

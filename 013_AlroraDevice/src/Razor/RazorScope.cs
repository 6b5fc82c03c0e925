using System;
using System.Web.Razor;
using ActiproSoftware.Text.Lexing.Implementation;
using ActiproSoftware.Text.Parsing;

namespace Alrora.Device.Razor
{
    /// <summary>The lexical scope of a Razor directive; where it ends comes from the Razor parse of the template.</summary>
    public partial class RazorScope : ILexicalScope
    {
        public RazorScope(DynamicLexicalState lexicalState, Func<IParseRequest, Tuple<ParserResults, string>> getRazorInfo)
        {
            LexicalState = lexicalState;
            GetRazorInfo = getRazorInfo;
        }

        public DynamicLexicalState LexicalState { get; private set; }

        public Func<IParseRequest, Tuple<ParserResults, string>> GetRazorInfo { get; private set; }
    }
}

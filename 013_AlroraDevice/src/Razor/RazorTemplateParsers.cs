using System;
using ActiproSoftware.Text.Lexing.Implementation;

namespace Alrora.Device.Razor
{
    /// <summary>The Razor parser of the code control's C# templates (its template and model type).</summary>
    class RazorCSharpParser : RazorParser
    {
        public RazorCSharpParser(WPFCustomCodeControlViewModel vm)
            : base(vm.SyntaxLanguage, request => Tuple.Create(vm.ParseTemplate(), vm.ModelType))
        {
        }
    }

    /// <summary>The Razor parser of the code control's VB templates.</summary>
    class RazorVBasicParser : RazorParser
    {
        public RazorVBasicParser(WPFCustomCodeControlViewModel vm)
            : base(vm.SyntaxLanguage, request => Tuple.Create(vm.ParseTemplate(), vm.ModelType))
        {
        }
    }

    /// <summary>The VB lexer of the code control's Razor templates.</summary>
    public class RazorVBasicLexer : RazorVbLexer
    {
    }

    public partial class RazorScope
    {
        /// <summary>The scope of the code control's templates: the Razor parse of its current template.</summary>
        public RazorScope(DynamicLexicalState lexicalState, WPFCustomCodeControlViewModel vm)
            : this(lexicalState, request => Tuple.Create(vm.ParseTemplate(), vm.ModelType))
        {
        }
    }
}

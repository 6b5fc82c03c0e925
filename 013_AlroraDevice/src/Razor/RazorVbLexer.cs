using ActiproSoftware.Text.Lexing;

namespace Alrora.Device.Razor
{
    /// <summary>The VB lexer of Razor templates (VB code between Razor transitions).</summary>
    public class RazorVbLexer : ILexer
    {
    }
}

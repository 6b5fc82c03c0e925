/*
 * Syntax language for the expression editor, built from a definition stored as a string resource
 * and given a completion provider that is also registered as a language service so editor features
 * can look it up.
 */
using System.IO;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Alrora.Device.Properties;

namespace Alrora.Device
{
    public class ExpressionLanguage : SyntaxLanguage
    {
        public ExpressionLanguage()
            : base("SQL")
        {
            // ASCII encoding turns any non-ASCII character in the resource text into '?'.
            using (Stream stream = new MemoryStream(Encoding.ASCII.GetBytes(Resources.ExpressionLanguage)))
            {
                var serializer = new SyntaxLanguageDefinitionSerializer();
                serializer.InitializeFromStream(this, stream);
            }

            this.CompletionProvider = new ExpressionLanguageCompletionProvider();
            this.RegisterService<ExpressionLanguageCompletionProvider>(this.CompletionProvider);
        }
        public ExpressionLanguageCompletionProvider CompletionProvider { get; private set; }

    }
}

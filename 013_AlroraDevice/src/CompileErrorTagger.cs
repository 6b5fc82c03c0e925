using ActiproSoftware.Text;

namespace Alrora.Device
{
    /// <summary>The tagger the code languages register for compile errors: squiggles under the errors of the last compile.</summary>
    public class CompileErrorTagger : ErrorSquiggleTagger
    {
        public CompileErrorTagger(ICodeDocument document) : base(document)
        {
        }
    }
}

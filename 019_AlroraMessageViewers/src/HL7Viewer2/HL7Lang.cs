/*
 * Builds the HL7 syntax language from an embedded language-definition resource and registers three
 * tagger providers: node, diff and collapsed-region.
 */
using System.Reflection;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;

namespace Alrora.MessageViewers.HL7Viewer2
{
    public class HL7Lang : SyntaxLanguage
    {
        public HL7Lang() : base("CollapsedRegion")
        {
            //Load the LanguageDefinition from the resource
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.MessageViewers.HL7Viewer2.hl7.langdef"))
            {
                // If the resource is missing, the definition is skipped without error, but the
                // taggers are still registered below.
                if (stream != null)
                {
                    var serializer = new SyntaxLanguageDefinitionSerializer();
                    serializer.InitializeFromStream(this, stream);
                }
            }
            // Each provider creates its tagger type for a text view.
            RegisterService(new TextViewTaggerProvider<NodeTagger>(typeof(NodeTagger)));
            RegisterService(new TextViewTaggerProvider<DiffHighlighter>(typeof(DiffHighlighter)));
            RegisterService(new TextViewTaggerProvider<Hl7CollapsedRegionTagger>(typeof(Hl7CollapsedRegionTagger)));
        }
    }
}

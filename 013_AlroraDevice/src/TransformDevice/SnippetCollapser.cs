using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;

namespace Alrora.Device.TransformDevice
{
    /// <summary>
    /// Tagger of a snippet editor that would fold the generated code around the snippet; the
    /// plain editor cannot fold text, so the whole generated method stays visible.
    /// </summary>
    public class SnippetCollapser : TaggerBase<IClassificationTag>
    {
        public SnippetCollapser(ICodeDocument document) : base("SnippetCollapser", null, document)
        {
        }

        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            yield break;
        }
    }
}

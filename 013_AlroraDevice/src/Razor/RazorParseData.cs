using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;

namespace Alrora.Device.Razor
{
    /// <summary>
    /// The parse of a Razor template: the backing class generated in the child language, its parse,
    /// and the mappings of template ranges (Item1) to generated ranges (Item2, with the offsets of
    /// added semicolons in Item3).
    /// </summary>
    public class RazorParseData : IParseData
    {
        public ITextSnapshot Snapshot { get; set; }

        public CodeDocument GeneratedDocument { get; set; }

        public ILLParseData GeneratedParseData { get; set; }

        public List<Tuple<TextRange, TextRange, List<int>>> TextRangeMappings { get; } = new List<Tuple<TextRange, TextRange, List<int>>>();

        /// <summary>The offset in the generated class that matches the template offset; null outside the mapped code.</summary>
        public TextSnapshotOffset? TranslateEditorToGenerated(TextSnapshotOffset offset)
        {
            if (GeneratedDocument == null) return null;
            var mapping = TextRangeMappings.FirstOrDefault(m => m.Item1.StartOffset <= offset.Offset && offset.Offset <= m.Item1.EndOffset);
            if (mapping == null) return null;
            var generated = mapping.Item2.StartOffset + offset.Offset - mapping.Item1.StartOffset;
            generated += mapping.Item3.Count(i => i < generated);
            return new TextSnapshotOffset(GeneratedDocument.CurrentSnapshot, Math.Min(generated, GeneratedDocument.CurrentSnapshot.Length));
        }
    }
}

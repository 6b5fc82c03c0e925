// Stand-in for the syntax-editor suite's indicator model (breakpoint indicators kept per document)
// and the .NET AST node types the breakpoint code walks; the plain editor draws no indicators.
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;

namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class BreakpointIndicatorTag : ITag
    {
        public bool IsEnabled { get; set; }
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>The indicators (breakpoints) set on a document.</summary>
    public class IndicatorManager
    {
        public IndicatorCollection<BreakpointIndicatorTag> Breakpoints { get; } = new IndicatorCollection<BreakpointIndicatorTag>();
    }

    public class IndicatorCollection<T> where T : ITag
    {
        private readonly List<TagVersionRange<T>> instances = new List<TagVersionRange<T>>();

        public IEnumerable<TagVersionRange<T>> GetInstances() { return instances.ToList(); }

        public bool Remove(TagVersionRange<T> instance) { return instances.Remove(instance); }

        /// <summary>Removes the indicators on the range, or adds the tag there when there were none.</summary>
        public void Toggle(TextSnapshotRange snapshotRange, T tag)
        {
            var existing = instances.Where(x => x.SnapshotRange.IntersectsWith(snapshotRange)).ToList();
            if (existing.Any())
                existing.ForEach(x => instances.Remove(x));
            else
                instances.Add(new TagVersionRange<T>(snapshotRange, tag));
        }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Ast
{
    /// <summary>A node of the .NET syntax tree.</summary>
    public abstract class AstNode : IAstNode
    {
        private readonly List<IAstNode> children = new List<IAstNode>();
        public int? StartOffset { get; set; }
        public int? EndOffset { get; set; }
        public IEnumerable<IAstNode> Children { get { return children; } }
        public IAstNode Parent { get; set; }
        public bool HasChildren { get { return children.Count > 0; } }
        public IAstNode FindDescendantNode(int offset)
        {
            var child = children.FirstOrDefault(c => c.StartOffset <= offset && offset <= c.EndOffset);
            return child == null ? this : child.FindDescendantNode(offset);
        }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Ast.Implementation
{
    public class Statement : AstNode
    {
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>Squiggles under the parse errors of a document; the plain editor parses nothing, so there are none.</summary>
    public class ParseErrorTagger : TaggerBase<ISquiggleTag>
    {
        public ParseErrorTagger(ICodeDocument document) : base("ParseError", null, document) { }

        public override IEnumerable<TagSnapshotRange<ISquiggleTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            yield break;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>Registers the classification types of IntelliPrompt display items; the plain editor shows no colours.</summary>
    public class DisplayItemClassificationTypeProvider
    {
        public void RegisterAll()
        {
        }
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>The base of the document classes.</summary>
    public abstract class TextDocumentBase
    {
        public abstract ITextSnapshot CurrentSnapshot { get; }
    }
}

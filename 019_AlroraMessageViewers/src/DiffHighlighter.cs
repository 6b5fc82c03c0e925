/*
 * Colors parts of an HL7 message shown in a syntax editor according to the viewer's diff. Each
 * change is found by its path in the message, and its text span is built from the node's offset
 * and escaped length. When that span overlaps a requested range, the change yields an added,
 * deleted or changed tag. The tagger finds its viewer by walking up from the editor and
 * re-requests tags for the whole document whenever the viewer's diff or message changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    public class DiffHighlighter : TaggerBase<IClassificationTag>
    {
        private readonly Hl7Viewer m_Viewer;
        private readonly IEditorView m_View;
        private readonly ClassificationTag m_AddedTag;
        private readonly ClassificationTag m_DeletedTag;
        private readonly ClassificationTag m_ChangedTag;
        private static readonly IClassificationType wordHighlightClassificationTypeChange = new ClassificationType("change", "Word Highlight");
        private static readonly IClassificationType wordHighlightClassificationTypeDelete = new ClassificationType("delete", "Word Highlight");
        private static readonly IClassificationType wordHighlightClassificationTypeAdd = new ClassificationType("add", "Word Highlight");

        public DiffHighlighter(IEditorView view) : base("HL7DiffTagger", new[]
        {
            new Ordering("Token", OrderPlacement.Before),
        }, view.SyntaxEditor.Document)
        {
            m_View = view;
            // If the editor has no Hl7Viewer ancestor, the constructor returns here, so no
            // handlers are attached, the three tags stay null, and GetTags yields nothing.
            m_Viewer = WPFHelpers.GetParentOfType(view.SyntaxEditor, typeof (Hl7Viewer), false) as Hl7Viewer;
            if (m_Viewer == null)
                return;

            m_Viewer.DiffChanged += (o, e) => RefreshTags();
            m_Viewer.MessageChanged += (o, e) => RefreshTags();
            m_AddedTag = new ClassificationTag(wordHighlightClassificationTypeAdd);
            m_DeletedTag = new ClassificationTag(wordHighlightClassificationTypeDelete);
            m_ChangedTag = new ClassificationTag(wordHighlightClassificationTypeChange);
        }

        /// <summary>
        /// Runs once before any instance exists, so the three styles are registered a single time
        /// for the whole application; each has no foreground and an 80% opaque background brush.
        /// </summary>
        static DiffHighlighter()
        {
            AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationTypeChange, new HighlightingStyle(null, new SolidColorBrush(System.Windows.Media.Colors.Yellow) {Opacity = 0.8}));
            AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationTypeDelete, new HighlightingStyle(null, new SolidColorBrush(System.Windows.Media.Colors.LightPink) { Opacity = 0.8 }));
            AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationTypeAdd, new HighlightingStyle(null, new SolidColorBrush(System.Windows.Media.Colors.LightGreen) { Opacity = 0.8 }));
        }

        private void RefreshTags()
        {
            // Invalidates the entire current snapshot rather than the changed spans, because a new
            // diff or message can move or remove every earlier tag.
            OnTagsChanged(new TagsChangedEventArgs(new TextSnapshotRange(m_View.SyntaxEditor.Document.CurrentSnapshot, m_View.SyntaxEditor.Document.CurrentSnapshot.TextRange)));
        }

        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            // Returns no tags until a viewer, message and diff are all present.
            if (m_Viewer == null || m_Viewer.Message == null || m_Viewer.Diff == null)
                yield break;

            foreach (var snapshotRange in snapshotRanges)
            {
                // Changes of type None or SegmentIndex never produce a tag.
                foreach (var ce in m_Viewer.Diff.Changes.Where(c => c.ChangeType != ChangeType.None && c.ChangeType != ChangeType.SegmentIndex))
                {
                    var node = ((HL7Message)m_Viewer.Message).GetSubComponentFromPath(ce.Path, false);
                    if (node == null)
                        continue;
                    // For example, a node at offset 10 whose escaped value is "ABC" gives the span
                    // 10–13. Every change is tested against every requested range, so a change
                    // overlapping two ranges yields two tags.
                    TextRange r = new TextRange(node.Offset, node.Offset + node.EscapedValue.Length);
                    if (!snapshotRange.IntersectsWith(r))
                        continue;
                    ClassificationTag tag;
                    // Added maps to green and Deleted to pink; every other remaining type, such as
                    // a modification, gets the yellow changed tag.
                    if (ce.ChangeType == ChangeType.Added)
                        tag = m_AddedTag;
                    else if (ce.ChangeType == ChangeType.Deleted)
                        tag = m_DeletedTag;
                    else
                        tag = m_ChangedTag;
                    yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(snapshotRange.Snapshot, r), tag);
                }
            }
        }
    }
}

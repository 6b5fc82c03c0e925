/*
 * Colors the marker text of every collapsed region in a SyntaxEditor document with a gray brush at
 * 60% opacity. The regions come from an ICollapsedRegion kept in the document's Properties.
 * GetTags returns a classification tag for each region whose marker span meets a requested range.
 * RefreshTags raises a tags-changed event over the whole current snapshot, so the editor asks for
 * tags again after regions are added, moved or removed.
 */
using System.Collections.Generic;
using Alrora.Core;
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

namespace Alrora.MessageViewers
{
    public class CollapsedRegionHighlighter : TaggerBase<IClassificationTag> 
    {
        /// <summary>
        /// Shared by all instances; the static constructor maps it to the gray highlighting style.
        /// </summary>
        private static readonly IClassificationType wordHighlightClassificationType = new ClassificationType("CrTagger", "HL7CrHighlighter");
       
        private readonly IEditorView m_View;

        private readonly ICollapsedRegion m_collapsedRegionSource;

        /// <summary>
        /// The ordering places this tagger after the Token tagger.
        /// </summary>
        public CollapsedRegionHighlighter(IEditorView view) 
            : base("CrTagger", new Ordering[] { new Ordering("Token", OrderPlacement.After) }, view.SyntaxEditor.Document)
        {
            m_View = view;
            // Read once here, so the ICollapsedRegion must already be stored in the document's
            // Properties under its type key when the highlighter is built.
            m_collapsedRegionSource = view.SyntaxEditor.Document.Properties[typeof (ICollapsedRegion)] as ICollapsedRegion;
        }

        static CollapsedRegionHighlighter()
        {
            HighlightingStyle wordHighlightingStyle =
                new HighlightingStyle(null, (Brush) new SolidColorBrush(Colors.Gray) {Opacity = 0.6});

            AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationType, wordHighlightingStyle);
        }

        public void RefreshTags()
        {
            OnTagsChanged(
                new TagsChangedEventArgs(
                    new TextSnapshotRange(m_View.SyntaxEditor.Document.CurrentSnapshot, m_View.SyntaxEditor.Document.CurrentSnapshot.TextRange)));
        }

        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            foreach (var snapshot in snapshotRanges)
            {
                var snapshot1 = snapshot;
                // A region's span runs from TagOffset for the length of its marker; a marker at 10
                // of length 30 covers 10 to 40.
                var regions = m_collapsedRegionSource.CollapsedRegions.Where(
                    c => snapshot1.IntersectsWith(new TextRange(c.TagOffset, c.TagOffset + c.ReplacementText.Length)));
                
                foreach (var collapsedRegion in regions)
                {
                    yield return new TagSnapshotRange<IClassificationTag>(

                     new TextSnapshotRange(snapshot.Snapshot, TextRange.FromSpan(collapsedRegion.TagOffset, collapsedRegion.ReplacementText.Length)),
                     new ClassificationTag(wordHighlightClassificationType));
                }
            }
            
          
        }
    }
}

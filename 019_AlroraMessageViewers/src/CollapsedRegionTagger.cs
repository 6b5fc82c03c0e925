/*
 * Finds every span of text between the two marker characters in the regex and gives it one shared
 * classification, so the editor paints it with a rounded, light-grey background and border. The
 * constructor registers that classification's style with the ambient registry and keeps the view.
 * GetTags scans the text of each requested range on its own and maps each match back to document
 * offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using System.Windows.Media;
using Alrora.Core;
using System.Text.RegularExpressions;
namespace Alrora.MessageViewers
{
    public class CollapsedRegionTagger : TaggerBase<IClassificationTag>
    {
        IEditorView view;
        static readonly IClassificationType wordHighlightClassificationType = new ClassificationType("CollapsedRegionHighlighter", "Highlights Collapsed Regions");

        public CollapsedRegionTagger(IEditorView view)
            : base("CustomCollapsedRegionTagger", new[] { new Ordering("Token", OrderPlacement.After) }, view.SyntaxEditor.Document)
        {
            // The registry is shared by every tagger instance, so the style is registered only
            // when no type with this key exists yet.
            if (AmbientHighlightingStyleRegistry.Instance.GetClassificationType("CollapsedRegionHighlighter") == null)
                AmbientHighlightingStyleRegistry.Instance.Register(CollapsedRegionTagger.wordHighlightClassificationType, GetStyle());

            this.view = view;
          
        }
        IHighlightingStyle GetStyle()
        {
            IHighlightingStyle result = new HighlightingStyle(null, new SolidColorBrush(Colors.Gainsboro));
            result.BorderBrush = new SolidColorBrush(Colors.Gainsboro);
            result.BorderCornerStyle = HighlightingStyleBorderCornerStyle.Round;
            result.BorderStyle = HighlightingStyleLineStyle.Solid;
            
            return result;
        }
        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            // The lazy quantifier stops at the first closing marker, so two marked regions give
            // two tags rather than one. Singleline lets the dot match line breaks, so a region can
            // span several lines.
            var regex = new Regex(@"﴾(.*?)﴿", RegexOptions.Singleline);

            foreach (TextSnapshotRange snapshotRange in snapshotRanges)
            {
                // Empty ranges have no text to scan, so they are skipped.
                if (snapshotRange.IsZeroLength)
                    continue;
                string text = snapshotRange.Text;

                foreach (Match match in regex.Matches(text))
                    yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(snapshotRange.Snapshot, TextRange.FromSpan(snapshotRange.StartOffset + match.Index, match.Length)), new ClassificationTag(CollapsedRegionTagger.wordHighlightClassificationType));
            }
        }

        /// <summary>
        /// The view reference is dropped before the base class finishes closing the tagger.
        /// </summary>
        protected override void OnClosed()
        {
            if (view != null)
                view = null;
            base.OnClosed();
        }

    }
}

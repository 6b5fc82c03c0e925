using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using System.Web.Razor;
using System.Web.Razor.Parser.SyntaxTree;
using System.Windows.Media;

namespace Alrora.Device.Razor
{
    /// <summary>
    /// Colors Razor code regions using a yellow background and Razor comments in green
    /// </summary>
    public class RazorRegionTagger : TaggerBase<IClassificationTag>
    {

        /// <summary>
        /// Classification type that gives Razor regions a yellow background
        /// </summary>
        static readonly IClassificationType ClassificationType;

        /// <summary>
        /// Classification type that gives Razor comments a green foreground.
        /// </summary>
        static readonly IClassificationType ClassificationTypeRazorComment;

        /// <summary>
        /// Register our custom styles with the Ambient Highlighting framework so that our highlight shows over other hints
        /// </summary>
        static RazorRegionTagger() {
            // Both types are created and registered once per process in the static constructor, so
            // every tagger instance shares the same styles.
            ClassificationType = new ClassificationType("RazorRegionHighlighter", "Highlights Razor Regions");
            ClassificationTypeRazorComment = new ClassificationType("RazorRCommentForeground", "Green Razor Comments");
            // A null foreground leaves the text color to other classifiers and only paints the
            // background.
            var pinkHighlightingStyle = new HighlightingStyle(null, new SolidColorBrush(Colors.Yellow));
            AmbientHighlightingStyleRegistry.Instance.Register(ClassificationType, pinkHighlightingStyle);

            var DefaultHighlightingStyle = new HighlightingStyle(Brushes.Green);
            AmbientHighlightingStyleRegistry.Instance.Register(ClassificationTypeRazorComment, DefaultHighlightingStyle);
        }

        /// <summary>
        /// Initializes a new instance of the RazorRegionTagger class.
        /// </summary>
        public RazorRegionTagger(IEditorView view)
            : base("RazorRegionTagger", new Ordering[] { new Ordering("Token", OrderPlacement.Before) }, view.SyntaxEditor.Document) {
        }

        /// <summary>
        /// Tags each snapshot range
        /// </summary>
        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter) {
            // Return nothing if no snapshot ranges
            if (snapshotRanges.Any()) {
                // Get the Razor syntax tree
                var document = snapshotRanges.First().Snapshot.Document as EditorDocument;
                // The tree is read from the document's "RazorTree" property; when it is absent or
                // null nothing is tagged, so highlighting only appears once a tree has been stored
                // there.
                if ((document != null) && (document.Properties.TryGetValue<ParserResults>("RazorTree", out var tree)) && (tree != null)) {
                    // Flatten the span tree
                    var flattenedList = tree.Document.Flatten().ToList();

                    // Loop through each snapshot range
                    foreach (var snapshotRange in snapshotRanges.Where(e => !e.IsZeroLength)) {
                        // Loop through each span, highlighting those that are in the snapshot
                        foreach (var span in flattenedList.Where(e => e.Kind != SpanKind.Markup)) {
                            // Initialize the text range
                            int start = span.Start.AbsoluteIndex;
                            // End is exclusive, so a span at 10 with length 5 covers 10..15.
                            int end = span.Start.AbsoluteIndex + span.Length;

                            // For block code spans, only the closing brace is highlighted
                            if (span.Kind == SpanKind.Code) {
                                // Non-block code spans, such as inline expressions, are skipped
                                // entirely; only block code contributes, and only its closing
                                // brace.
                                if (!span.IsBlock) continue;
                                // LastIndexOf returns -1 when the span has no '}', so start lands
                                // one character before the span and that character gets
                                // highlighted; for "@{ x(); }" starting at 10, '}' sits at offset
                                // 8, giving the range 18..19.
                                start = span.Start.AbsoluteIndex + span.Content.LastIndexOf('}');
                                end = start + 1;
                            }

                            // Build a TextRange that allows comparison
                            TextRange textRange = new TextRange(start, end);

                            // Include the region if it intersects the snapshot range
                            if (snapshotRange.IntersectsWith(textRange)) {
                                // Return a tagged snapshot range
                                if (span.Kind == SpanKind.Comment) {
                                    // Comments get the green foreground style instead of the
                                    // yellow background.
                                    yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(snapshotRange.Snapshot, textRange), new ClassificationTag(ClassificationTypeRazorComment));
                                } else {
                                    // Every remaining non-markup span kind, such as transitions,
                                    // meta code and block closing braces, shares the yellow
                                    // background.
                                    yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(snapshotRange.Snapshot, textRange), new ClassificationTag(ClassificationType));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

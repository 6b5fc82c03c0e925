namespace Alrora.Device.Razor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Languages.CSharp.Implementation;
    using ActiproSoftware.Text.Languages.VB.Implementation;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Tagging;
    using ActiproSoftware.Text.Tagging.Implementation;
    using ActiproSoftware.Text.Utility;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    /// A tagger that returns classification tags of the child language for the code regions of a Razor document.
    /// </summary>
    public class RazorChildRegionTagger : TaggerBase<IClassificationTag>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RazorChildRegionTagger"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> that owns this tagger.</param>
        public RazorChildRegionTagger(IEditorView view)
            : base("RazorRegionTagger", new[] { new Ordering("Token", OrderPlacement.After) }, view.SyntaxEditor.Document)
        {
            // Parse data arrives after the text change, so tags are invalidated on each new parse
            // rather than on each edit.
            view.SyntaxEditor.Document.ParseDataChanged += (e, args) => this.OnParseDataChanged(args);
        }

        /// <summary>
        /// Returns the tags for a set of spans.
        /// </summary>
        /// <param name="snapshotRanges">The set of ranges for which tags should be provided.</param>
        /// <param name="parameter">An optional parameter to pass to the tagger.</param>
        /// <returns>
        /// The set of <see cref="TagSnapshotRange{T}"/> values for the given ranges.
        /// </returns>
        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(
            NormalizedTextSnapshotRangeCollection snapshotRanges,
            object parameter)
        {
            if (snapshotRanges.Any())
            {
                var document = snapshotRanges.First().Snapshot.Document as EditorDocument;
                if (document != null)
                {
                    var parseData = document.ParseData as RazorParseData;
                    if (parseData != null && parseData.GeneratedDocument != null)
                    {
                        var language = document.Language as RazorLanguage;
                        if (language != null)
                        {
                            // Get child language tags
                            ICodeDocumentTaggerProvider provider;
                            var generatedDocument = parseData.GeneratedDocument;
                            // Any child language that is not C# falls back to the VB token tagger
                            // provider.
                            if (language.ChildLanguage is CSharpSyntaxLanguage)
                            {
                                provider = language.ChildLanguage.GetService<CSharpTokenTaggerProvider>();
                            }
                            else
                            {
                                provider = language.ChildLanguage.GetService<VBTokenTaggerProvider>();
                            }

                            var tagger = provider.GetTagger<IClassificationTag>(generatedDocument);
                            var entireDocumentSnapshotRange = new NormalizedTextSnapshotRangeCollection(new TextSnapshotRange(generatedDocument.CurrentSnapshot, new TextRange(0, generatedDocument.CurrentSnapshot.Length)));
                            // The whole generated document is tagged once per call and reused for
                            // every requested range and mapping; this keeps the child tagger's
                            // context intact at the cost of tagging text outside the view.
                            var tags = tagger.GetTags(entireDocumentSnapshotRange, null).ToList();

                            foreach (var range in snapshotRanges)
                            {
                                // Only mappings whose document-side range is non-empty and
                                // overlaps the requested range contribute, so unchanged text
                                // outside the requested ranges is never re-tagged.
                                var rangeMappings = parseData.TextRangeMappings.Where(m => range.IntersectsWith(new TextRange(m.Item1.StartOffset, m.Item1.EndOffset)) && m.Item1.Length > 0);
                                foreach (var rangeMapping in rangeMappings)
                                {
                                    var htmlRange = new TextRange(rangeMapping.Item2.StartOffset, rangeMapping.Item2.EndOffset);
                                    // Generated-side ranges of zero length carry no text to colour
                                    // and are skipped.
                                    if (htmlRange.Length == 0)
                                    {
                                        continue;
                                    }

                                    foreach (var tag in tags)
                                    {
                                        var tagRange = new TextRange(tag.SnapshotRange.StartOffset, tag.SnapshotRange.EndOffset);
                                        if (tagRange.IntersectsWith(htmlRange))
                                        {
                                            // Shifts the tag from generated-document offsets back
                                            // into the template: for a mapping with document start
                                            // 100 and generated start 40, a tag at 45 lands at 105
                                            // before the adjustment below.
                                            int documentStartOffset = rangeMapping.Item1.StartOffset + tag.SnapshotRange.StartOffset - rangeMapping.Item2.StartOffset;
                                            // Subtracts one for each offset in the mapping's third
                                            // item that lies before the tag start, so a tag at 45
                                            // with two such offsets below 45 lands at 103 instead
                                            // of 105.
                                            documentStartOffset -= rangeMapping.Item3.Count(i => i < tag.SnapshotRange.StartOffset);
                                            // The tag keeps its generated-document length, so the
                                            // mapped range assumes no listed offsets fall inside
                                            // the tag itself.
                                            var documentRange = new TextRange(documentStartOffset, documentStartOffset + tag.SnapshotRange.Length);
                                            // The range is rebuilt on the requested snapshot and a
                                            // new tag is created carrying only the classification
                                            // type, so nothing points back into the generated
                                            // document.
                                            yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(range.Snapshot, documentRange), new ClassificationTag(tag.Tag.ClassificationType));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the tags changed notification for the snapshot of the new parse data.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        private void OnParseDataChanged(ParseDataPropertyChangedEventArgs args)
        {
            // Only a RazorParseData carrying a snapshot raises the notification; any other value
            // is ignored.
            var parseData = args.NewValue as RazorParseData;
            if (parseData == null || parseData.Snapshot == null)
            {
                return;
            }

            this.OnTagsChanged(new TagsChangedEventArgs(parseData.Snapshot.SnapshotRange));
        }
    }
}

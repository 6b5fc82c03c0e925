using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;

namespace Alrora.Device
{
    /// <summary>
    /// Marks non-warning compile errors stored in the document's "CompileErrors" property.
    /// </summary>
    public class ErrorSquiggleTagger : TaggerBase<ISquiggleTag>
    {
        public ErrorSquiggleTagger(ICodeDocument document)
            : base("CompileErrorSquiggle", null, document, true)
        {
        }

        /// <summary>
        /// Asks the editor to re-query tags over the whole text, so errors stored since the last
        /// pass get drawn; skipped when the document is empty.
        /// </summary>
        public void UnderlineCompileErrors()
        {
            if (this.Document.CurrentSnapshot.Length > 0)
            {
                this.OnTagsChanged(new TagsChangedEventArgs(new TextSnapshotRange(this.Document.CurrentSnapshot, this.Document.CurrentSnapshot.TextRange)));
            }
        }

        public override IEnumerable<TagSnapshotRange<ISquiggleTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            if (snapshotRanges != null)
            {
                if (this.Document.Properties.ContainsKey("CompileErrors"))
                {
                    CompilerErrorCollection compileErrors = this.Document.Properties["CompileErrors"] as CompilerErrorCollection;

                    if (compileErrors != null && compileErrors.Count > 0)
                    {
                        foreach (TextSnapshotRange snapshotRange in snapshotRanges)
                        {
                            // Each error is tested against every requested range, so the cost is
                            // ranges times errors.
                            foreach (CompilerError error in compileErrors)
                            {
                                if (error.IsWarning == true)
                                {
                                    continue;
                                }

                                //Get the absolute offset of the erroneous item in the current SnapshotRange.
                                //There might be a concern with CompilerError not reporting an accurate absolute position of the erroneous
                                //location.  The CompilerError class seems more geared towards line and column indexing. So the offset calculation below
                                //(converting a line and column to an absolute offset), may not always be valid.

                                int errorPosition = 0;

                                try
                                {
                                    // CompilerError lines and columns are one-based, while
                                    // TextPosition is zero-based; line 3, column 5 becomes (2, 4).
                                    // Positions outside the current text throw and are skipped.
                                    errorPosition = snapshotRange.Snapshot.PositionToOffset(new TextPosition(error.Line - 1, error.Column - 1));
                                }

                                catch
                                {
                                    continue;
                                }

                                //Ensure that the error's position is contained in the current snapshotRange
                                if (snapshotRange.StartOffset <= errorPosition && snapshotRange.EndOffset >= errorPosition)
                                {
                                    var squiggleTag = new SquiggleTag();
                                    squiggleTag.ClassificationType = ClassificationTypes.Warning;

                                    // Underlines from the error to about the line's end: a line of
                                    // 20 characters with the error at column 5 gives 15. At least
                                    // one character is always marked.
                                    var errorLength = Math.Max(((TextSnapshotRange)snapshotRange).Snapshot.Lines[error.Line - 1].Length - error.Column, 1);
                                    yield return new TagSnapshotRange<ISquiggleTag>(
                                            TextSnapshotRange.FromSpan(((TextSnapshotRange)snapshotRange).Snapshot, errorPosition, errorLength),
                                        squiggleTag);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Highlights the places where an HL7 message viewer's current message differs from its comparison
 * message. The constructor finds the enclosing HL7MessageViewer and watches its Message and
 * CompareTo properties. Each change to either property calls RunDiff. RunDiff recomputes the
 * change list only when the message pair differs from the last one compared, publishes the list to
 * the viewer's DiffChanges, and asks the editor to re-tag the whole document. The editor then
 * calls GetTags, which resolves each change's path to a subcomponent and converts its offset into
 * editor coordinates through the viewer's GetTagOffset. Dispose unsubscribes and clears all cached
 * state.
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


namespace Alrora.MessageViewers
{
    public class DifferencesTagger : TaggerBase<IClassificationTag>
    {
        IEditorView view;
        static readonly IClassificationType wordHighlightClassificationType = new ClassificationType("WordHighlight", "Word Highlight");
        static readonly IClassificationType wordHighlightClassificationTypeDeleted = new ClassificationType("WordHighlightDeleted", "Word Highlight");
        static readonly IClassificationType wordHighlightClassificationTypeAdded = new ClassificationType("WordHighlightAdded", "Word Highlight");
        HL7MessageViewer m_Parent;
        /// <summary>
        /// Filtered change list from the last comparison; null when there is nothing to highlight.
        /// </summary>
        List<Alrora.Core.HL7.ChangeEvent> m_Diffs;
        /// <summary>
        /// The message pair last compared, used by ShouldRunCompare to skip repeat comparisons.
        /// </summary>
        Alrora.Core.HL7.HL7Message m_CompareSource, m_CompareTarget;

        /// <summary>
        /// Registers the three background styles once per process. An alpha of 120 out of 255 makes
        /// each colour partly transparent, so token colouring stays visible underneath.
        /// </summary>
        static DifferencesTagger()
        {
            var highlight = System.Windows.Media.Colors.Yellow;
            highlight.A = 120;
            AmbientHighlightingStyleRegistry.Instance.Register(DifferencesTagger.wordHighlightClassificationType, new HighlightingStyle(null, new SolidColorBrush(highlight)));


            var del = System.Windows.Media.Colors.LightPink;
            del.A = 120;
            AmbientHighlightingStyleRegistry.Instance.Register(DifferencesTagger.wordHighlightClassificationTypeDeleted, new HighlightingStyle(null, new SolidColorBrush(del)));

            var add = System.Windows.Media.Colors.LightGreen;
            add.A = 120;
            AmbientHighlightingStyleRegistry.Instance.Register(DifferencesTagger.wordHighlightClassificationTypeAdded, new HighlightingStyle(null, new SolidColorBrush(add)));
        }

        public DifferencesTagger(IEditorView view)
            : base("CustomDiffTagger", new[] { new Ordering("Token", OrderPlacement.After) }, view.SyntaxEditor.Document)
        {
            this.view = view;

            // If the editor is not hosted inside an HL7MessageViewer, no handlers are attached, so
            // RunDiff is never triggered.
            m_Parent = Alrora.Core.WPFHelpers.GetParentOfType(view.SyntaxEditor, typeof(HL7MessageViewer)) as HL7MessageViewer;
            if (m_Parent != null)
            {
                var messageChangedPDC = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(HL7MessageViewer.MessageProperty, typeof(HL7MessageViewer));
                messageChangedPDC.AddValueChanged(m_Parent, new EventHandler(MessageChanged));

                var compareChangedPDC = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(HL7MessageViewer.CompareToProperty, typeof(HL7MessageViewer));
                compareChangedPDC.AddValueChanged(m_Parent, new EventHandler(CompareToMessageChanged));
            }
        }

        void RunDiff()
        {
            // While the viewer's SuspendDiff is set, RunDiff returns before cached diffs,
            // DiffChanges or highlighting are touched.
            if (m_Parent.SuspendDiff)
                return;

            try
            {
                var message = m_Parent?.Message as Alrora.Core.HL7.HL7Message;
                if (m_Parent != null && m_Parent.Message != null && message != null && m_Parent.CompareTo is Alrora.Core.HL7.HL7Message)
                {
                    var CompareSource = message;
                    var CompareTarget = (Alrora.Core.HL7.HL7Message)m_Parent.CompareTo;

                    // ShouldRunCompare stores the pair as a side effect, so repeated notifications
                    // for the same two messages keep the earlier change list.
                    if (ShouldRunCompare(CompareSource, CompareTarget))
                    {
                        var diffs = CompareTarget.Difference(CompareSource);

                        // With HighlightOnlyDeleted set, only Added changes are kept; otherwise
                        // every change except Deleted ones is kept. In both cases, changes with an
                        // empty CurrentValue are dropped, since their tag would have zero length.
                        m_Diffs = m_Parent.HighlightOnlyDeleted ? diffs.Changes.Where(d => d.ChangeType == Alrora.Core.HL7.ChangeType.Added && d.CurrentValue.Length > 0).ToList() : diffs.Changes.Where(d => d.ChangeType != Alrora.Core.HL7.ChangeType.Deleted && d.CurrentValue.Length > 0).ToList();
                    }
                }
                else
                {
                    // When either message is missing, the list is cleared and the null side is
                    // forgotten, so a later pair counts as new and gets compared.
                    if (m_Diffs != null)
                    {
                        if (m_Parent.Message == null)
                            m_CompareSource = null;
                        if (m_Parent.CompareTo == null)
                            m_CompareTarget = null;

                        m_Diffs = null;
                    }
                }

                // DiffChanges is republished even when no new comparison ran.
                m_Parent.DiffChanges = m_Diffs;

                HighlightDifferences();
            }
            catch
            {
                return;
            }
        }


        private void MessageChanged(object sender, EventArgs e)
        {
			// Events from a viewer that is already disposed are ignored.
			if (!m_Parent.IsDisposed)
				RunDiff();
        }

        private bool ShouldRunCompare(Alrora.Core.HL7.HL7Message CompareSource, Alrora.Core.HL7.HL7Message CompareTarget)
        {
            // The comparison uses !=, so the first call, made while both cached fields are null,
            // returns true.
            if (m_CompareSource != CompareSource || m_CompareTarget != CompareTarget)
            {
                m_CompareSource = CompareSource;
                m_CompareTarget = CompareTarget;
                return true;
            }

            return false;
        }

        private void CompareToMessageChanged(object sender, EventArgs e)
        {
			if (!m_Parent.IsDisposed)
				RunDiff();
		}

        void HighlightDifferences()
        {
            if (view == null)
                return;

            // Changes can lie anywhere in the message, so the whole current snapshot is
            // invalidated and every range is re-tagged.
            OnTagsChanged(new TagsChangedEventArgs(new TextSnapshotRange(view.SyntaxEditor.Document.CurrentSnapshot, view.SyntaxEditor.Document.CurrentSnapshot.TextRange)));
        }

        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            if (parameter != null && m_Diffs != null && m_Parent.Message != null)
            {
                // The parameter is cast to TextSnapshotRange, so any other non-null type throws
                // here.
                TextSnapshotRange snapshotRange = (TextSnapshotRange)parameter;
                var message = m_Parent?.Message as Alrora.Core.HL7.HL7Message;
                if (message == null)
                    yield break;
                foreach (var change in m_Diffs)
                {
                    Alrora.Core.HL7.HL7Subcomponent comp = message.GetSubComponentFromPath(change.Path, false);
                    if (comp != null)
                    {
                        // Subtracting the viewer's tag offset turns a message offset into an
                        // editor offset. For example, an Offset of 250 with a tagOffset of 50
                        // gives 200. A negative tagOffset ends the whole enumeration, not just
                        // this change.
                        int tagOffset = m_Parent.GetTagOffset(comp.Offset);
                        if (tagOffset < 0)
                        {
                            yield break;
                        }

                        int relativeOffset = comp.Offset - tagOffset;


                        // Only the change's start is tested, and both ends are inclusive, so a
                        // change starting exactly at EndOffset is still tagged. Its length comes
                        // from CurrentValue.
                        if (snapshotRange.StartOffset <= relativeOffset && snapshotRange.EndOffset >= relativeOffset)
                        {
                            
                            // With HighlightOnlyDeleted set, the kept changes are drawn in pink.
                            // Otherwise Added changes are green and all other kinds are yellow.
                            yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(view.CurrentSnapshot, TextRange.FromSpan(relativeOffset, change.CurrentValue.Length)), new ClassificationTag(m_Parent.HighlightOnlyDeleted ? DifferencesTagger.wordHighlightClassificationTypeDeleted : change.ChangeType == Alrora.Core.HL7.ChangeType.Added ? DifferencesTagger.wordHighlightClassificationTypeAdded : DifferencesTagger.wordHighlightClassificationType));
                        }
                        
                    }
                }
            }
        }
        public void Dispose()
        {
            if (m_Parent != null)
            {
                var messageChangedPDC = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(HL7MessageViewer.MessageProperty, typeof(HL7MessageViewer));
                // Delegates built from the same method and target compare equal, so these new
                // instances remove the handlers added in the constructor.
                messageChangedPDC.RemoveValueChanged(m_Parent, new EventHandler(MessageChanged));
                var compareChangedPDC = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(HL7MessageViewer.CompareToProperty, typeof(HL7MessageViewer));
                compareChangedPDC.RemoveValueChanged(m_Parent, new EventHandler(CompareToMessageChanged));
            }
            m_Parent = null;
            m_Diffs = null;
            m_CompareSource = null;
            m_CompareTarget = null;
            view = null;
        }
    }
}

/*
 * Shades the collapsed regions of an HL7 viewer in translucent gray inside its syntax editor. When
 * built, the tagger finds its enclosing Hl7Viewer. It re-tags the whole document whenever that
 * viewer's selected node or message changes. GetTags then marks each collapsed region whose
 * replacement text meets a requested range.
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

namespace Alrora.MessageViewers
{
	public class Hl7CollapsedRegionTagger : TaggerBase<IClassificationTag>
	{
		private static readonly IClassificationType wordHighlightClassificationType
			= new ClassificationType("HL7CrTagger", "HL7CrHighlighter");

		private readonly Hl7Viewer m_Viewer;
		private readonly IEditorView m_View;

		public Hl7CollapsedRegionTagger(IEditorView view)
			: base("HL7CrTagger",
				new[] { new Ordering("Token", OrderPlacement.After) }, view.SyntaxEditor.Document)
		{
			m_View = view;
			// Without an enclosing Hl7Viewer, no events are wired and GetTags yields nothing.
			m_Viewer = WPFHelpers.GetParentOfType(view.SyntaxEditor, typeof (Hl7Viewer), false) as Hl7Viewer;
			if (null == m_Viewer) return;
			m_Viewer.SelectedNodeChanged += 
				(o, e) => RefreshTags();
			m_Viewer.MessageChanged += 
				(o, e) => RefreshTags();
		}

		/// <summary>
		/// Runs once per application domain, so the style is registered for this classification
		/// type a single time.
		/// </summary>
		static Hl7CollapsedRegionTagger()
		{
			var highlightingStyle = new HighlightingStyle(
				null,
				new SolidColorBrush(Colors.Gray) {Opacity = 0.6});
			AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationType, highlightingStyle);
		}

		private void RefreshTags()
		{
			// Reports the whole current snapshot as changed, so the editor calls GetTags again.
			OnTagsChanged(new TagsChangedEventArgs(
				new TextSnapshotRange(m_View.SyntaxEditor.Document.CurrentSnapshot,
					m_View.SyntaxEditor.Document.CurrentSnapshot.TextRange)));
		}

		public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
		{
			// Regions are shaded only while a node is selected. Each region spans from TagOffset
			// for the length of its replacement text; for example, offset 10 with "..." covers 10
			// to 13. A region that meets two requested ranges is tagged twice.
			if (m_Viewer == null || m_Viewer.Message == null || m_Viewer.SelectedNode == null) yield break;
			foreach (var snapshot1 in snapshotRanges)
				foreach ( var region in m_Viewer.CollapsedRegions.Where(c => snapshot1.IntersectsWith(new TextRange(c.TagOffset, c.TagOffset + c.ReplacementText.Length))))
					yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(snapshot1.Snapshot, TextRange.FromSpan(region.TagOffset, region.ReplacementText.Length)), new ClassificationTag(wordHighlightClassificationType));
		}
	}
}

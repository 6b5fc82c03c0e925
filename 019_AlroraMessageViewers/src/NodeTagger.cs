/*
 * Highlights the HL7 viewer's selected node in the syntax editor with a light blue fill and a
 * rounded blue border. When built, it attaches to the enclosing Hl7Viewer and re-tags the whole
 * document whenever the selection or the message changes. GetTags maps the node's message offset
 * to an editor offset to build the span.
 */
using System;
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
	public class NodeTagger : TaggerBase<IClassificationTag>
	{
		private static readonly IClassificationType wordHighlightClassificationType
			= new ClassificationType("HL7InfoTagger", "HL7InfoHighlighter");

		private readonly Hl7Viewer m_Viewer;
		private readonly IEditorView m_View;

		public NodeTagger(IEditorView view)
			: base("HL7InfoTagger",
				new[] { new Ordering("Token", OrderPlacement.After) }, view.SyntaxEditor.Document)
		{
			m_View = view;
			// With no enclosing viewer, the tagger stays unwired and GetTags yields nothing.
			m_Viewer = WPFHelpers.GetParentOfType(view.SyntaxEditor, typeof (Hl7Viewer), false) as Hl7Viewer;
			if (null == m_Viewer) return;
			m_Viewer.SelectedNodeChanged += 
				(o, e) => RefreshTags();
			m_Viewer.MessageChanged += 
				(o, e) => RefreshTags();
		}

		/// <summary>
		/// Runs once per application domain and registers the highlight style for this tagger's
		/// classification type.
		/// </summary>
		static NodeTagger()
		{
			var highlightingStyle = new HighlightingStyle(
				null,
				new SolidColorBrush (Colors.LightSkyBlue))
				{
					BorderBrush = new SolidColorBrush(Colors.DodgerBlue),
					BorderCornerStyle = HighlightingStyleBorderCornerStyle.Rounded,
					BorderStyle = HighlightingStyleLineStyle.Solid
				};
			AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationType, highlightingStyle);
		}

		private void RefreshTags()
		{
			// Marks the whole current snapshot as changed, so GetTags is called again.
			OnTagsChanged(new TagsChangedEventArgs(
				new TextSnapshotRange(m_View.SyntaxEditor.Document.CurrentSnapshot,
					m_View.SyntaxEditor.Document.CurrentSnapshot.TextRange)));
		}

		public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
		{
			if (m_Viewer == null || m_Viewer.Message == null || m_Viewer.SelectedNode == null) yield break;
			foreach (var snapshot1 in snapshotRanges)
			{
				// The span is at least one character long, so an empty node still gets a mark. For
				// example, node offset 12 mapping to viewer offset 15 with value "" gives 15 to
				// 16.
				var tagRange = TextRange.FromSpan(m_Viewer.MessageOffsetToViewerOffset(m_Viewer.SelectedNode.Offset),
						Math.Max(m_Viewer.SelectedNode.EscapedValue.Length, 1));
				// If a collapsed region holds the selected node's path, the span becomes an empty
				// range at the start of the document.
				if (m_Viewer.CollapsedRegions.Any(n => n.Node.Path == m_Viewer.SelectedNode.Path))
					tagRange = TextRange.FromSpan(0, 0);

				// The same span is yielded once per requested range and is not clipped to that
				// range.
				yield return new TagSnapshotRange<IClassificationTag>(new TextSnapshotRange(snapshot1.Snapshot,
					tagRange), new ClassificationTag(wordHighlightClassificationType));			
			}
		}
	}
}

using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using Alrora.Core.HL7;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Alrora.MessageViewers
{
	/// <summary>
	/// Represents a class that squiggles HL7 parser errors in a code document.
	/// </summary>
	public class CustomSquiggleTagger : TaggerBase<ISquiggleTag> 
	{
		private Alrora.Core.HL7.ParserException  m_Exception;
		private Alrora.Core.HL7.HL7Parser m_Parser;
		private ICodeDocument m_Document;
		static CustomSquiggleTagger ()
		{
			// Registers a red style for syntax-error classifications once per type, before any
			// instance tags text.
			AmbientHighlightingStyleRegistry.Instance.Register(ActiproSoftware.Text.ClassificationTypes.SyntaxError, new HighlightingStyle(System.Windows.Media.Brushes.Red));
		}


		public CustomSquiggleTagger (ICodeDocument document) : base("ActiproPatternBasedSquiggle", null, document, true)
		{
			this.m_Document = document;
			document.TextChanged += new EventHandler<TextSnapshotChangedEventArgs>(this.OnDocumentTextChanged);
		}

		/// <summary>
		/// Reparses the whole new snapshot on every edit, so the stored error always belongs to the
		/// latest text.
		/// </summary>
		private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e)
		{
			try
			{
				m_Parser = new HL7Parser(e.NewSnapshot.Text);
				// Clearing the error on a successful parse removes the squiggle on the next tag
				// query.
				m_Exception = null;
			}
			catch (ParserException ex)
			{
				m_Exception = ex;
			}
		}

		/// <summary>
		/// Returns the tags intersecting the specified text snapshot range collection.
		/// </summary>
		/// <param name="snapshotRanges">The text snapshot range collection.</param>
		/// <param name="parameter">The optional tagger-specific parameter.</param>
		/// <returns>An <see cref="T:System.Collections.Generic.IEnumerable`1" /> implementation.</returns>
		public override IEnumerable<TagSnapshotRange<ISquiggleTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
		{
			// With no parse error this yields nothing, so valid messages get no squiggle.
			if (m_Exception != null)
			{
				foreach (TextSnapshotRange textSnapshotRange in snapshotRanges)
				{
					// Only ranges that contain the error position, ends included, produce a tag.
					if ((textSnapshotRange.StartOffset <= m_Exception.ParserError.Position) && (textSnapshotRange.EndOffset >= m_Exception.ParserError.Position))
					{
						SquiggleTag tag = new SquiggleTag();
						tag.ClassificationType = ClassificationTypes.Warning;
						// The span starts at the absolute error position and
						// is at least one character long, so zero-length errors still show.
						yield return new TagSnapshotRange<ISquiggleTag>(TextSnapshotRange.FromSpan(textSnapshotRange.Snapshot, m_Exception.ParserError.Position, Math.Max(m_Exception.ParserError.Length, 1)), tag);
					}
				}
			}
		}
		/// <summary>
		/// Detaching the TextChanged handler stops the document from keeping this tagger alive.
		/// </summary>
		public void Dispose()
		{
			m_Document.TextChanged -= new EventHandler<TextSnapshotChangedEventArgs>(this.OnDocumentTextChanged);
			m_Document = null;
			m_Exception = null;
			m_Parser = null;
		}
	}
}

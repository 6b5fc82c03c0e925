/*
 * Highlights the HL7 node at the caret and shows a popup describing it, and while Ctrl is held
 * shows the same kind of popup for the node under the mouse. Caret moves and focus gains call
 * UpdateCurrentNode, which reads the parent viewer's parsed message, maps the caret offset to a
 * node, raises TagsChanged and positions the parent's popup. GetTags then yields one highlight
 * range for that node. The popup, the node and the tag-offset correction all come from the
 * enclosing HL7MessageViewer, so the tagger must sit inside one.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using Alrora.Core;
using Alrora.Core.HL7;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;

using System.Windows.Threading;

namespace Alrora.MessageViewers
{
	/// <summary>
	/// Represents a class that highlights the HL7 node at the caret in a code document editor and shows its description.
	/// </summary>
	public class HL7InfoTagger : TaggerBase<IClassificationTag> 
	{

		/// <summary>
		/// Node that GetTags highlights and that is copied to the parent's CurrentNode; cleared on
		/// focus gain and replaced by UpdateCurrentNode.
		/// </summary>
		private HL7Subcomponent currentNode;
		private IEditorView view;
		private HL7Standard HL7Info;
		private HL7Message currentMessage;
		private HL7MessageViewer m_Parent;
		private Popup m_Tooltip;

		/// <summary>
		/// True only while the popup was opened by Ctrl-hover, so releasing Ctrl closes that popup
		/// but leaves a caret-driven popup to its hide timer.
		/// </summary>
		private Boolean m_IsControlTooltipOpen = false;
		
		private static IClassificationType wordHighlightClassificationType;
		/// <summary>
		/// Created on the first SetHideTimer call and reused afterwards.
		/// </summary>
		private System.Timers.Timer m_TooltipHideTimer;



		/// <summary>
		/// Initializes the <see cref="HL7InfoTagger" /> class.
		/// </summary>
		static HL7InfoTagger ()
		{
			// Runs once per type, so every instance shares one classification type and style:
			// light blue at alpha 120 of 255 with a dotted black border.
			wordHighlightClassificationType = new ClassificationType("HL7Info", "HL7InfoHighlighter");

			System.Windows.Media.Color c = System.Windows.Media.Colors.LightBlue;
			c.A = 120;
			SolidColorBrush backgroundColor = new SolidColorBrush(c);
			HighlightingStyle style = new HighlightingStyle(null, backgroundColor);
			style.BorderBrush = Brushes.Black;
			style.BorderStyle = HighlightingStyleLineStyle.Dot;

			AmbientHighlightingStyleRegistry.Instance.Register(wordHighlightClassificationType, style);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="HL7InfoTagger" /> class.
		/// </summary>
		public HL7InfoTagger (IEditorView view) : base("CustomHL7Info", new Ordering[] { new Ordering("Token", OrderPlacement.Before) }, view.SyntaxEditor.Document)
		{
			this.view = view;
			this.view.SelectionChanged += OnViewSelectionChanged;

			// Every handler below reads m_Parent without a null check, so the editor needs an
			// HL7MessageViewer ancestor.
			m_Parent = Alrora.Core.WPFHelpers.GetParentOfType(this.view.SyntaxEditor, typeof(HL7MessageViewer), false) as HL7MessageViewer;

			HL7Info = HL7Standard.Create();

			this.view.SyntaxEditor.LostFocus += this.OnEditorLostFocus;
			this.view.SyntaxEditor.DocumentTextChanged += this.OnEditorTextChanged;
			this.view.SyntaxEditor.GotFocus += this.OnEditorGotFocus;
			this.view.SyntaxEditor.MouseMove += this.OnEditorMouseMove;
			this.view.SyntaxEditor.MouseLeave += this.OnEditorMouseLeave;
		}
		
		/// <summary>
		/// Closes only the editor's own ToolTip property, not the popup used for node descriptions.
		/// </summary>
		private void OnEditorLostFocus(object sender, EventArgs e)
		{
			if (this.view == null)
				return;

			if (this.view.SyntaxEditor.ToolTip != null)
			{
				((ToolTip)this.view.SyntaxEditor.ToolTip).IsOpen = false;
				this.view.SyntaxEditor.ToolTip = null;
			}
		}
		/// <summary>
		/// Drops the cached message; UpdateCurrentNode reads it again from the parent on the next
		/// caret move.
		/// </summary>
		private void OnEditorTextChanged(object sender, EventArgs e)
		{
			this.currentMessage = null;
		}
		private void OnEditorGotFocus(object sender, EventArgs e)
		{
			this.currentNode = null;
			if(m_Parent.Message != null)
				this.UpdateCurrentNode();
		}
		private void OnViewSelectionChanged(object sender, EditorViewSelectionEventArgs e)
		{
			if (this.view == null)
				return;

			UpdateCurrentNode();
		}


		private void OnEditorMouseMove(object sender, MouseEventArgs e) 
		{
			Popup tt = GetToolTip();

			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				// Margin widths are subtracted from the mouse point to get text-area coordinates
				// and added back when placing the popup.
				if (m_Parent.Message != null && m_Parent.Message.ToString().Length > 0)
				{
					double lineNumberMarginWidths = 0;
					foreach (IEditorViewMargin margin in view.Margins)
					{
						FrameworkElement marginElement = (FrameworkElement)margin;
						lineNumberMarginWidths += marginElement.ActualWidth;
					}

					Point point = e.GetPosition(view.SyntaxEditor);
					point.Offset(lineNumberMarginWidths * -1, 0);

					// Adding GetTagOffset turns a view offset into a message offset; subtracting
					// it later turns a node offset back into a view offset.
					int i = view.PositionToOffset(view.LocationToPosition(point)) + 1;
					int tagOffset = m_Parent.GetTagOffset(i);
					HL7Subcomponent sc = ((HL7Message)m_Parent.Message).GetNodeFromOffset(i + tagOffset);
					if (sc == null)
						return;

					string desc = GetToolTipContent(sc);

					((System.Windows.Controls.TextBlock)((System.Windows.Controls.Border)tt.Child).Child).Text = desc;
					
					TextBounds p = view.GetCharacterBounds(sc.Offset - tagOffset);

					tt.HorizontalOffset = p.Left + lineNumberMarginWidths - p.Width;
					// Vertical offset is the character's bottom minus the editor height, so a
					// 400-high editor and a bottom of 40 give -360.
					tt.VerticalOffset = view.SyntaxEditor.ActualHeight * -1 + p.Bottom;

					if (tt.IsOpen == false)
					{
						tt.IsOpen = true;
						// StaysOpen is set only on this Ctrl path; the caret popup is instead
						// closed by the hide timer.
						tt.StaysOpen = true;
						m_IsControlTooltipOpen = true;
					}
				}
			}
			else
			{
				if (m_IsControlTooltipOpen == true)
				{
					m_IsControlTooltipOpen = false;
					tt.IsOpen = false;
				}
			}

		}

		/// <summary>
		/// Leaving the editor closes the popup unless the pointer has moved onto the popup itself.
		/// </summary>
		private void OnEditorMouseLeave(object sender, MouseEventArgs args)
		{
			Popup p = this.GetToolTip();

			if (!p.IsMouseOver)
				p.IsOpen = false;
		}

		private void UpdateCurrentNode()
		{
			if (this.view == null || this.view.Selection == null)
				return;

			// Only a message that parsed without error and is an HL7Message is used; otherwise
			// nothing is highlighted or updated.
			if (this.m_Parent.ParseException == null && m_Parent.Message is HL7Message)
				this.currentMessage = (HL7Message)m_Parent.Message;
			else
				this.currentMessage = null;

			if (this.currentMessage != null)
			{
				// Offsets are refreshed before the lookup so node offsets match the current text.
				this.currentMessage.UpdateOffsets();

				int tagLength = m_Parent.GetTagOffset(this.view.Selection.StartOffset);
				this.currentNode = this.currentMessage.GetNodeFromOffset(this.view.Selection.StartOffset + tagLength);
				this.m_Parent.CurrentNode = this.currentNode;
				if (this.currentNode != null)
				{
					// Invalidates the whole snapshot, because the previous highlight may lie
					// anywhere in the document.
					this.OnTagsChanged(new TagsChangedEventArgs(new TextSnapshotRange(this.view.SyntaxEditor.Document.CurrentSnapshot, this.view.SyntaxEditor.Document.CurrentSnapshot.TextRange)));
					// The popup is shown only when the view has focus, and every caret move
					// restarts its three-second hide countdown.
					if (this.view.SyntaxEditor.ActiveView.HasFocus)
					{
						Popup tt = GetToolTip();

						string desc = GetToolTipContent(this.currentNode);

						((System.Windows.Controls.TextBlock)((System.Windows.Controls.Border)tt.Child).Child).Text = desc;

						double lineNumberMarginWidths = 0;
						foreach (IEditorViewMargin margin in view.Margins)
						{
							FrameworkElement marginElement = (FrameworkElement)margin;
							lineNumberMarginWidths += marginElement.ActualWidth;
						}

						TextBounds p = this.view.GetCharacterBounds(this.currentNode.Offset - tagLength);

						tt.HorizontalOffset = p.Left + lineNumberMarginWidths - p.Width;
						tt.VerticalOffset = this.view.SyntaxEditor.ActualHeight * -1 + p.Bottom;

						if (tt.IsOpen == false)
						{
							tt.IsOpen = true;
						}

						this.SetHideTimer();
					}
				} 

			}
		}

		/// <summary>
		/// Builds the text as path, description, value length and offset, then adds the table
		/// meaning if the value is a table entry. DTM values of exactly 8 characters are read as
		/// yyyyMMdd and those of 14 as yyyyMMddHHmmss; other lengths or failed parses add nothing.
		/// </summary>
		private string GetToolTipContent(HL7Subcomponent sc)
		{
			String desc = String.Format("{0} - {1}\n[Length:{2}, Offset:{3}]", sc.Path.HL7PathString, HL7Info.GetPathDescription("", sc.Path), sc.Value.Length, sc.Offset);

			Alrora.Core.HL7.HL7TableInfo table = HL7Info.GetTable("", sc.Path);
			if (table != null && table.Contains(sc.Value))
			{
				desc += "\n" + sc.Value + " = " + table.MapValue(sc.Value);
			}

			HL7DataTypeComponentInfo info = HL7Info.GetDataTypeComponent(sc.Path);

			if (info != null && info.DataTypeName == "DTM")
			{
				if (sc.Value.Length == 8)
				{
					DateTime dt;
					if (DateTime.TryParseExact(sc.Value, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt))
					{
						desc += "\n" + dt.ToLongDateString();
					}
				}
				else if (sc.Value.Length == 14)
				{
					DateTime dt;
					if (DateTime.TryParseExact(sc.Value, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out dt))
					{
						desc += "\n" + dt.ToLongDateString() + " " + dt.ToShortTimeString();
					}
				}
			}
			return desc;
		}
		/// <summary>
		/// The popup belongs to the parent and is fetched once, then cached.
		/// </summary>
		private Popup GetToolTip()
		{
			if (m_Tooltip == null)
				m_Tooltip = m_Parent.GetToolTip(m_Tooltip);

			return m_Tooltip;
		}
		/// <summary>
		/// With AutoReset false the timer fires once per start; Stop then Start resets the
		/// countdown, so each call gives a full 3000 ms.
		/// </summary>
		private void SetHideTimer()
		{

			if (m_TooltipHideTimer == null)
			{
				m_TooltipHideTimer = new System.Timers.Timer
				{
					AutoReset = false,
					Interval = 3000,
					Enabled = true
				};
				m_TooltipHideTimer.Elapsed += (object o, ElapsedEventArgs e) =>
				{
					// Elapsed runs on a thread-pool thread, so the close is marshalled to the
					// editor's UI thread before touching the Popup.
					view.SyntaxEditor.Dispatcher.Invoke(() =>
					{
						if (m_Tooltip != null)
							m_Tooltip.IsOpen = false;
					});
				};
			}

			m_TooltipHideTimer.Stop();
			m_TooltipHideTimer.Start();
		}
																								

		/// <summary>
		/// Returns the tags intersecting the specified text snapshot range collection.
		/// </summary>
		/// <param name="snapshotRanges">The text snapshot range collection.</param>
		/// <param name="parameter">The optional tagger-specific parameter.</param>
		/// <returns>An <see cref="T:System.Collections.Generic.IEnumerable`1" /> implementation.</returns>
		public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter) 
		{
			// The requested ranges are ignored; at most one range, for currentNode, is yielded.
			if (this.currentNode != null && m_Parent.Message != null)
			{
				CollapsedRegionTag collapsedAncestorNode = m_Parent.GetTagNode(this.currentNode);

				// Inside a collapsed region the highlight spans the region's replacement text
				// instead of the node's escaped value.
				int tokenLength = (collapsedAncestorNode == null ? this.currentNode.EscapedValue.Length : collapsedAncestorNode.ReplacementText.Length);
				int tokenStart = this.currentNode.Offset;
				// An empty node gets a two-character highlight starting one earlier: offset 10
				// gives start 9, length 2. At offset 0 the start stays 0.
				if (tokenLength == 0)
				{
					tokenLength = 2;
					if (tokenStart > 0)
						tokenStart--;
				}
				// The correction is taken at the current selection start, matching how
				// UpdateCurrentNode found the node.
				int tagLength = m_Parent.GetTagOffset(this.view.Selection.StartOffset);

				yield return new TagSnapshotRange<IClassificationTag>(
					new TextSnapshotRange(
						this.view.CurrentSnapshot,
					   TextRange.FromSpan(
						   tokenStart - tagLength,
							tokenLength)),
					new ClassificationTag(wordHighlightClassificationType));
			}


			yield break;
		}
		/// <summary>
		/// Unhooks every handler added in the constructor and releases references to the view,
		/// parent and message.
		/// </summary>
		public void Dispose()
		{
			this.view.SyntaxEditor.LostFocus -= this.OnEditorLostFocus;
			this.view.SyntaxEditor.DocumentTextChanged -= this.OnEditorTextChanged;
			this.view.SyntaxEditor.GotFocus -= this.OnEditorGotFocus;
			this.view.SyntaxEditor.MouseMove -= this.OnEditorMouseMove;
			this.view.SyntaxEditor.MouseLeave -= this.OnEditorMouseLeave;

			if (this.view != null)
			{
				this.view.SelectionChanged -= OnViewSelectionChanged;
				this.view = null;
			}

			this.currentNode = null;
			this.HL7Info = null;
			this.currentMessage = null;
			m_Parent = null;
		}

	}
}

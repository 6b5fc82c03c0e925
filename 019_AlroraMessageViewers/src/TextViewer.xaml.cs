/*
 * Shows any message as editable or read-only text in a syntax editor. Very large content is folded
 * into short placeholders, and clicking one opens the full data in an external program. Setting
 * Message turns the value into text, serializing non-strings, runs Collapse, and pushes the result
 * into StringMessage for the editor to display. Edits to StringMessage flow back through
 * UnCollapse to rebuild Message, and the m_IsCollapsingMessage flag keeps that round trip from
 * looping. The mouse and text-change handlers read placeholders from the document's
 * replacementTags property to drive hover, click-to-open and edit blocking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Tagging;
using Alrora.Core;
using Alrora.Share;
using Microsoft.Win32;

namespace Alrora.MessageViewers
{
    /// <summary>Interaction logic for TextViewer.xaml</summary>
    public partial class TextViewer : IMessageViewer
    {
        #region Data

        /// <summary>
        /// Character count that controls folding. Messages shorter than this are left whole, and
        /// any single line segment longer than it is replaced.
        /// </summary>
        private const int CollapseThreshold = 20000;
        /// <summary>
        /// Placeholders made by the latest Collapse call, in creation order. UnCollapse and
        /// CalculateReplacementTags read them.
        /// </summary>
        private readonly List<CollapsedRegionTag> m_CollapsedRegions = new List<CollapsedRegionTag>();
        /// <summary>
        /// Set by Collapse and cleared by the StringMessage change callback or the Message setter.
        /// While it is set, the callback does not rebuild Message.
        /// </summary>
        private bool m_IsCollapsingMessage;
        public event EventHandler MessageChanged;
        /// <summary>
        /// The open search window, or null when none is open. The window's Closed handler resets
        /// it.
        /// </summary>
        private SyntaxEditorSearch m_SearchWindow;
        private List<Type> m_HandledTypes;
        #endregion //Data

        #region Construction
        public TextViewer()
        {
            InitializeComponent();
            this.DataContext = this;

            //Register a custom tagger provider to collapse message segments
            TextEditor.Document.Language.RegisterService(new TextViewTaggerProvider<CollapsedRegionTagger>(typeof (CollapsedRegionTagger)));
            
            //Enable hyperlink-click functionality
            TextEditor.MouseMove += (o, e) =>
                                        {
                                            List<CollapsedRegionTag> tags;
                                            // Hover tracking runs only when the document carries
                                            // placeholder tags. Otherwise the cursor override is
                                            // cleared.
                                            if (TextEditor.Document.Properties.TryGetValue("replacementTags", out tags))
                                            {
                                                // Clears every tag's hover flag first, so at most
                                                // one tag, the one under the pointer, ends up
                                                // marked.
                                                tags.ForEach(t => t.IsMouseOver = false);

                                                IHitTestResult hit = TextEditor.HitTest(e.GetPosition(TextEditor));
                                                int offset = hit.Offset + hit.Position.DisplayLine;
                                                // Picks the first tag whose span, from Offset to
                                                // Offset plus the placeholder length with both ends
                                                // included, holds the hit offset. Example: a tag at
                                                // 100 with a 40-character placeholder matches
                                                // offsets 100 through 140.
                                                CollapsedRegionTag tag = (from t in tags
                                                                          where t.Offset <= offset &&
                                                                                !(t.Offset + t.ReplacementText.Length < offset)
                                                                          select t).FirstOrDefault();
                                                if (tag != null && hit.Type == HitTestResultType.View)
                                                {
                                                    // Mouse.OverrideCursor applies to the whole
                                                    // application, which is why each branch that finds
                                                    // no tag resets it to null.
                                                    Mouse.OverrideCursor = Cursors.Hand;
                                                    tag.IsMouseOver = true;
                                                }
                                                else
                                                {
                                                    Mouse.OverrideCursor = null;
                                                }
                                            }
                                            else
                                            {
                                                Mouse.OverrideCursor = null;
                                            }
                                        };
            // A preview handler, so it sees the click before the editor's own mouse handling.
            // Marking the click handled stops that handling.
            TextEditor.PreviewMouseLeftButtonDown += (o, e) =>
                                                         {
                                                             List<CollapsedRegionTag> tags;
                                                             if (TextEditor.Document.Properties.TryGetValue("replacementTags",
                                                                                                            out tags))
                                                             {
                                                                 CollapsedRegionTag exportTag = tags.FirstOrDefault(t => t.IsMouseOver);
                                                                 if (exportTag != null)
                                                                 {
                                                                     // Opens the full original text behind the hovered
                                                                     // placeholder in an external program, by way of a
                                                                     // temporary file.
                                                                     ViewerHelpers.LaunchExternalViewer(exportTag.OriginalEncodedValue);
                                                                     e.Handled = true;
                                                                 }
                                                             }
                                                         };
            
        }

        public TextViewer(string message)
            : this()
        {
            Message = message;
        }

        #endregion //Construction

        #region IMessageViewer Members

        /// <summary>
        /// Returns a fresh, empty viewer. The factory uses this as the builder when an instance is
        /// registered as an external viewer.
        /// </summary>
        public System.Windows.FrameworkElement Create()
        {
            return new TextViewer();
        }

        public string AsString
        {
            // Gives the raw Message's ToString, not the collapsed text shown in the editor.
            get { return (Message == null) ? string.Empty : Message.ToString(); }
        }

        /// <summary>
        /// Returns msg with oversized content swapped for placeholders of the form {ID:Large Data
        /// (length): preview}, recording each one in m_CollapsedRegions. It scans by CRLF and
        /// replaces in place any segment longer than CollapseThreshold. If no segment was replaced
        /// and msg has at least CollapseThreshold characters, the whole message becomes one
        /// placeholder. Example: a 30000-character message made of 100-character lines becomes the
        /// single placeholder {0:Large Data (30000): ...}.
        /// </summary>
        public string Collapse(string msg)
        {
            // Always resets the region list and sets the flag, even when msg comes back unchanged.
            m_CollapsedRegions.Clear();
            m_IsCollapsingMessage = true;
            if (msg.Length < CollapseThreshold) return msg;
            var sb = new StringBuilder(msg);
            int replacementCount = 0;
            int prevEol = -1;
            while (true)
            {
                // Searches from one past the previous CRLF. The first pass starts at 0 because
                // prevEol begins at -1. After the first line, each measured segment therefore
                // starts at the previous line's LF character.
                int nextEol = sb.IndexOf("\r\n", prevEol = prevEol + 1, false);
                //No more EOLs found, break out
                if (nextEol < 0)
                {
                    //No single line exceeded the threshold, collapse the whole message
                    if (replacementCount == 0)
                    {
                        // Doubled braces are literal braces in string.Format. Line breaks become
                        // spaces before Truncate(20) forms the preview.
                        string replacementText = string.Format("{{{0}:Large Data ({1}): {2}}}", replacementCount, msg.Length, msg.Replace("\r", " ").Replace("\n", " ").Truncate(20));
                        m_CollapsedRegions.Add(new CollapsedRegionTag() { Mime = "Large Data", OriginalEncodedValue = msg, ReplacementText = replacementText, Offset = 0, ID = 0 });
                        return replacementText;
                    }
                    return sb.ToString();
                }

                //Char line exceeds threshold, replace it
                int charLineLength = nextEol - prevEol;
                // Example: a first line of 25000 characters gives prevEol 0, nextEol 25000 and
                // charLineLength 25000, so characters 0 to 24999 become placeholder 0 at offset 0.
                if (charLineLength > CollapseThreshold)
                {
                    string originalValue = sb.ToString(prevEol, charLineLength);
                    string replacementText = string.Format("{{{0}:Large Data ({1}): {2}}}", replacementCount, charLineLength, originalValue.Replace("\r", " ").Replace("\n", " ").Truncate(20));
                    m_CollapsedRegions.Add(new CollapsedRegionTag() { Mime = "Large Data", OriginalEncodedValue = originalValue, ReplacementText = replacementText, Offset = prevEol, ID = replacementCount++ });
                    sb.Remove(prevEol, charLineLength);
                    sb.Insert(prevEol, replacementText);
                    // The builder has shifted, so the scan moves to the end of the inserted
                    // placeholder, where the following CRLF now sits.
                    nextEol = prevEol + replacementText.Length;
                }

                prevEol = nextEol;
            }
        }

        /// <summary>The regions Collapse would fold in the message.</summary>
        public static List<CollapsedRegionTag> CalculateReplacementTags(string msg)
        {
            // Uses a throwaway viewer only to run Collapse and then copies its recorded regions,
            // so each call constructs a full control.
            var viewer = new TextViewer();
            viewer.Collapse(msg);
            return viewer.m_CollapsedRegions.ToList();
        }

        /// <summary>
        /// Rebuilds the original text from the displayed text by putting each recorded
        /// placeholder's original value back at its stored offset.
        /// </summary>
        private string UnCollapse(string msg)
        {
            string uncollapsedMessage;
            if (m_CollapsedRegions.Any())
            {
                var sb = new StringBuilder(msg);
                // Swaps each placeholder back for its original value in reverse ID order. With no
                // recorded regions, the text is returned as is.
                foreach (var tag in m_CollapsedRegions.OrderByDescending(c => c.ID))
                {
                    // Removes as many characters as the placeholder has at its recorded offset,
                    // then inserts the original in the same place.
                    sb.Remove(tag.Offset, tag.ReplacementText.Length);
                    sb.Insert(tag.Offset, tag.OriginalEncodedValue);
                }
                uncollapsedMessage = sb.ToString();
            }
            else
                uncollapsedMessage = msg;
            return uncollapsedMessage;
        }


        private void TxtEditor_DocumentTextChanging(object sender, EditorSnapshotChangingEventArgs e)
        {
            // Changes of type TextReplacement are always let through, ahead of the read-only
            // check.
            if (e.TextChange.Type.Key == "TextReplacement") return;
            if (IsReadOnly)
            {
                e.Cancel = true;
            }
            else
            {
                //Don't allow edits within collapse regions
                List<CollapsedRegionTag> tags;
                if (TextEditor.Document.Properties.TryGetValue("replacementTags", out tags))
                {
                    foreach (var tag in tags)
                    {
                        // Cancels when the selection's start or end lies within a placeholder's
                        // span, both ends included, where each position is the offset plus the
                        // line index. Example: with a tag at 50 and a 40-character placeholder, a
                        // selection starting at computed position 60 is blocked.
                        if (((TextEditor.ActiveView.Selection.StartOffset + TextEditor.ActiveView.Selection.StartPosition.Line >= tag.Offset) &&
                             (TextEditor.ActiveView.Selection.StartOffset + TextEditor.ActiveView.Selection.StartPosition.Line <= tag.Offset + tag.ReplacementText.Length)) ||
                            ((TextEditor.ActiveView.Selection.EndOffset + TextEditor.ActiveView.Selection.EndPosition.Line >= tag.Offset) &&
                             (TextEditor.ActiveView.Selection.EndOffset + TextEditor.ActiveView.Selection.EndPosition.Line <= tag.Offset + tag.ReplacementText.Length)))
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>Indicates whether the text editing control should be read-only or editable.</summary>
        public bool IsReadOnly
        {
            // Stored on the editor's document rather than in a field, so it follows the document
            // the editor currently holds.
            get { return TextEditor.Document.IsReadOnly; }
            set { TextEditor.Document.IsReadOnly = value; }
        }

        /// <summary>Identifies the <see cref="Message"/> dependency property.</summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(TextViewer), new UIPropertyMetadata(null, MessagePropertyChanged));

        ///<summary>The message to be viewed in encoded string format.</summary>
        public object Message
        {
            get { return this.GetValue(MessageProperty);}
            set {
                // The value is stored first, so the code below reads back the new object, and
                // MessageChanged fires through MessagePropertyChanged when the value differs.
                this.SetValue(MessageProperty, value);
                if (value == null)
                {
                    StringMessage = string.Empty;
                }
                else
                {
                    // Non-strings go through Serialization.Serialize(value, true). A blank result
                    // or an empty {} falls back to the object's ToString.
                    object msgValue = (value is string) ? value : Serialization.Serialize(value, true);
                    if (string.IsNullOrWhiteSpace(msgValue as string) || (msgValue.ToString() == "{}"))
                    {
                        // Message here is the value just stored above.
                        msgValue = Message.ToString();
                    }
                    // Collapse sets m_IsCollapsingMessage, so the StringMessage callback skips
                    // writing this value back; it is cleared here in case the text was unchanged
                    // and the callback did not run.
                    StringMessage = Collapse((string)msgValue);
                    m_IsCollapsingMessage = false;
                }
            }
        }

        /// <summary>Identifies the <see cref="ConversionError"/> dependency property.</summary>
        public static readonly DependencyProperty ConversionErrorProperty = DependencyProperty.Register("ConversionError", typeof(string), typeof(TextViewer),
            new PropertyMetadata(""));

        /// <summary>Occurs when a message conversion error occurs.</summary>
        public string ConversionError
        {
            get { return (string)this.GetValue(ConversionErrorProperty); }
            set { this.SetValue(ConversionErrorProperty, value); }
        }

        /// <summary>
        /// Change callback. Outside a Collapse round trip, new text from the editor is expanded
        /// with UnCollapse and assigned to Message, which collapses it again for display.
        /// </summary>
        public static readonly DependencyProperty StringMessageProperty = DependencyProperty.Register("StringMessage", typeof(string), typeof(TextViewer),
            new PropertyMetadata("", (o, args) =>
                                         {
                                             var tv = (o as TextViewer);
                                             if (tv == null) return;
                                             if (tv.m_IsCollapsingMessage)
                                             {
                                                 // A change caused by the Message setter is used up
                                                 // here, so it is not fed back into Message.
                                                 tv.m_IsCollapsingMessage = false;
                                             }
                                             else
                                                 tv.Message = tv.UnCollapse((string) args.NewValue);
                                         }));

        /// <summary>Gets or sets the string representation of the message.</summary>
        public string StringMessage
        {
            get { return (string)this.GetValue(StringMessageProperty); }
            set { this.SetValue(StringMessageProperty, value); }
        }

        private static void MessagePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TextViewer)sender).OnMessageChanged(e.NewValue);
        }

        protected virtual void OnMessageChanged(object message)
        {
            // Raised on each change of the Message dependency property, whatever set it.
            if (null != MessageChanged)
                MessageChanged(this, new EventArgs());
        }

        public void Dispose()
        {
        }

        private void ToggleSearchWindow(object sender, RoutedEventArgs e)
        {
            // Built on demand around this viewer's editor. The Closed handler clears the field, so
            // the next toggle builds a new window rather than reusing a closed one.
            if (m_SearchWindow == null)
            {
                m_SearchWindow = new SyntaxEditorSearch(TextEditor);
                m_SearchWindow.Closed += (oCl, eCl) => m_SearchWindow = null;
            }
            // Toggling closes the window instead of hiding it, so each reopening starts a new one.
            if (m_SearchWindow.IsVisible)
                m_SearchWindow.Close();
            else
                m_SearchWindow.Show();
        }

        private void SyntaxEditorCommandStrokes(object sender, KeyEventArgs e)
        {
            // Ctrl+F with either Ctrl key toggles the search window. The key press is then marked
            // handled so the editor does not act on it.
            if (e.Key == Key.F && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ToggleSearchWindow(null, null);
                e.Handled = true; //handled
            }
        }

        public List<Type> HandledTypes
        {
            get
            {
                // Claims plain strings; the list is built once on first read.
                return m_HandledTypes ??
                       (m_HandledTypes = new List<Type> { typeof(string) });
            }
        }

        public bool IsViewerForString(string message)
        {
            // Never claims strings by content, so the factory's content check passes over this
            // viewer.
            return false;
        }

        public IMessageViewer SynchronizeSelectionWith { get; set; }
        public object CompareTo { get; set; }

        #endregion


    }
}

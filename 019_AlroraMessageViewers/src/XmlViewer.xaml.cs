/*
 * A WPF control that shows a message (a string, XmlDocument or XDocument) as indented XML text in
 * a SyntaxEditor, and writes the user's edits back into that message. Setting Message formats the
 * content into StringMessage through ReplaceLargeText. That step swaps the body of any line over
 * 5000 characters for a short marker. It keeps the marker tags in m_Replacements and in the editor
 * document's "replacementTags" property. The mouse handlers read those tags to show a hand cursor
 * and open the original value externally, and the text-changed handler restores the originals with
 * RemoveReplacements before reparsing. Holding Ctrl while moving the mouse reparses the editor
 * text to show the XPath under the pointer, and changes are reported through PropertyChanged and
 * MessageChanged.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora;
using Alrora.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;

namespace Alrora.MessageViewers
{
    public partial class XMLViewer : UserControl, IMessageViewer, INotifyPropertyChanged
    {
        //dependency property to hold the current message
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(XMLViewer), new UIPropertyMetadata(null, new PropertyChangedCallback(MessagePropertyChanged)));

        /// <summary>
        /// Wires the tagger and the editor's mouse and text events; every handler reads the tags
        /// that ReplaceLargeText stores under the "replacementTags" key.
        /// </summary>
        public XMLViewer()
        {
            InitializeComponent();
            // Bindings on this control resolve against its own properties, which raise
            // PropertyChanged when they change.
            DataContext = this;

            // Set before any message is assigned, so the message constructor formats string
            // messages by default.
            FormatMessage = true;

            //Register the tagger for the replacement tags
            XMLEditor.Document.Language.RegisterService(new TextViewTaggerProvider<CollapsedRegionTagger>(typeof(CollapsedRegionTagger)));

            //Handle mouse moving over the text editor so that if the mouse is over a replaced region we can see it
            XMLEditor.MouseMove += delegate (object o, MouseEventArgs e)
            {
                List<CollapsedRegionTag> replacementTags;

                IHitTestResult hitResult = XMLEditor.HitTest(e.GetPosition(XMLEditor));
                // The display line number is added to the editor offset, the same adjustment
                // XMLEditor_DocumentTextChanging makes to selection offsets, before comparing with
                // tag offsets computed from the formatted text.
                int offset = hitResult.Offset + hitResult.Position.DisplayLine;

                if (XMLEditor.Document.Properties.TryGetValue("replacementTags", out replacementTags))
                {
                    // Every flag is cleared first, so at most one tag, the first match, is marked
                    // as hovered; the click handler relies on that flag.
                    replacementTags.ForEach(t => t.IsMouseOver = false);
                    // Both ends are inclusive: a tag at offset 100 with 60 characters of
                    // replacement text matches offsets 100 through 160.
                    var tag = replacementTags.FirstOrDefault(t => t.Offset <= offset && t.Offset + t.ReplacementText.Length >= offset);
                    if (tag != null && hitResult.Type == HitTestResultType.Text)
                    {
                        // OverrideCursor applies to the whole application, so it is reset to null
                        // in every branch where no marker is under the pointer.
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

                //Check if we should show x-paths
                if ((Mouse.OverrideCursor == null) &&
                    (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                    XDocument xDoc;
                    try
                    {
                        // The editor text is reparsed on every Ctrl mouse move; SetLineInfo is
                        // needed so GetElements can read line and column through IXmlLineInfo.
                        xDoc = System.Xml.Linq.XDocument.Parse(XMLEditor.Text, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
                    }
                    catch (XmlException)
                    {
                        // Text that is not well-formed XML clears the path and ends the handler.
                        CurrentXPath = "";
                        return;
                    }

                    // The search starts at the root's children, so the root element itself never
                    // yields a path.
                    string xpath = GetElements(xDoc.Root, hitResult);

                    if (!string.IsNullOrEmpty(xpath))
                    {
                        CurrentXPath = xpath;
                        // Clearing the path below does not hide the panel; only
                        // Image_MouseLeftButtonDown sets it back to Collapsed.
                        XPathVisibility = Visibility.Visible;
                    }
                    else
                    {
                        CurrentXPath = "";
                    }
                }
            };
            //Open the replaced text in an external viewer
            XMLEditor.PreviewMouseLeftButtonDown += delegate (object o, MouseButtonEventArgs e)
            {
                List<CollapsedRegionTag> tags;

                if (XMLEditor.Document.Properties.TryGetValue("replacementTags", out tags))
                {
                    // Uses the IsMouseOver flag set by the MouseMove handler instead of
                    // hit-testing again.
                    var tag = tags.FirstOrDefault(t => t.IsMouseOver);
                    if (tag != null)
                    {
                        ViewerHelpers.LaunchExternalViewer(tag.OriginalEncodedValue);
                        // Marking the preview event handled stops the editor from also processing
                        // this click.
                        e.Handled = true;
                    }
                }
            };

            XMLEditor.DocumentTextChanged += (a, e) =>
            {
                if (e.TextChange.Type.Key == "TextReplacement") return;
                // Markers are turned back into their original values, so the message receives the
                // full content rather than the shortened view.
                var finalText = RemoveReplacements(e.NewSnapshot.Text);
                //Do parsing
                if (Message is string)
                {
                    // Assigning through the Message setter formats the string again and rebuilds
                    // StringMessage and the replacement tags.
                    Message = finalText;
                    ParseError = string.Empty;
                }
                else if (Message is XmlDocument)
                {
                    var xml = Message as XmlDocument;
                    try
                    {
                        // The XmlDocument is reloaded in place, so the property value keeps the
                        // same reference and no change callback fires; MessageChanged is therefore
                        // raised explicitly, even after a parse failure.
                        xml.LoadXml(finalText);
                        ParseError = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        ParseError = ex.Message;
                    }
                    MessageChanged?.Invoke(this, new EventArgs());
                }
                else if (Message is XDocument)
                {
                    var xml = Message as XDocument;
                    try
                    {
                        // A new XDocument goes through the setter, which regenerates StringMessage
                        // and fires the change callback; when parsing fails, Message keeps the
                        // previous document.
                        Message = XDocument.Parse(finalText);
                        ParseError = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        ParseError = ex.Message;
                    }
                }
            };
        }

        /// <summary>
        /// Chains to the default constructor so the handlers and FormatMessage are in place before
        /// the message is applied.
        /// </summary>
        public XMLViewer(object message)
            : this()
        {
            Message = message;
        }

        /// <summary>
        /// Checks to see if the hit region is part of the element or any attributes of the element
        /// </summary>
        private string GetElements(XElement element, IHitTestResult hitResult)
        {
            // A depth-first, document-order walk over descendants; the first element whose start
            // line equals the hit line wins.
            var elements = element.Elements();
            foreach (XElement e in elements)
            {
                var lineInfo = e as IXmlLineInfo;
                if (lineInfo.HasLineInfo())
                {
                    // Only the line is compared, so when several elements start on one line, the
                    // first in document order is returned.
                    if (lineInfo.LineNumber == hitResult.Position.DisplayLine)
                    {
                        foreach (var att in e.Attributes())
                        {
                            var attInfo = att as IXmlLineInfo;
                            // An attribute matches when the column falls within its name; an
                            // attribute at position 10 named "id" matches columns 10 through 12.
                            if (attInfo.LinePosition <= hitResult.Position.DisplayCharacter &&
                                attInfo.LinePosition + att.Name.LocalName.Length >= hitResult.Position.DisplayCharacter)
                                return att.GetAbsoluteXPath();
                        }

                        // With no attribute name under the pointer, the element's own path is
                        // returned.
                        return e.GetAbsoluteXPath();
                    }
                }

                // Elements on other lines are searched through their children before moving to the
                // next sibling.
                var xpath = GetElements(e, hitResult);
                if (!string.IsNullOrEmpty(xpath)) return xpath;
            }

            // An empty result means nothing matched, which the caller treats as no path.
            return string.Empty;
        }

        //our create function just returns a default instance of our viewer
        public FrameworkElement Create()
        {
            // Returns a fresh viewer with no message rather than this instance.
            return new XMLViewer();
        }


        /// <summary>
        /// Returns a string representation of the viewer content.
        /// </summary>
        public string AsString
        {
            get
            {
                // A string message is returned as it is.
                if (Message == null) return string.Empty;

                var plainString = Message as string;
                if (plainString != null) return plainString;

                var messageString = Message as XmlDocument;
                // OuterXml gives the document without indentation.
                if (messageString != null) return messageString.OuterXml;

                var xDocString = Message as XDocument;
                // DisableFormatting keeps the XDocument output unindented, matching the
                // XmlDocument branch.
                if (xDocString != null) return xDocString.ToString(SaveOptions.DisableFormatting);

                // Any other non-null type yields the literal text "Unknown".
                return "Unknown";
            }
        }

        #region Properties

        /// <summary>
        /// how we expose our message - just a typical property wrapper around the dependency property
        /// </summary>
        public object Message
        {
            get { return GetValue(MessageProperty); }
            set
            {
                var messageString = value as string;
                if (messageString != null)
                {
                    // Empty strings, or any string when FormatMessage is false, are shown verbatim
                    // with no large-text replacement.
                    if (FormatMessage && messageString.Length > 0)
                    {
                        try
                        {
                            // PreserveWhitespace keeps the existing whitespace nodes, and a null
                            // XmlResolver stops external resources such as DTDs from being
                            // resolved.
                            var xmlDoc = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};
                            xmlDoc.Load(new StringReader(messageString));

                            StringMessage = ReplaceLargeText(FormatXmlNode(xmlDoc));
                        }
                        catch (Exception ex)
                        {
                            // On a parse failure the error text and the raw message are shown,
                            // without passing through ReplaceLargeText.
                            StringMessage = string.Format("Couldn't parse message: {0}\n\n{1}", ex.Message, messageString);
                        }
                    }
                    else
                    {
                        StringMessage = messageString;
                    }
                    
                }
                else
                {
                    var xmlDoc = value as XmlDocument;
                    if (xmlDoc != null)
                    {
                        StringMessage = ReplaceLargeText(FormatXmlNode(xmlDoc));
                    }
                    else
                    {
                        var xDoc = value as XDocument;
                        if (xDoc != null)
                        {
                            // XDocument.ToString indents by default; a null value or any other
                            // type leaves StringMessage unchanged.
                            StringMessage = ReplaceLargeText(xDoc.ToString());
                        }
                    }
                }

                // The value is stored unless it is a string equal to the current Message, so
                // identical string assignments raise no change.
                if (messageString == null || Message == null || !Equals(messageString, Message))
                    SetValue(MessageProperty, value);
            }
        }

        /// <summary>
        /// Read only by the Message setter, and only for string messages.
        /// </summary>
        public bool FormatMessage { get; set; }

        //and of course the string version of the message
        string m_StringMessage;

        public string StringMessage
        {
            get { return m_StringMessage; }
            set
            {
                // PropertyChanged is raised only when the text actually changes.
                if (m_StringMessage != value)
                {
                    m_StringMessage = value;
                    OnPropertyChanged("StringMessage");
                }
            }
        }

        string m_ParseError;

        public string ParseError
        {
            get { return m_ParseError; }
            set
            {
                // Unlike StringMessage, this raises PropertyChanged on every set, even when the
                // value is the same.
                m_ParseError = value;
                OnPropertyChanged ("ParseError");
            }
        }

        /// <summary>
        /// Writes the node as indented text
        /// </summary>
        static string FormatXmlNode(XmlNode node)
        {
            var stringWriter = new StringWriter();
            // Two-space indentation; WriteTo on an XmlDocument writes the whole document,
            // including any declaration.
            var xmlTextWriter = new XmlTextWriter(stringWriter) {Formatting = Formatting.Indented, Indentation = 2};
            node.WriteTo(xmlTextWriter);
            return stringWriter.GetStringBuilder().ToString();

        }
        #endregion

        /// <summary>
        /// Called by WPF when the dependency property value changes; it forwards to the instance
        /// method.
        /// </summary>
        private static void MessagePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (XMLViewer)sender;
            viewer.OnMessageChanged(e.NewValue);
        }

        /// <summary>
        /// Raises MessageChanged; the new value is passed in but not used here.
        /// </summary>
        protected virtual void OnMessageChanged(object message)
        {
            MessageChanged?.Invoke(this, new EventArgs());
        }

        #region IMessageViewer Members

        public bool IsReadOnly
        {
            // Delegated to the editor document; XMLEditor_DocumentTextChanging also cancels edits
            // while this is true.
            get { return XMLEditor.Document.IsReadOnly; }
            set { XMLEditor.Document.IsReadOnly = value; }
        }

        [field: NonSerializedAttribute()]
        public event EventHandler MessageChanged;

        public void Dispose()
        {
            // Clears the reference to the editor; nothing else is released here.
            XMLEditor = null;
        }
        #endregion

        #region XML Formatting

        /// <summary>
        /// Cancels edits in read-only mode, and any edit whose selection start or end lies inside a
        /// marker's range, so markers cannot be partly edited.
        /// </summary>
        private void XMLEditor_DocumentTextChanging(object sender, EditorSnapshotChangingEventArgs e)
        {
            if (e.TextChange.Type.Key == "TextReplacement") return;
            if (IsReadOnly)
            {
                e.Cancel = true;
                return;
            }
            List<CollapsedRegionTag> replacementTags;

            if (XMLEditor.Document.Properties.TryGetValue("replacementTags", out replacementTags))
            {
                foreach (CollapsedRegionTag tag in replacementTags)
                {
                    // The edit is cancelled unless both the start and the end fall outside
                    // [Offset, Offset + ReplacementText.Length], with the line number added as in
                    // the MouseMove handler.
                    if (!((XMLEditor.ActiveView.Selection.StartOffset + XMLEditor.ActiveView.Selection.StartPosition.Line < tag.Offset || XMLEditor.ActiveView.Selection.StartOffset + XMLEditor.ActiveView.Selection.StartPosition.Line > tag.Offset + tag.ReplacementText.Length)
                    && (XMLEditor.ActiveView.Selection.EndOffset + XMLEditor.ActiveView.Selection.EndPosition.Line < tag.Offset || XMLEditor.ActiveView.Selection.EndOffset + XMLEditor.ActiveView.Selection.EndPosition.Line > tag.Offset + tag.ReplacementText.Length)))
                    {
                        e.Cancel = true;
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Each marker contains its unique ID, so a plain text Replace finds the right marker even
        /// after edits have shifted positions; markers are processed from the highest offset down.
        /// </summary>
        private string RemoveReplacements(string text)
        {
            if (m_Replacements != null)
                foreach (var replacement in m_Replacements.OrderByDescending(t => t.Offset))
                {
                    text = text.Replace(replacement.ReplacementText, replacement.OriginalEncodedValue);
                }
            return text;
        }

        /// <summary>
        /// Replaces the content of any line longer than 5000 characters with a short hand version
        /// </summary>
        private string ReplaceLargeText(string text)
        {
            // Worked example: a region at offset 10 of length 6000 becomes an 80-character marker,
            // so tempOffset is 6000 and finalOffset is 80; the next region at original offset 7000
            // then moves to 7000 + 80 - 6000 = 1080.
            var sb = new StringBuilder(text);
            m_Replacements = CalculateReplacementTags(text);
            if (sb.Length > 0)
            {
                int tempOffset = 0;
                int finalOffset = 0;
                foreach (var replacement in m_Replacements.OrderBy(t => t.Offset))
                {
                    // Shifts the tag's offset from the original text into the rewritten text by
                    // the total size change of earlier replacements.
                    replacement.Offset += (finalOffset - tempOffset);
                    sb.Remove(replacement.Offset, replacement.OriginalValueLength);
                    var originalEncoded = replacement.OriginalEncodedValue.Truncate(53, true);
                    // Line breaks are removed from the preview so the marker stays on one line.
                    originalEncoded = originalEncoded.Replace("\r", "").Replace("\n", "");

                    // The marker carries the ID, the Mime label, the original length and a
                    // preview, inside the ﴾ ﴿ brackets that RemoveReplacements searches for as
                    // whole text.
                    replacement.ReplacementText = string.Format("﴾{0}:{1} {2}: {3}﴿",
                        replacement.ID, replacement.Mime, replacement.OriginalValueLength,
                        originalEncoded);
                    sb.Insert(replacement.Offset, replacement.ReplacementText);

                    tempOffset += replacement.OriginalValueLength;
                    finalOffset += replacement.ReplacementText.Length;

                }

                // The tags are published only for non-empty text; empty text leaves the previously
                // stored tags in the document properties.
                if (!XMLEditor.Document.Properties.ContainsKey("replacementTags"))
                    XMLEditor.Document.Properties.Add("replacementTags", m_Replacements);
                else XMLEditor.Document.Properties["replacementTags"] = m_Replacements;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Tags from the last ReplaceLargeText call, with offsets into the rewritten text.
        /// </summary>
        List<CollapsedRegionTag> m_Replacements;

        /// <summary>
        /// Finds lines over 5000 characters and records the span between the first '&gt;' and the
        /// last '&lt;', the content of an element that sits on its own line.
        /// </summary>
        private List<CollapsedRegionTag> CalculateReplacementTags(string msg)
        {
            var replacements = new List<CollapsedRegionTag>();
            int id = 0;
            int offset = 0;
            //Only replace tags that are on their own lines.  
            //Don't replace attributes or other values.
            string[] lines = msg.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Length > 5000)
                {
                    int start = line.IndexOf('>') + 1;
                    int end = line.LastIndexOf('<');
                    // A line with no '>', or with no '<' after it, is left unchanged.
                    if (start > 0 && end > start)
                    {
                        string replaced = line.Substring(start, end - start);
                        replacements.Add(new CollapsedRegionTag()
                        {
                            Mime = "Large Data",
                            OriginalEncodedValue = replaced,
                            OriginalValueLength = end - start,
                            Offset = offset + start,
                            ID = id++,
                        });
                    }


                }
                // Adds 2 for the "\r\n" separator removed by Split; text with only "\n" line
                // breaks is treated as one line.
                offset += line.Length + 2;
            }

            return replacements;
        }

        private void ToggleSearchWindow(object sender, RoutedEventArgs e)
        {
            // Created on first use; the Closed handler clears the field, so the next toggle
            // creates a new window.
            if (searchWindow == null)
            {
                searchWindow = new SyntaxEditorSearch(XMLEditor);
                searchWindow.Closed += (oCl, eCl) => searchWindow = null;
            }

            if (searchWindow.IsVisible) searchWindow.Close();
            else searchWindow.Show();
        }

        private void SyntaxEditorCommandStrokes(object sender, KeyEventArgs e)
        {
            // Ctrl+F toggles the search window and is marked handled so the editor does not
            // process the key.
            if (e.Key == Key.F && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ToggleSearchWindow(null, null);
                e.Handled = true;
            }
        }

        #endregion

        SyntaxEditorSearch searchWindow = null;


        List<Type> m_HandledTypes;

        public List<Type> HandledTypes
        {
            get
            {
                // Built once on first access and then reused.
                return m_HandledTypes ?? (m_HandledTypes = new List<Type>(new Type[]
                                                                             {
                                                                                 typeof (XmlDocument),
                                                                                 typeof (string)
                                                                             }));
            }
        }


        /// <summary>
        /// Reads only the first node, so a string that starts as XML but is malformed later still
        /// returns true.
        /// </summary>
        public bool IsViewerForString(string message)
        {
            try
            {
                // If we can convert the string into an XML stream, then this is a valid type for us
                if (message.Length > 0)
                {
                    //See if the given string is a valid XML doc
                    var read = XmlReader.Create(new StringReader(message));
                    if (read.Read()) return true;
                }
            }
            catch
            {
            }
            // Empty input, or any exception (including from a null message), returns false.
            return false;
        }

        IMessageViewer m_SynchronizeSelectionWith;

        public IMessageViewer SynchronizeSelectionWith
        {
            get { return m_SynchronizeSelectionWith; }
            set { m_SynchronizeSelectionWith = value; }
        }

        object m_CompareTo;

        public object CompareTo
        {
            get { return m_CompareTo; }
            set { m_CompareTo = value; }
        }
        #region CurrentXPath Property

        /// <summary>
        /// Collapsed at start; Ctrl-hover over a matched node shows it, and the image click hides
        /// it.
        /// </summary>
        private Visibility m_XPathVisibility = Visibility.Collapsed;

        public Visibility XPathVisibility
        {
            get { return m_XPathVisibility; }
            set
            {
                if (m_XPathVisibility != value)
                {
                    m_XPathVisibility = value;
                    OnPropertyChanged("XPathVisibility");
                }
            }
        }

        private string m_CurrentXPath;

        public string CurrentXPath
        {
            get { return m_CurrentXPath; }
            set
            {
                if (m_CurrentXPath != value)
                {
                    m_CurrentXPath = value;
                    OnPropertyChanged("CurrentXPath");
                }
            }
        }

        #endregion

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The only place the XPath panel is hidden again.
            XPathVisibility = Visibility.Collapsed;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Virtual, so a derived class can intercept every notification raised by the string
        /// overload.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        #endregion
    }
}

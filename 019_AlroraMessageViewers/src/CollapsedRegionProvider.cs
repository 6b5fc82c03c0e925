/*
 * Replaces over-long stretches of a message with short marker text for display in a SyntaxEditor,
 * and restores them later. Collapse clears the region list and records, for each replaced stretch,
 * its marker, offset, ID and original value; Inflate uses those records to put the originals back.
 * While the text is shown, editor handlers block edits that touch a marker, find the markers again
 * after each change, show a hand cursor over a marker and send a clicked marker's original value
 * to an external viewer. Subclasses override Collapse, Inflate and the mouse handlers for specific
 * formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    public class CollapsedRegionProvider
    {
        private static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger("CollapsedRegionProvider");
        private readonly int m_CollapseThreshold;
        private readonly SyntaxEditor m_SyntaxEditor;
        public const string BlockStartChar = "﴾";
        public const string BlockEndChar = "﴿";
        
        private List<CollapsedRegion> m_CollapsedRegions;

        public CollapsedRegionProvider(int collapseThreshold, SyntaxEditor syntaxEditor)
        {
            m_SyntaxEditor = syntaxEditor;
            m_CollapseThreshold = collapseThreshold;
            // Without an editor no handlers are attached, but Collapse and Inflate still work on
            // plain text.
            if (syntaxEditor != null) WireEvents();
        }

        private void WireEvents()
        {
            m_SyntaxEditor.MouseMove += SyntaxEditor_MouseMove;
            m_SyntaxEditor.PreviewMouseDown += SyntaxEditor_PreviewMouseDown;
            m_SyntaxEditor.DocumentTextChanging += SyntaxEditor_OnDocumentTextChanging;
            m_SyntaxEditor.DocumentTextChanged += SyntaxEditor_OnDocumentTextChanged;
            m_SyntaxEditor.MouseLeave += SyntaxEditor_OnMouseLeave;
        }

        public virtual void SyntaxEditor_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the hand cursor MouseMove may have set; the override applies to the whole
            // application.
            Mouse.OverrideCursor = null;
        }


        public virtual void SyntaxEditor_OnDocumentTextChanging(object sender, EditorSnapshotChangingEventArgs e)
        {
            // Changes whose type key is "TextReplacement" pass through; any other change is
            // cancelled below if the selection's start or end lies inside a marker.
            if (!CollapsedRegions.Any() || e.TextChange.Type.Key == "TextReplacement") return;

            foreach (var collapsedRegion in CollapsedRegions)
            {
                // Both ends are inclusive: for a marker at 10 of length 30, a selection end at 10
                // or at 40 cancels the change.
                if ((m_SyntaxEditor.ActiveView.Selection.StartOffset >= collapsedRegion.TagOffset &&
                     m_SyntaxEditor.ActiveView.Selection.StartOffset <= collapsedRegion.TagOffset + collapsedRegion.ReplacementText.Length)
                    ||
                    m_SyntaxEditor.ActiveView.Selection.EndOffset >= collapsedRegion.TagOffset &&
                    m_SyntaxEditor.ActiveView.Selection.EndOffset <= collapsedRegion.TagOffset + collapsedRegion.ReplacementText.Length
                    )
                {
                    e.Cancel = true;
                    return;
                }
            }

        }


        public virtual void SyntaxEditor_OnDocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
            // Markers are found again by their content, in ID order, and each search starts one
            // past the previous match, so two identical markers map to two positions.
            if (!CollapsedRegions.Any() || e.TextChange.Type.Key == "TextReplacement") return;

            //Update the offset positions on the collapsedRegions
            var lastOffsetCheckedToAvoidDups = 0;
            var message = m_SyntaxEditor.ActiveView.CurrentSnapshot.GetText(LineTerminator.Newline);
            foreach (var collapsedRegion in (CollapsedRegions.OrderBy(r => r.ID).ToList()))
            {
                var replaceOffset = message.IndexOf(collapsedRegion.ReplacementText, lastOffsetCheckedToAvoidDups, StringComparison.Ordinal);
                // A marker that is no longer in the text means the user deleted it, so its region
                // is dropped.
                if (replaceOffset < 0)
                {
                    //It must've been removed by the user
                    CollapsedRegions.Remove(collapsedRegion);
                }

                collapsedRegion.TagOffset = replaceOffset;

                lastOffsetCheckedToAvoidDups = replaceOffset + 1;
            }
        }

        public virtual void SyntaxEditor_PreviewMouseDown(object sender, MouseEventArgs e)
        {
            // Acts only on a region that MouseMove flagged as under the pointer; marking the event
            // handled keeps the editor from also processing the click.
            if (!CollapsedRegions.Any()) return;

            var region = CollapsedRegions.FirstOrDefault(t => t.IsMouseOver);
            if (region == null) return;

            ViewerHelpers.LaunchExternalViewer(GetValueForExternalViewer(region.OriginalValue.Trim()));
            e.Handled = true;
        }


        /// <summary>
        /// Lets subclasses reshape the value before it goes to the external viewer; here it is
        /// returned as is.
        /// </summary>
        public virtual string GetValueForExternalViewer(string s)
        {
            return s;
        }

        public virtual void SyntaxEditor_MouseMove(object sender, MouseEventArgs e)
        {
            var hitTest = m_SyntaxEditor.HitTest(e.GetPosition(m_SyntaxEditor));


            if (!CollapsedRegions.Any())
            {
                Mouse.OverrideCursor = null;
                return;
            }

            // Every region is unflagged first. Then the first region whose span, end included,
            // holds the hit offset is flagged, but only when the hit lands on a collapsed region.
            CollapsedRegions.ForEach(t=>t.IsMouseOver = false);

            var region = CollapsedRegions.FirstOrDefault(t =>
                t.TagOffset <= hitTest.Offset && t.TagOffset + t.ReplacementText.Length >= hitTest.Offset);

            if (region != null && hitTest.Type == HitTestResultType.CollapsedRegion)
            {
                Mouse.OverrideCursor = Cursors.Hand;
                region.IsMouseOver = true;
            }
            else Mouse.OverrideCursor = null;
        }

        public int CollapseThreshold
        {
            get { return m_CollapseThreshold; }
        }

        public List<CollapsedRegion>CollapsedRegions
        {
            get { return m_CollapsedRegions ?? (m_CollapsedRegions = new List<CollapsedRegion>()); }
        }

        public virtual StringBuilder Collapse(StringBuilder message, object state)
        {
            CollapsedRegions.Clear();
            // A message shorter than the threshold comes back unchanged, with an empty region
            // list.
            if (message.Length < CollapseThreshold) return message;

            // Dropping every \n leaves \r as the only line separator that CollapseByLine looks
            // for.
            message = message.Replace("\n", "");

            return CollapseByLine(message, state);
        }


        /// <summary>
        /// Walks the text line by line; each line ends at the next \r or at the end of the text. A
        /// line longer than the threshold is replaced in place by a marker. If a `": "` sequence is
        /// found near the line start and a closing quote near its end, only the quoted value is
        /// replaced, not the whole line.
        /// </summary>
        private StringBuilder CollapseByLine(StringBuilder message, object state)
        {
            try
            {
                var id = 0;
                var lastIndex = -1;
                int currentIndex;
                do
                {
                    currentIndex = message.IndexOf("\r", ++lastIndex, true);
                    if (currentIndex < 0) currentIndex = message.Length; //End of the line

                    var length = currentIndex - lastIndex;

                    if (length > CollapseThreshold)
                    {
                        //Detect base64...skip to the value
                        var keyTextPosition = message.IndexOf("\": \"", lastIndex, 100, true);
                        if (keyTextPosition > 0)
                        {
                            //Now try to find the closing "
                            var testPosition = message.LastIndexOf("\"", currentIndex, 100, true);

                            //We found the data value!

                            if (testPosition > 0)
                            {
                                // Skips the four characters of `": "`. With the key found at 7,
                                // the value starts at 11 and runs up to the last quote.
                                lastIndex = keyTextPosition + 4;
                                var len = testPosition - lastIndex;
                                if (len > 0) length = len;
                            }
                        }

                        var origStr = message.ToString(lastIndex, length);
                        var mime = GetMimeTypeFromStringData(origStr);

                        // Example for a 250-character value: block start, the ID, the MIME type,
                        // (250), the Truncate preview at 20, then block end.
                        var replaceText = string.Format("{0}{1}:{2} ({3}): {4}{5}", BlockStartChar, id, mime, length, origStr.Truncate(20, true), BlockEndChar);
                        // Adds through the field directly; Collapse has already created the list
                        // by calling CollapsedRegions.Clear().
                        m_CollapsedRegions.Add(new CollapsedRegion { Mime = mime, OriginalValue = origStr, ReplacementText = replaceText, TagOffset = lastIndex, ID = id++ });

                        // lastIndex stays at the marker's start, so the next pass resumes one
                        // character later in the shortened text.
                        message.Remove(lastIndex, length);
                        message.Insert(lastIndex, replaceText);
                    }
                    else
                    {
                        // A short line is skipped whole, and the next pass steps over its \r.
                        lastIndex = currentIndex;
                    }
                } while (currentIndex >= 0 && lastIndex < message.Length);

                return message;
            }
            catch (Exception x)
            {
                // On failure, the partly collapsed text is returned and the regions recorded so
                // far are kept.
                Logger.ErrorFormat(5801, "Unexpected error in CollapseByLine {0}", x.GetExceptionChain(false));
                return message;
            }
        }

        /// <summary>
        /// Restores regions from the highest ID down. IDs grow from left to right, so restoring the
        /// rightmost first keeps the TagOffsets of earlier markers valid.
        /// </summary>
        public virtual StringBuilder Inflate(StringBuilder message, object state)
        {

            if (!CollapsedRegions.Any()) return message;

            message.Replace("\n", "");
            //Inflate path value in rev order because this modifies the actual message
            //Everything shifts when a cregion is inflated
            foreach (var collapsedRegion in CollapsedRegions.OrderByDescending(c => c.ID))
            {
                message.Remove(collapsedRegion.TagOffset, collapsedRegion.ReplacementText.Length);
                message.Insert(collapsedRegion.TagOffset, collapsedRegion.OriginalValue);
            }

            return message;
        }

        /// <summary>
        /// Tries the text as base64 and detects the type from the decoded bytes. Text that is not
        /// valid base64 makes the decode throw, and detection then runs on the string itself.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public static string GetMimeTypeFromStringData(string data)
        {
            //See if it's actually base64 encoded
            try
            {
                var bin = Convert.FromBase64String(data);
                return MimeType.GetMimeFromBytes(bin);
            }
            catch
            {
                return MimeType.GetMimeFromBytes(data);
            }
        }
    }

}

/*
 * Turns a text value into display text in which the regions found by
 * TextViewer.CalculateReplacementTags are swapped for short marker strings, and turns it back
 * again. Convert keeps the editor and the tag list in fields, and ConvertBack reuses that list, so
 * it only undoes the markers from the most recent Convert call. The tag list is also stored on the
 * editor's document.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace Alrora.MessageViewers
{
    public class TxtMessageToStringMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        #region Local

        /// <summary>
        /// Kept across calls: if a later Convert passes no SyntaxEditor, the one from an earlier
        /// call is still updated.
        /// </summary>
        SyntaxEditor m_SyntaxEditor;
        /// <summary>
        /// Tags from the latest Convert, each with its Offset rewritten to its position in the
        /// converted text.
        /// </summary>
        List<CollapsedRegionTag> m_Replacements;

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first binding value is the text and the second is the editor.
            object txt = value[0];
            object editor = value[1];

            if (editor is SyntaxEditor)
                m_SyntaxEditor = (SyntaxEditor)editor;

            if (txt is string)
            {
                string path = (string)txt;
                System.Text.StringBuilder stringBuilder = new StringBuilder(path);

                m_Replacements = TextViewer.CalculateReplacementTags(path);

                if (stringBuilder.Length>0)
                {
                    int curReplacementOffset = 0;
                    int origReplacementOffset = 0;
                    // Tags are applied in ascending offset order so that the size change from
                    // earlier edits can be carried into later offsets.
                    foreach (CollapsedRegionTag replacementVal in m_Replacements.OrderBy(t => t.Offset))
                    {
                        // Shifts the offset by the replacement length inserted minus the original
                        // length removed so far. For example, a 5-character span at offset 10
                        // replaced by 30 characters moves a tag at 20 to 45.
                        replacementVal.Offset = replacementVal.Offset + (origReplacementOffset - curReplacementOffset);
                        stringBuilder.Remove(replacementVal.Offset, replacementVal.OriginalValueLength);

                        string collapsedPreview = replacementVal.OriginalEncodedValue.Truncate(53, true);
                        // Line breaks are removed so the marker stays on one line.
                        collapsedPreview = collapsedPreview.Replace("\r", "").Replace("\n", "");
                        
                        replacementVal.ReplacementText = string.Format("﴾{0}:Collapsed Line {1}: {2}﴿", replacementVal.ID, replacementVal.OriginalValueLength, collapsedPreview);
                        stringBuilder.Insert(replacementVal.Offset, replacementVal.ReplacementText);
                        curReplacementOffset = curReplacementOffset + replacementVal.OriginalValueLength;
                        origReplacementOffset = origReplacementOffset + replacementVal.ReplacementText.Length;
                    }
                    // Update the collapsed regions on the Syntax Editor we need to use this list to expand and collapse items.
                    if (m_SyntaxEditor != null)
                    {
                        if (!m_SyntaxEditor.Document.Properties.ContainsKey("replacementTags"))
                            m_SyntaxEditor.Document.Properties.Add("replacementTags", m_Replacements);
                        else m_SyntaxEditor.Document.Properties["replacementTags"] =  m_Replacements;
                    }
                 }

                return stringBuilder.ToString();
             }
            // Any value that is not a string gives empty display text.
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string t = value.ToString();

            
            if (m_Replacements !=null)
            {
                // Each marker's text is replaced everywhere it occurs, so text that happens to
                // match a marker is restored as well.
                foreach (CollapsedRegionTag replacementVal in m_Replacements.OrderByDescending(tag => tag.Offset))
                {
                    t = t.Replace(replacementVal.ReplacementText, replacementVal.OriginalEncodedValue);
                }
            }

            // The editor binding gets null back.
            return new object[] { t, null };
        }
        #endregion
    }
}

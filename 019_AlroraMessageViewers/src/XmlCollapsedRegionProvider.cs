/*
 * Collapses long XML node values by rewriting the XmlDocument passed as state, serializing it
 * (indented if requested), and then finding each marker in the resulting text to set its offset.
 * The passed document itself is changed. Each region keeps the node's OuterXml as its original
 * value, which the base Inflate puts back at the marker.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    public class XmlCollapsedRegionProvider : CollapsedRegionProvider
    {
        public XmlCollapsedRegionProvider(int collapseThreshold, ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor) : base(collapseThreshold, syntaxEditor)
        {
        }

        public bool FormatXml { get; set; }

        public override StringBuilder Collapse(StringBuilder message, object state)
        {
            CollapsedRegions.Clear();

            var doc = state as XmlDocument;
            if (doc == null)
                throw new Exception("The state parameter must contain the associated XmlDocument message object.");

            var id = 1;

            //First make all replacements in node values
            IterateThroughAllNodes(doc, node =>
            {
                
                var val = node.Value;
                // Element nodes have a null Value and are skipped. The threshold is checked on the
                // untrimmed value, but the reported length comes from the trimmed one.
                if (val == null || val.Length < CollapseThreshold) return;
                
                var valTrimmed = val.Trim();
                if (valTrimmed.Length == 0) return;

                var mime = GetMimeTypeFromStringData(valTrimmed);
                // Newlines and the characters &, < and > become spaces. This lets the marker be
                // written out unescaped and found verbatim in the serialized text; newlines would
                // be stripped later anyway.
                var preview = valTrimmed.Truncate(20, true).Replace('\n', ' ').Replace('&', ' ').Replace('<', ' ').Replace('>', ' ');
                var replaceText = string.Format("{0}{1}:{2} {3}: {4}{5}", BlockStartChar, id, mime, valTrimmed.Length, preview, BlockEndChar);
                // TagOffset stays 0 until the marker is found after serialization.
                var region = new CollapsedRegion { ReplacementText = replaceText, OriginalValue = node.OuterXml, Mime = mime, ID = id++, TagOffset = 0};
                CollapsedRegions.Add(region);
                node.Value = replaceText;

            });

            //Write out the modified document
          
            if (FormatXml)
            {
                var writer = new System.IO.StringWriter();
                var xmlWriter = new System.Xml.XmlTextWriter(writer)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 2
                };

                doc.WriteTo(xmlWriter);
                message = writer.GetStringBuilder();
            }
            else message = new StringBuilder(doc.OuterXml);
            
            // Offsets are taken after \n removal, matching the base provider's convention.
            message = message.Replace("\n", "");

            //clean the node replaced texts to derive the actual offset to be used on for the collapsedregion
            var strlastOffsetCheckedToAvoidDups = 0;
            foreach (var collapsedRegion in  CollapsedRegions.OrderBy(r=>r.ID).ToList())
            {
                // IDs follow document order, so each search starts one past the previous match. A
                // marker that is not found keeps offset 0 and leaves the start position unchanged.
                var replaceOffset = message.IndexOf(collapsedRegion.ReplacementText, strlastOffsetCheckedToAvoidDups, false);

                if (replaceOffset >= 0)
                {
                    collapsedRegion.TagOffset = replaceOffset;               
             
                    strlastOffsetCheckedToAvoidDups = replaceOffset + 1;
                }

            }

            return message;
        }

        /// <summary>
        /// Visits nodes depth first, each parent before its children, starting from the document's
        /// child nodes. Attributes are not child nodes, so attribute values are never collapsed.
        /// </summary>
        public void IterateThroughAllNodes(XmlDocument doc, Action<XmlNode> elementVisitor)
        {
            if (doc == null || elementVisitor == null) return;
            
            foreach (XmlNode node in doc.ChildNodes)
            {
                doIterateNode(node, elementVisitor);
            }
        }

        private void doIterateNode(XmlNode node, Action<XmlNode> elementVisitor)
        {
            elementVisitor(node);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                doIterateNode(childNode, elementVisitor);
            }
        }

        public override string GetValueForExternalViewer(string s)
        {
            return s;
        }
    }
}

/*
 * Collapses the values of parsed HL7 nodes whose escaped text is longer than the threshold, using
 * each node's Offset in the message text. The parsed HL7Message must come as state, and its
 * offsets must match the text passed in. Inflate writes each node's escaped value back over its
 * marker. Its MouseMove override does nothing, so no region gets flagged under the pointer and the
 * base click handler, which acts only on flagged regions, has nothing to open.
 */
using System;
using System.Linq;
using System.Text;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    public class HL7CollapsedRegionProvider : CollapsedRegionProvider
    {
        public HL7CollapsedRegionProvider(int collapseThreshold, ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor) : base(collapseThreshold, syntaxEditor)
        {
     
        }

        
        public override void SyntaxEditor_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            //Don't highlight
        }

        
        public override StringBuilder Collapse(StringBuilder message, object state)
        {
            CollapsedRegions.Clear();
            ViewerHelpers.TrimEnd(message);
            var hl7Msg = state as HL7Message;
            if (state is HL7Message == false)
                throw new Exception("The state parameter must contain the associated HL7 message object.");

            var id = 1;

            // Running total of how much shorter the text has become. A 500-character value at 100
            // replaced by a 40-character marker makes it 460, so a node at Offset 800 is then
            // edited at 340. This relies on nodes arriving in ascending text order.
            var processedNodeOffset = 0;
            foreach (var segment in hl7Msg.Segments)
            {

                foreach (var node in segment.AllNodes.Where(n => n.EscapedValue.Length > CollapseThreshold))
                {
                    // MIME detection uses the unescaped Value, while the length, preview and
                    // removed span use EscapedValue, which is what the text holds.
                    var mime = GetMimeTypeFromStringData(node.Value);
                    var replaceText = string.Format("{0}{1}:{2} {3}: {4}{5}", BlockStartChar, id, mime, node.EscapedValue.Length, node.EscapedValue.Truncate(20, true), BlockEndChar);
                    var region = new CollapsedRegion { Node = node, ReplacementText = replaceText, OriginalValue = node.Value, 
                                                       Path = node.Path, Mime = mime, ID = id++};
                    region.TagOffset = node.Offset - processedNodeOffset;

                    message.Remove(node.Offset - processedNodeOffset, node.EscapedValue.Length);
                    message.Insert(node.Offset - processedNodeOffset, region.ReplacementText);

                    //We must compensate for any text difference between the orig node value and the collapsed value to support subsequent node replacement
                    processedNodeOffset = (processedNodeOffset + node.EscapedValue.Length) - region.ReplacementText.Length;

                    CollapsedRegions.Add(region);
                }
            }

            return message;
        }

        public override StringBuilder Inflate(StringBuilder message, object state)
        {
            if (!CollapsedRegions.Any()) return message;
          
            //Inflate the nodes in descending order because this modifies the orig message
            //so previous offsets are useless
            foreach (var collapsedRegion in CollapsedRegions.OrderByDescending(c => c.ID))
            {
                message.Remove(collapsedRegion.TagOffset, collapsedRegion.ReplacementText.Length);
                // The escaped form goes back rather than OriginalValue, since OriginalValue holds
                // the unescaped value.
                message.Insert(collapsedRegion.TagOffset, collapsedRegion.Node.EscapedValue);
            }

            return message;
        }
    }
}

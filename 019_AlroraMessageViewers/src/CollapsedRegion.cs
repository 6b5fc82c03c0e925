/*
 * Holds one collapsed stretch of message text: the marker text shown in its place, where that
 * marker starts, and the value it hides.
 */
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    public class CollapsedRegion
    {
        public string Mime { get; set; }
        public HL7Path Path { get; set; }
        public HL7Subcomponent Node { get; set; }
        public string ReplacementText { get; set; }
        public bool IsMouseOver { get; set; }
        public int ID { get; set; }

        public int TagOffset { get; set; }
        public string OriginalValue { get; set; }
    }

}

/*
 * Holds the data for one collapsible region of an HL7 message: a MIME string, the path and
 * subcomponent it refers to, the replacement text, a mouse-over flag, an identifier and a tag
 * offset.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Every property is a plain read/write wrapper with no validation or change notification.
    /// Setting a value does not refresh any editor view by itself, and nothing here keeps Path,
    /// Node and TagOffset consistent with each other.
    /// </summary>
    public class Hl7CollapsedRegion
    {
        private string m_Mime;
        private HL7Path m_Path;
        private HL7Subcomponent m_Node;
        private string m_ReplacementText;
        private bool m_IsMouseOver;
        private int m_Id;
        private int m_TagOffset;

        public string Mime
        {
            get { return m_Mime; }
            set { m_Mime = value; }
        }

        public HL7Path Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        public HL7Subcomponent Node
        {
            get { return m_Node; }
            set { m_Node = value; }
        }

        public string ReplacementText
        {
            get { return m_ReplacementText; }
            set { m_ReplacementText = value; }
        }

        public bool IsMouseOver
        {
            get { return m_IsMouseOver; }
            set { m_IsMouseOver = value; }
        }

        public int ID
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public int TagOffset
        {
            get { return m_TagOffset; }
            set { m_TagOffset = value; }
        }
    }
}

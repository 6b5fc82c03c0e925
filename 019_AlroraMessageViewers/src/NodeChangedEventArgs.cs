/*
 * Event data that carries the subcomponent a node change refers to; it is set in the constructor
 * and is read-only afterward.
 */
using System;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    public class NodeChangedEventArgs : EventArgs
    {
        HL7Subcomponent m_NewNode;

        public NodeChangedEventArgs(HL7Subcomponent newNode)
        {
            NewNode = newNode;
        }

        public HL7Subcomponent NewNode
        {
            get { return m_NewNode; }
            private set { m_NewNode = value; }
        }
    }
}

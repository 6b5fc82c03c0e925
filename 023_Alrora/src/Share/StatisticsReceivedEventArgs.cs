/*
 * Event data carrying operational status either as raw bytes or as an object. Each constructor
 * sets one of the two properties and leaves the other at its default of null.
 */
using System;

namespace Alrora.Share
{
    public class StatisticsReceivedEventArgs : EventArgs
    {
        public StatisticsReceivedEventArgs(byte[] opStatusBytes)
        {
            OpStatusBytes = opStatusBytes;
        }

        public StatisticsReceivedEventArgs(OperationalStatus opStatus)
        {
            OpStatus = opStatus;
        }

        public byte[] OpStatusBytes { get; private set; }

        public OperationalStatus OpStatus { get; private set; }
    }
}

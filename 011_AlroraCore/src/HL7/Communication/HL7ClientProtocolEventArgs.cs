using System;
using System.Linq;

namespace Alrora.Core.HL7.Communication
{
    #region HL7ClientProtocolEventArgs

    ///<summary>
    /// Event args for HL7 client logging events
    ///</summary>
    public class HL7ClientProtocolEventArgs : EventArgs
    {
        private HL7Client client;
        private string message;
        private byte[] data;
        private int length;
        private HL7ClientLogEventType eventType;

        /// <summary>
        /// Only the client is fixed here. Message, data and length stay unset until Set is called.
        /// </summary>
        public HL7ClientProtocolEventArgs( HL7Client hL7Client )
        {
            this.Client = hL7Client;
        }

        #region properties
        /// <summary>
        /// The HL7 Client involved in the logging event
        /// </summary>
        public HL7Client Client
        {
            get { return client; }
            private set { client = value; }
        }


        /// <summary>
        /// The log message
        /// </summary>
        public string Message
        {
            get { return message; }
            private set { message = value; }
        }

        /// <summary>
        /// The data parsed
        /// </summary>
        public byte[] Data
        {
            get { return data; }
            private set { data = value; }
        }

        /// <summary>
        /// The length of data to parse from the buffer
        /// </summary>
        public int Length
        {
            get { return length; }
            private set { length = value; }
        }

        public void Set( string message )
        {
            // A text-only event carries null data and a length of zero.
            this.Set( message, null, 0 );
        }


        /// <summary>
        /// All three values are replaced together, so nothing from an earlier call remains.
        /// </summary>
        public void Set( string message, byte[] data, int length )
        {
            this.Data = data;
            this.Message = message;
            this.Length = length;
        }

        public HL7ClientLogEventType EventType
        {
            get { return eventType; }
            // Only code in this assembly can set the event type.
            internal set { eventType = value; }
        }
        #endregion
    }
    #endregion
}

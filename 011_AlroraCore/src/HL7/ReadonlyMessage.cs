using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 message without persistence support, read-only. Just holder for data
    /// </summary>
    public class ReadonlyMessage : IMessage, IMessageData
    {
        /// <summary>
        /// Create readonly message
        /// </summary>
        /// <param name="message">Message text</param>
        public ReadonlyMessage(string message)
        {
            // SetData below does nothing, so this text stays for the object's whole life.
            Data = message;
        }

        /// <summary>
        /// Message have not been modified
        /// </summary>
        public bool Modified
        {
            get { return false; }
        }

        /// <summary>
        /// Message text
        /// </summary>
        public string Data
        {
            get; private set;
        }

        /// <summary>
        /// Raw contents of the message
        /// </summary>
        public byte[] RawData
        {
            get
            {
                // ASCII encoding turns every non-ASCII character into '?', so the byte count
                // always equals Size.
                return Encoding.ASCII.GetBytes(Data);
            }
        }

        /// <summary>
        /// Message position
        /// </summary>
        public long Position
        {
            get { return 0; }
        }

        /// <summary>
        /// Message size in chars
        /// </summary>
        public int Size
        {
            // Counts UTF-16 chars of the text, not bytes.
            get { return Data.Length; }
        }

        /// <summary>
        /// Set message data
        /// </summary>
        /// <param name="value">Data</param>
        public void SetData(string value)
        {
        }

        /// <summary>
        /// Data source
        /// </summary>
        public StreamSource Source
        {
            get { return StreamSource.Empty; }
        }
    }
}

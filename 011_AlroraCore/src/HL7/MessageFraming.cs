using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alrora.Core
{
    /// <summary>
    /// How messages are framed in a stream or on the wire: the bytes before a message
    /// (StartFrameBytes, then StartMessageBytes which already belong to the message), the bytes
    /// after it, the text encoding and any replacements applied to the decoded text.
    /// </summary>
    public class MessageFraming
    {
        private static readonly byte[] NoBytes = new byte[0];

        /// <summary>
        /// MLLP framing: VT before the message, FS CR after it. Sources scan this framing for the
        /// MSH start of each message.
        /// </summary>
        public static MessageFraming Default
        {
            get
            {
                return new MessageFraming
                {
                    StartFrameBytes = new byte[] { 0x0b },
                    EndFrameBytes = new byte[] { 0x1c, 0x0d },
                    IsDefaultFraming = true
                };
            }
        }

        /// <summary>The framings a source tries, in turn, when it is opened without one</summary>
        public static IList<MessageFraming> CommonFramings
        {
            get
            {
                return new List<MessageFraming>
                {
                    new MessageFraming { StartFrameBytes = new byte[] { 0x0b }, EndFrameBytes = new byte[] { 0x1c, 0x0d }, IsAutoOpen = true },
                    Default
                };
            }
        }

        public MessageFraming()
        {
            Encoding = Encoding.GetEncoding(28591);
            StartFrameBytes = NoBytes;
            EndFrameBytes = NoBytes;
            StartMessageBytes = NoBytes;
        }

        public Encoding Encoding { get; set; }

        public byte[] StartFrameBytes { get; set; }

        public byte[] EndFrameBytes { get; set; }

        /// <summary>Bytes that open a message and are part of it</summary>
        public byte[] StartMessageBytes { get; set; }

        /// <summary>Everything before the message body: StartFrameBytes followed by StartMessageBytes</summary>
        public byte[] Preamble
        {
            get { return StartFrameBytes.Concat(StartMessageBytes).ToArray(); }
        }

        public List<StringReplacement> StringReplacement { get; set; }

        /// <summary>True when a source may try this framing on its own</summary>
        public bool IsAutoOpen { get; set; }

        public bool IsDefaultFraming { get; set; }
    }
}

using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// Framing settings of a device (start/end frame characters and the text encoding), stored
    /// with the device configuration; GetMessageFraming gives the framing the HL7 client and file
    /// writer use.
    /// </summary>
    [DataContract(IsReference = true)]
    public class HL7MessageFraming : NotifyBase
    {
        private string _startFrame = "\x0b";
        private string _endFrame = "\x1c\x0d";
        private int _messageEncodingCodePage = 28591;

        [DataMember]
        public string StartFrame
        {
            get { return _startFrame; }
            set { if (_startFrame != value) { _startFrame = value; RaisePropertyChanged("StartFrame"); } }
        }

        [DataMember]
        public string EndFrame
        {
            get { return _endFrame; }
            set { if (_endFrame != value) { _endFrame = value; RaisePropertyChanged("EndFrame"); } }
        }

        [DataMember]
        public int MessageEncodingCodePage
        {
            get { return _messageEncodingCodePage; }
            set { if (_messageEncodingCodePage != value) { _messageEncodingCodePage = value; RaisePropertyChanged("MessageEncodingCodePage"); } }
        }

        public Encoding Encoding
        {
            get { return Encoding.GetEncoding(MessageEncodingCodePage); }
        }

        public MessageFraming GetMessageFraming()
        {
            var encoding = Encoding;
            return new MessageFraming
            {
                Encoding = encoding,
                StartFrameBytes = encoding.GetBytes(StartFrame ?? string.Empty),
                EndFrameBytes = encoding.GetBytes(EndFrame ?? string.Empty)
            };
        }
    }
}

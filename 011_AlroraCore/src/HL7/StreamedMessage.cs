using System.Text;
using Alrora.Core.Internal.MessageReader;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 message with streaming support
    /// </summary>
    public class StreamedMessage : IMessage, IMessageData
    {
        /// <summary>
        /// Null only when the message was built from text; the stream constructor substitutes
        /// StreamSource.Empty for a null source.
        /// </summary>
        private readonly IStreamedMessageSource _source;
        /// <summary>
        /// Null means unmodified, and the text is then read from the source on every access.
        /// Non-null means an in-memory change.
        /// </summary>
        private string _data;
        private int _size;

        /// <summary>
        /// Create new message
        /// </summary>
        /// <param name="value">Message text</param>
        public StreamedMessage(string value)
        {
            _data = value;
        }

        /// <summary>
        /// Create new persisted message
        /// </summary>
        /// <param name="source">Soure</param>
        /// <param name="position">Data position in bytes</param>
        /// <param name="size">Data size in bytes</param>
        public StreamedMessage(IStreamedMessageSource source, long position, int size)
        {
            Position = position;
            _size = size;
            // This constructor never sets _data, so the message starts unmodified.
            _source = source ?? StreamSource.Empty;
        }

        /// <summary>
        /// Persistency state of message data
        /// </summary>
        internal DataContentState ContentState
        {
            get;
            set;
        }

        /// <summary>
        /// Source for the message
        /// </summary>
        public IMessageSource Source
        {
            get { return _source as IMessageSource; }
        }

        /// <summary>
        /// Set message data
        /// </summary>
        /// <param name="value">Data</param>
        public void SetData(string value)
        {
            // Skips the source read when the same text is set again. A null value always falls
            // through and clears the change.
            if(_data == value && value != null)
            {
                return;
            }

            var current = _source != null ? _source.GetMessageData(this) : string.Empty;
            // Text equal to what the source holds resets the message to unmodified instead of
            // keeping a copy.
            _data = current == value ? null : value;
        }

        /// <summary>
        /// Message text
        /// </summary>
        public string Data
        {
            get 
            {
                var d = _data;
                if(d == null)
                {
                    if(_source == null)
                    {
                        return string.Empty;
                    }
                    // from IO
                    d = _source.GetMessageData(this);
                }

                return d; 
            }
        }

        /// <summary>
        /// Raw message data
        /// </summary>
        public byte[] RawData
        {
            get
            {
                if(_source != null)
                {
                    if(_data == null)
                    {
                        return _source.GetRawMessageData(this);
                    }
                    // Modified text is encoded with the source framing's encoding, so it matches
                    // the bytes the source returns.
                    return _source.Framing.Encoding.GetBytes(_data);
                }

                return Encoding.Default.GetBytes(_data ?? string.Empty);
            }
        }

        /// <summary>
        /// True if the message data have been changed
        /// </summary>
        public bool Modified
        {
            get
            {
                return _data != null;
            }
        }

        /// <summary>
        /// Message size on chars
        /// </summary>
        public int Size
        { 
            get
            {
                if(_data == null)
                {
                    // Unmodified messages report the size given at construction.
                    return _size;
                }

                return _data.Length;
            }
            internal set
            {
                _size = value;
            }
        }

        /// <summary>
        /// Position of message in the stream, bytes
        /// </summary>
        public long Position
        {
            get; internal set;
        }
    }
}

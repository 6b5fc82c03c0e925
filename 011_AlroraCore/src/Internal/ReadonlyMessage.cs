using System.Text;
using Alrora.Core.Internal.MessageReader;

namespace Alrora.Core.Internal
{
    /// <summary>
    ///     An immutable version of a message.  Once a message has been finalized,
    ///     wrap it up in one of these to prevent future modifications.
    /// </summary>
    public class ReadonlyMessage : IMessage, IMessageData
    {
        private byte[] _bData;
        private string _sData;

        public ReadonlyMessage(byte[] data, Encoding encoding)
        {
            Encoding = encoding;
            _bData = data;
        }

        public ReadonlyMessage(string message)
        {
            _sData = message;
        }

        public Encoding Encoding { get; set; }

        public bool Modified
        {
            get { return false; }
        }

        /// <summary>
        /// When no encoding is set, data is converted as ASCII and the result is cached, so a later
        /// change of Encoding has no effect.
        /// </summary>
        public string Data
        {
            get
            {
                if (_sData != null)
                    return _sData;
                if (_bData != null)
                {
                    var encoding = Encoding ?? Encoding.ASCII;
                    _sData = encoding.GetString(_bData);
                }
                return _sData;
            }
        }

        public byte[] RawData
        {
            get
            {
                if (_bData != null)
                    return _bData;
                if (_sData != null)
                {
                    var encoding = Encoding ?? Encoding.ASCII;
                    _bData = encoding.GetBytes(_sData);
                }
                return _bData;
            }
        }

        public long Position
        {
            get { return 0; }
        }

        /// <summary>
        /// For a message built from bytes, this counts decoded characters, not bytes.
        /// </summary>
        public int Size
        {
            get { return Data.Length; }
        }

        public void SetData(string value) { }

        /// <summary>
        ///     Gets the stream from which this message was created.
        /// </summary>
        public IMessageSource Source
        {
            get { return null;}    
        }
    }
}

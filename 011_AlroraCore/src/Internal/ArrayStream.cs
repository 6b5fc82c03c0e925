using System;
using System.IO;
using System.Reflection;

namespace Alrora.Core.Internal
{
    /// <summary>
    /// This is a forward-only buffered reader over a Stream that allows peeking ahead through the
    /// indexer. When the buffer is refilled, the last _readBehindSize consumed bytes are kept so
    /// that small negative offsets still work.
    /// </summary>
    public class ArrayStream
    {
        private readonly Stream _stream;
        private readonly byte[] _buffer;
        private readonly int _readBehindSize;

        private int _readBehindBytesAvailable, _length, _index = -1;
        private bool _done;

        public ArrayStream(Stream stream, int bufferSize, int readBehindSize)
        {
            _stream = stream;
            _buffer = new byte[bufferSize];
            _readBehindSize = readBehindSize;
        }

        public Stream Stream { get { return _stream; } }

        /// <summary>
        /// This is the absolute stream offset of the current byte: the stream position minus the
        /// bytes still buffered ahead of _index.
        /// </summary>
        public long Position { get { return _stream.Position - (_length - _index); } }

        public int ReadBehindBytesAvailable { get { return _readBehindBytesAvailable; } }

        [Obfuscation(Feature = "control flow", Exclude = true)]
        public bool Move(int count)
        {
            // The method advances only when the target byte is present, refilling once if needed,
            // and returns false at end of data.
            if (_index + count < _length)
            {
                _index += count;
                return true;
            }
            if (!_done)
            {
                Read();
                if (_index + count < _length)
                {
                    _index += count;
                    return true;
                }
            }
            return false;
        }

        [Obfuscation(Feature = "control flow", Exclude = true)]
        public int ReadNext()
        {
            if (++_index < _length)
                return _buffer[_index];
            if (!_done)
            {
                Read();
                if (_index < _length)
                    return _buffer[_index];
            }
            return -1;
        }

        [Obfuscation(Feature = "control flow", Exclude = true)]
        public int this[int offset]
        {
            get
            {
                // Offsets beyond the buffer trigger one refill, and data past the end reads as -1.
                int absoluteIndex = _index + offset;
                if (absoluteIndex < 0)
                    throw new IndexOutOfRangeException(string.Format("offset={0}, index={1}", offset, absoluteIndex));
                if (absoluteIndex < _length)
                    return _buffer[absoluteIndex];
                if (!_done)
                {
                    Read();
                    absoluteIndex = _index + offset;
                    if (absoluteIndex < _length)
                        return _buffer[absoluteIndex];
                }
                return -1;
            }
        }

        /// <summary>
        /// _index starts out at -1.
        /// Read() could only be called when the message's last character's message(CR or LF) uses the entire buffer's length
        /// to set our indexer or when the ArrayStream is first created.
        /// </summary>
        [Obfuscation(Feature = "msil encryption", Exclude = false)]
        [Obfuscation(Feature = "control flow", Exclude = true)]
        private void Read()
        {
            // if '_index' is greater than 0
            // and there is not enough data to read into the buffer, we need to copy over some 
            // that's already into the buffer into new space.
            if (_index > 0)
            {
                // we've already consumed these characters, so go back 
                int bytesLength = _length - _index;
                int readBehind = Math.Min(_index, _readBehindSize);
                // The kept region is the read-behind bytes plus the unconsumed tail. For example,
                // with a buffer of 100, _index 95 and read-behind 10, bytes 85 to 99 move to 0 to
                // 14 and _index becomes 10.
                int nextIndex = readBehind + bytesLength;
                // copy the reminaing bytes into the buffer starting before the index and ending after the definition of 'readBehindSize'
                Buffer.BlockCopy(_buffer, _index - readBehind, _buffer, 0, nextIndex);
                _readBehindBytesAvailable = readBehind;
                
                // let's read the stream into the buffer regarled the 'readBehindBytesAvailable'
                int bytesRead = _stream.Read(_buffer, nextIndex, _buffer.Length - nextIndex);
                // A short read marks the end of the stream, so no further refills are tried.
                _done = bytesRead < (_buffer.Length - nextIndex);
                _index = readBehind;
                _length = bytesRead + nextIndex;
            }
            else // we read from the beginning of the buffer to the end
            {
                int bytesRead = _stream.Read(_buffer, 0, _buffer.Length);
                _done = bytesRead < _buffer.Length;
                _length = bytesRead;
            }
    }
    }
}

using Alrora.Core;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Writes framed messages into one open file at a time, counting them until the file is closed
    /// and renamed with that count.
    /// </summary>
    public class FileContext
    {
        const int bufferSize = 32768;
        readonly Core.Buffer<byte> buffer = new Core.Buffer<byte>();

        int messageFileNumber;

        /// <summary>
        /// Gets / sets the directory where files are written/read  from.
        /// </summary>
        public string ProcessingDirectory { get; set; }
        /// <summary>
        /// Gets the active file path.
        /// </summary>
        public string CurrentFilePath { get; set; }
        /// <summary>
        /// Gets the number of messages written to the current file.
        /// </summary>
        public int MessageCount { get; private set; }
        /// <summary>
        /// Gets / sets the template standard for file names.
        /// </summary>
        public string FileNameTemplate { get; set; }
        /// <summary>
        /// Gets / sets a value indicating whether to name the file with the rename delegate instead of a time stamp.
        /// </summary>
        public bool UseFileTemplate { get; set; }
        /// <summary>
        /// Gets /sets a delegate to name the file when using the file name template.
        /// </summary>
        public Func<IMessageContext, string> RenameFileMethod { get; set; }

        public FileStream CurrentFileStream { get; private set; }
        public FileInfo FileInfo { get; private set; }

        /// <summary>
        /// Write a message to the named file.
        /// </summary>
        public async Task WriteMessageAsync(byte[] startFrame, byte[] endFrame, Encoding encoding, IMessageContext context, bool overwriteExisting)
        {
            ReOpenFile(context);

            // Truncating drops any earlier messages, so MessageCount starts again from zero.
            if (overwriteExisting && this.CurrentFileStream.Length > 0)
            {
                this.CurrentFileStream.SetLength(0);
                this.MessageCount = 0;
            }

            if (startFrame.Length > 0)
                await this.CurrentFileStream.WriteAsync(startFrame, 0, startFrame.Length).ConfigureAwait(false);

            buffer.Length = 0;
            buffer.EnsureSpaceAvailable(bufferSize);
            var text = context.ToString();
            // Leaves room for the frame lengths in the 32768-byte buffer, and chunks by the most
            // characters that can fit it, so GetBytes never overruns the array.
            var maxChars = (buffer.SpaceAvailable - startFrame.Length - endFrame.Length) / encoding.GetMaxByteCount(1);
            for (int i = 0; i < text.Length; i += maxChars)
            {
                var count = Math.Min(maxChars, text.Length - i);
                var byteCount = encoding.GetBytes(text, i, count, buffer.Array, buffer.Length);
                buffer.Length += byteCount;
                // Each chunk is written and the buffer reset straight away, so buffer.Length is
                // always zero before the next GetBytes.
                await this.CurrentFileStream.WriteAsync(buffer.Array, 0, buffer.Length).ConfigureAwait(false);
                buffer.Length = 0;
            }

            if (endFrame.Length > 0)
                await this.CurrentFileStream.WriteAsync(endFrame, 0, endFrame.Length).ConfigureAwait(false);

            // Counted only after both frames and the body have been written; an exception partway
            // leaves the count unchanged.
            this.MessageCount++;
        }
        public void ReOpenFile(string path)
        {
            if (this.CurrentFileStream != null)
                try
                {
                    this.CloseStream(false);
                }
                catch
                {
                    // Closing a file that is already deleted.. just reopen it and carry again with our lives..
                }
            // A closed file is named "<path>-<count>.cur"; for example "x_5.cur-3.cur" goes back
            // to "x_5.cur" with MessageCount 3.
            var pos = path.LastIndexOf('-');
            if (pos > 0)
            {
                var lastPart = path.Substring(0, pos);
                var count = path.Substring(pos + 1).Replace(".cur", "");
                int val;
                // If the suffix does not parse, the file is still renamed but MessageCount stays
                // as CloseStream(false) left it, which is zero.
                if (int.TryParse(count, out val))
                    MessageCount = val;
                File.Move(path, lastPart);
                path = lastPart;
            }
            CurrentFilePath = path;
            // FileShare.ReadWrite lets other readers see the file while it is written; seeking to
            // the end appends instead of overwriting.
            this.CurrentFileStream = new FileStream(CurrentFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite, bufferSize, true);
            this.CurrentFileStream.Seek(0, SeekOrigin.End);
            FileInfo = new FileInfo(this.CurrentFilePath);
        }
        void ReOpenFile(IMessageContext context)
        {
            // Opens a new file only when none is open, so later messages go into the same file
            // until CloseStream.
            if (this.CurrentFileStream == null)
            {
                CurrentFilePath = GetCurrentFilePath(context);
                this.CurrentFileStream = new FileStream(CurrentFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite, bufferSize, true);
                this.CurrentFileStream.Seek(0, SeekOrigin.End);
                FileInfo = new FileInfo(this.CurrentFilePath);
            }
        }

        public void CloseStream(bool writeMessageCount)
        {
            if (this.CurrentFileStream != null)
            {
                var stream = this.CurrentFileStream;
                stream.Close();
                this.CurrentFileStream = null;
                // The rename happens after Close, because an open stream would block the move.
                if (writeMessageCount)
                {
                    var name = this.CurrentFilePath + string.Format("-{0}.cur", this.MessageCount);
                    File.Move(this.CurrentFilePath, name);
                }
            }
            // Reset even when no stream was open, so the next file starts counting from zero.
            this.MessageCount = 0;
        }
        string GetCurrentFilePath(IMessageContext context)
        {
            string fileName;
            if (UseFileTemplate)
                fileName = RenameFileMethod(context);
            else
                fileName = string.Format("cnxn_{0}", DateTime.Now.ToString("yyyyMMddHHmmssfff"));

            // Tries 11 names; only ids from messageFileNumber change between tries, so a positive
            // MessageId that already exists fails all 11 tries.
            for (int i = 10; i >= 0; i--)
            {
                var id = context.MessageId > 0 ? context.MessageId.ToString(System.Globalization.CultureInfo.InvariantCulture) : (++messageFileNumber).ToString(System.Globalization.CultureInfo.InvariantCulture);
                var mainFileName = string.Format("{0}_{1}.cur", fileName, id);
                var checkPath = System.IO.Path.Combine(ProcessingDirectory, mainFileName);
                if (!File.Exists(checkPath))
                    return checkPath;
            }
            throw new Exception(string.Format("Cannot create unique filename, {0}", fileName));
        }

    }
}

/*
 * Turns a file or stream into one or more StreamSource objects, unpacking GZip, BZip2 and ZIP
 * content into temporary files. SourceFactory.Open tries its static reader list in order, first
 * among readers whose extension string contains the file's extension and then among all readers,
 * and hands the stream to the first whose IsMatch accepts it. Every IsMatch moves the stream
 * position, so Open rewinds before calling Load. The Load methods are iterators, so extraction and
 * progress callbacks run only as the caller enumerates the result.
 */
using Alrora.Core;
using Ionic.BZip2;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
namespace Alrora.Share {
public class SourceFactory
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; ZipSource then treats an
        /// encrypted entry as unreadable instead of asking for a password.
        /// </summary>
        private IPasswordProvider mPasswordProvider;

        private IPasswordProvider PasswordProvider
        {
            get { return mPasswordProvider; }
            set { mPasswordProvider = value; }
        }

        public SourceFactory()
        {
        }

        public SourceFactory(IPasswordProvider passwordProvider)
        {
            PasswordProvider = passwordProvider;
        }

        /// <summary>
        /// Order decides the winner, because Open takes the first reader that matches.
        /// FallbackSource is last and matches everything, so any non-empty stream gets some reader.
        /// </summary>
        private static readonly List<IStreamSourceReader> readers = new List<IStreamSourceReader>
        {
            new RawSource(),
            new GZipSource(),
            new ZipSource(),
            new BZipSource(),
            new FallbackSource()
        };

        public IEnumerable<StreamSource> Open(string path, ProgressDelegate resultsDelegate)
        {
            // The sharing flags let other processes keep writing to or deleting the file while it
            // is read. The stream is not disposed here; it passes on to the returned sources or
            // readers.
            var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
            return Open(path, stream, resultsDelegate);
        }

        public IEnumerable<StreamSource> Open(string name, Stream stream, ProgressDelegate resultsDelegate)
        {
            // Reading Length, and the later Position resets, need a seekable stream.
            var total = stream.Length;

            if (total > 0)
            {
                // Readers call the delegate without a null check, so a no-op handler stands in for
                // a missing one.
                if (resultsDelegate == null)
                    resultsDelegate = new ProgressDelegate((sender, e) => { });

                var ext = Path.GetExtension(name).ToLower();
                IStreamSourceReader reader = null;

                if (!string.IsNullOrEmpty(ext))
                {
                    // IndexOf searches inside the reader's extension string, so this is a
                    // substring test, not an equality test. For "log.gz", ext is ".gz"; the raw
                    // and fallback readers (".txt") and the ZIP reader (".zip") are skipped by
                    // extension, and GZipSource is chosen if its IsMatch accepts the content.
                    reader = readers.FirstOrDefault(r => r.UsedExtensions.IndexOf(ext, StringComparison.Ordinal) >= 0 && r.IsMatch(stream));

                    if (reader != null)
                    {
                        // IsMatch left the position wherever its probe stopped, so Load must start
                        // again from the first byte.
                        stream.Position = 0;
                        return reader.Load(name, stream, resultsDelegate, PasswordProvider);
                    }
                }

                // Reached when there is no extension or the extension-matched readers all refused.
                // FallbackSource guarantees a result here.
                reader = readers.FirstOrDefault(r => r.IsMatch(stream));

                if (reader != null)
                {
                    stream.Position = 0;
                    return reader.Load(name, stream, resultsDelegate, PasswordProvider);
                }

                stream.Position = 0;
            }

            // Reached only when the stream is empty, since FallbackSource matches any non-empty
            // stream. The empty stream is returned unchanged as a single source.
            return new List<StreamSource> { new StreamSource(name, stream) };
        }

        /// <summary>
        /// Copies source to destination in buffer-sized chunks. Percent is measured on
        /// progressStream, usually the compressed input, so it tracks compressed bytes consumed
        /// rather than bytes written. progressStream must be seekable because Position and Length
        /// are read on each pass.
        /// </summary>
        public static void Copy(Stream source, Stream destination, Stream progressStream, byte[] buffer,
                                ProgressDelegate progressHandler, object sender, string name)
        {
            // Guards the division below; with an empty progress stream nothing is copied and no
            // callback fires.
            if (progressStream.Length == 0)
                return;
            var read = true;
            var progress = 0;
            var e = new StatusEventArgs();
            // The first callback reports 0 percent before any data moves.
            progressHandler(sender, e);
            while (read)
            {
                int count = source.Read(buffer, 0, buffer.Length);
                if (count > 0)
                {
                    destination.Write(buffer, 0, count);
                }
                else
                {
                    destination.Flush();
                    read = false;
                }

                // For example, 50 MB consumed of a 200 MB input gives 50*100/200 = 25. The handler
                // fires only when this integer changes, so a copy produces at most about a hundred
                // callbacks.
                var percent = (int)(progressStream.Position * 100 / progressStream.Length);

                if (percent == progress) continue;

                progress = percent;
                e.PercentComplete = progress;
                progressHandler(sender, e);
            }
            // A final 100 is always sent after the copy, even if the last change already reported
            // it.
            e.PercentComplete = 100;
            progressHandler(sender, e);
        }
    }

    #region Reader
    /// <summary>
    /// Contract for one detectable format. IsMatch may move the stream position and must not throw
    /// for foreign data. Load yields the decoded sources lazily.
    /// </summary>
    internal interface IStreamSourceReader
    {
        bool IsMatch(Stream stream);
        IEnumerable<StreamSource> Load(string name, Stream stream, ProgressDelegate resultsDelegate, IPasswordProvider passwordProvider);
        string Info { get; }
        string UsedExtensions { get; }
    }
    #endregion

    #region RawSource + Encoder
    internal class RawSource : IStreamSourceReader
    {
        /// <summary>
        /// Treats the stream as text when at least 21 of its first 41 characters are letters,
        /// digits, '|', '^' or spaces. Twenty-one letters at the start return true on the 21st
        /// character; a 41st character read first returns false, and so does a stream that ends
        /// before 21 such characters. A decoding exception also gives false.
        /// </summary>
        public bool IsMatch(Stream stream)
        {
            try
            {
                stream.Position = 0;
                // The reader is left undisposed, so the underlying stream stays open; Open then
                // resets the position.
                var reader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true);
                var charCount = 0;
                int count = 0;
                int read;
                while ((read = reader.Read()) != -1)
                {
                    var c = (char)read;
                    if (Char.IsLetterOrDigit(c) || c == '|' || c == '^' || c == ' ')
                    {
                        if ((count += 1) > 20)
                            return true;
                    }

                    if ((charCount += 1) > 40)
                        return false;
                }
            }
            catch (Exception)
            { }
            return false;
        }

        public IEnumerable<StreamSource> Load(string name, Stream stream, ProgressDelegate resultsDelegate, IPasswordProvider passwordProvider)
        {
            // The stream is passed through untouched, with no copying or decoding.
            yield return new StreamSource(name, stream);
        }

        public string Info
        {
            get { return "PlainText and any structured data"; }
        }

        public string UsedExtensions
        {
            get
            {
                return ".txt";
            }
        }
    }

    /// <summary>
    /// Accepts any stream and passes it through unchanged, which makes it the catch-all at the end
    /// of the reader list.
    /// </summary>
    internal class FallbackSource : IStreamSourceReader
    {
        public bool IsMatch(Stream stream)
        {
            return true;
        }

        public IEnumerable<StreamSource> Load(string name, Stream stream, ProgressDelegate resultsDelegate, IPasswordProvider passwordProvider)
        {
            yield return new StreamSource(name, stream);
        }

        public string Info
        {
            get { return "PlainText and any structured data"; }
        }

        public string UsedExtensions
        {
            get
            {
                return ".txt";
            }
        }
    }
    #endregion

    #region ZipSource
    internal class ZipSource : IStreamSourceReader
    {
        public bool IsMatch(Stream stream)
        {
            try
            {
                stream.Position = 0;
                // The second argument asks only for a structural check of the archive, not a test
                // extraction of its entries.
                return ZipFile.IsZipFile(stream, false);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes one entry into destination and returns false when extraction should stop. The
        /// password is passed by ref so one entered password is reused for later entries. An
        /// encrypted entry gets up to 10 attempts; a wrong password is cleared, followed by a
        /// one-second pause before the provider is asked again. A null from the provider ends the
        /// attempts at once.
        /// </summary>
        private bool ExtractEntry(ZipEntry entry, Stream destination, IPasswordProvider passwordProvider, ref string password)
        {
            if (entry.UsesEncryption)
            {
                for (var i = 0; i < 10; i++)
                {
                    try
                    {
                        if (password == null && (password = GetPassword(passwordProvider)) == null)
                            return false;

                        entry.ExtractWithPassword(destination, password);
                        return true;
                    }
                    catch (BadPasswordException)
                    {
                        password = null;
                        Thread.Sleep(1000);
                    }
                }
                return false;
            }
            else
            {
                entry.Extract(destination);
                return true;
            }
        }

        /// <summary>
        /// Copies the SecureString into an unmanaged buffer to build a managed string, zeroing and
        /// freeing the buffer in finally even if conversion throws.
        /// </summary>
        private string GetPassword(IPasswordProvider passwordProvider)
        {
            if (passwordProvider == null)
                return null;

            var pwd = passwordProvider.GetPassword();

            if (pwd == null)
                return null;

            IntPtr ptr = Marshal.SecureStringToCoTaskMemUnicode(pwd);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeCoTaskMemUnicode(ptr);
            }
        }

        /// <summary>
        /// errorCount counts every error, but the list stops growing at 101 items. Calls 1 to 101
        /// are appended; on call 102, errors[100] is overwritten with "... and 2 more errors", and
        /// each later call rewrites it with the larger count.
        /// </summary>
        private void AddLoadError(ref int errorCount, List<string> errors, string message)
        {
            errorCount = errorCount + 1;
            if (errors.Count > 100)
            {
                errors[100] = string.Format("... and {0} more errors", errorCount - 100);
                return;
            }
            errors.Add(message);
        }

        public IEnumerable<StreamSource> Load(string name, Stream source, ProgressDelegate resultsDelegate, IPasswordProvider passwordProvider)
        {
            var handler = resultsDelegate;
            var e = new StatusEventArgs();

            string password = null;
            // Captured so the progress lambda and the handler calls pass this reader as sender.
            var thisSource = this;

            // The archive is disposed only when enumeration finishes or the enumerator is
            // disposed, since this is an iterator.
            using (var zip = ZipFile.Read(source))
            {
                // Archives with more than 100 entries are merged into one temp file instead of
                // producing one source per entry.
                if (zip.Count > 100)
                {
                    var errors = new List<string>();
                    // DeleteOnClose removes the temp file once whoever ends up with the stream
                    // closes it.
                    var stream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete, 32768, FileOptions.DeleteOnClose);
                    var fileCount = 0;
                    long progress = 0;
                    var errorCount = 0;

                    foreach (var entry in zip)
                    {
                        if (entry.IsDirectory) continue;

                        try
                        {
                            // Entries under 8 bytes add no content and are only counted as errors.
                            if (entry.UncompressedSize < 8)
                            {
                                AddLoadError(ref errorCount, errors, string.Format("{0}: skipped, only {1} bytes", entry.FileName, entry.UncompressedSize));
                                continue;
                            }

                            // zip.Count includes directories and skipped entries, so percent can
                            // stay below 100. With 250 entries, the 50th written file gives
                            // 50*100/250 = 20.
                            long percent = (fileCount += 1) * 100 / zip.Count;
                            if (progress != percent)
                            {
                                e.PercentComplete = (int)percent;
                                handler(thisSource, e);
                                progress = percent;
                            }

                            // Each entry's bytes go between a leading 0x0B and a trailing 0x1C
                            // 0x0D, so entries stay separable in the merged stream.
                            stream.WriteByte(0x0B);
                            if (!ExtractEntry(entry, stream, passwordProvider, ref password))
                                yield break;
                            stream.WriteByte(0x1C);
                            stream.WriteByte(0x0D);
                        }
                        catch (Exception exception)
                        {
                            AddLoadError(ref errorCount, errors, string.Format("{0}: {1}", entry.FileName, exception));
                        }
                    }

                    var result = new StreamSource(string.Format("{0} ({1} files)", name, fileCount), stream);
                    result.LoadErrors.AddRange(errors);
                    // Rewound so the consumer reads the merged data from its first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                    yield return result;
                }
                else
                {
                    long progress = 0;
                    // One handler serves every entry and keeps progress across them, so a new
                    // entry reports only when its percent differs from the last value sent. The +1
                    // avoids dividing by zero for empty entries; 500 of 1000 bytes gives
                    // 500*100/1001 = 49.
                    var extractProgress = new EventHandler<ExtractProgressEventArgs>((sender, args) =>
                    {
                        var p = args.BytesTransferred * 100 / (args.CurrentEntry.UncompressedSize + 1);
                        if (p != progress)
                        {
                            progress = p;
                            e.Message = args.CurrentEntry.FileName;
                            e.PercentComplete = (int)p;
                            handler(thisSource, e);
                        }
                    });

                    var files = new List<string>();
                    StreamSource streamSource = null;

                    zip.ExtractProgress += extractProgress;
                    foreach (var entry in zip)
                    {
                        if (entry.IsDirectory) continue;

                        try
                        {
                            var stream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete, 32768, FileOptions.DeleteOnClose);
                            // Every source keeps the archive name as its name; Description adds
                            // the entry path and LastModified carries the entry's timestamp.
                            streamSource = new StreamSource(name, stream, entry.LastModified)
                            {
                                Description = Path.GetFileName(name) + " " + entry.FileName
                            };
                            if (!ExtractEntry(entry, stream, passwordProvider, ref password))
                            {
                                yield break;
                            }
                            // Rewound after extraction so the yielded source reads from the start.
                            stream.Position = 0;
                        }
                        catch (Exception exception)
                        {
                            files.Add(string.Format("{0}: {1}", entry.FileName, exception));
                        }

                        // If an extraction throws, streamSource still holds the previous entry. That
                        // earlier source would then be yielded a second time here.
                        if (streamSource == null) continue;

                        yield return streamSource;
                    }
                    // Per-entry failures are gathered and yielded last as one "Error.txt" source
                    // with an empty stream and the messages in LoadErrors.
                    if (files.Count > 0)
                    {
                        streamSource = new StreamSource("Error.txt", new MemoryStream());
                        streamSource.LoadErrors.AddRange(files);
                        yield return streamSource;
                    }
                }
            }
        }

        public string Info
        {
            get { return "ZIP"; }
        }

        public string UsedExtensions
        {
            get
            {
                return ".zip";
            }
        }
    }
    #endregion

    #region GZipReader
    internal class GZipSource : IStreamSourceReader
    {
        /// <summary>
        /// Counts as GZip when a decompressor can read the first 10 bytes without throwing. The
        /// true argument keeps source open after the probe stream is disposed.
        /// </summary>
        public bool IsMatch(Stream source)
        {
            var isMatch = false;
            try
            {
                source.Position = 0;
                using (var stream = new GZipStream(source, CompressionMode.Decompress, true))
                {
                    for (var i = 0; i < 10; i++)
                        stream.ReadByte();
                    isMatch = true;
                }
            }
            catch
            {
            }
            return isMatch;
        }

        public IEnumerable<StreamSource> Load(string name, Stream source, ProgressDelegate resultsDelegate, IPasswordProvider passwordProvider)
        {
            var handler = resultsDelegate;
            var thisSource = this;

            // Unlike the ZIP reader, the temp file is created with FileMode.Create and deleted
            // again when the stream is closed.
            var file = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete, 32768, FileOptions.DeleteOnClose);
            var destination = new StreamSource(name, file);
            var buffer = new byte[10 * 1024];

            try
            {
                // Progress is measured against source, the compressed input, while target supplies
                // the decompressed bytes.
                using (var target = new GZipStream(source, CompressionMode.Decompress))
                    SourceFactory.Copy(target, file, source, buffer, handler, thisSource, name);
            }
            catch (Exception exception)
            {
                // A failure is recorded on the source instead of thrown, and whatever was
                // decompressed before it is still yielded.
                destination.LoadErrors.Add(string.Format("{0}: {1}", name, exception));
            }

            file.Position = 0;
            yield return destination;
        }
        public string Info
        {
            get { return "GZip"; }
        }

        public string UsedExtensions
        {
            get
            {
                return ".gz";
            }
        }
    }
    #endregion

    #region BZipReader
    internal class BZipSource : IStreamSourceReader
    {
        /// <summary>
        /// Same probe as GZipSource: a BZip2 decoder must read 10 bytes without an exception, with
        /// source left open afterwards.
        /// </summary>
        public bool IsMatch(Stream source)
        {
            try
            {
                source.Position = 0;
                using (var stream = new BZip2InputStream(source, true))
                {
                    for (var i = 0; i < 10; i++)
                        stream.ReadByte();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Decompresses the whole input into one self-deleting temp file and yields it once. Any
        /// error becomes a LoadErrors entry, and whatever was written before it is still yielded.
        /// </summary>
        public IEnumerable<StreamSource> Load(string name, Stream source, ProgressDelegate resultsDelegate, IPasswordProvider passwordProvider)
        {
            var handler = resultsDelegate;
            var thisSource = this;

            var file = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete, 32768, FileOptions.DeleteOnClose);
            var destination = new StreamSource(name, file);
            var buffer = new byte[10 * 1024];

            try
            {
                using (var stream = new BZip2InputStream(source))
                    SourceFactory.Copy(stream, file, source, buffer, handler, thisSource, name);
            }
            catch (Exception exception)
            {
                destination.LoadErrors.Add(string.Format("{0}: {1}", name, exception));
            }

            file.Position = 0;
            yield return destination;
        }

        public string Info
        {
            get { return "BZip2"; }
        }

        public string UsedExtensions
        {
            get
            {
                return ".bz2";
            }
        }
    }
    #endregion
}

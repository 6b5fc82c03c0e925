/*
 * Moves files in chunks between a local stream and a caller-supplied transport callback. Downloads
 * ask the callback for the chunk at the current target position, gunzip each returned payload into
 * the target, and stop once the written position reaches the reported total size. Uploads read the
 * source in buffer-sized blocks, tag each with its offset and transfer state, and let each
 * response position move the source forward. On the receiving side, SaveChunkAsync writes chunks
 * into a .tmp file and renames it when the size matches, while VerifyFile, VerifyDirectory and
 * IsInsideFolder keep paths under a root folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Core.Internal
{
    public static class ChunkManager
    {
        /// <summary>
        /// 1 MiB (1,048,576 bytes). It is also the fixed rewind distance when a download resumes,
        /// whatever bufferSize is passed.
        /// </summary>
        public const int DefaultBufferSize = 1 * 1024 * 1024;

        public static async Task RetrieveDataAsync(string remotePath, string targetPath, Func<FileChunkRequest, Task<GetFileResponse>> retrieveDataCallback,
            CancellationToken cancellationToken, Action<double> chunksCompletedCallback = null, int bufferSize = DefaultBufferSize)
        {
            var request = new FileChunkRequest { Path = remotePath, Position = 0 };
            var tempTargetPath = targetPath + ".tmp";
            // OpenOrCreate keeps any bytes left by an earlier failed or cancelled call. The stream
            // overload then sees a non-zero Length and resumes instead of starting over.
            using (var fsTarget = new FileStream(tempTargetPath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                await RetrieveDataAsync(remotePath, fsTarget, retrieveDataCallback, cancellationToken, chunksCompletedCallback, bufferSize);
            }

            // Only reached after the whole download has completed. The old target is deleted first
            // because the two-argument File.Move throws when the destination exists. Any failure
            // is rethrown as a plain Exception, and the original exception is not kept.
            try
            {
                if (File.Exists(targetPath))
                    File.Delete(targetPath);
            }
            catch
            {
                throw new Exception($"File {targetPath} is in use and cannot be written.");
            }

            try
            {
                File.Move(tempTargetPath, targetPath);
            }
            catch
            {
                throw new Exception($"Couldn't rename download file {tempTargetPath} to {targetPath}");
            }
        }

        public static async Task RetrieveDataAsync(string remotePath, Stream targetStream, Func<FileChunkRequest, Task<GetFileResponse>> retrieveDataCallback,
            CancellationToken cancellationToken, Action<double> chunksCompletedCallback = null, int bufferSize = DefaultBufferSize)
        {
            var request = new FileChunkRequest { Path = remotePath, Position = 0 };

            // Resuming rewinds up to DefaultBufferSize and fetches that tail again. For example,
            // Length 3,000,000 resumes at 1,951,424, while Length 500 resumes at 0. The target
            // stream must be seekable.
            if (targetStream.Length > 0)
                request.Position = targetStream.Position = targetStream.Length - Math.Min(targetStream.Length, DefaultBufferSize);

            while (true)
            {
                // Cancellation is checked only between chunks, since the token is not passed to
                // the callback or to CopyToAsync.
                if (cancellationToken.IsCancellationRequested)
                    throw new OperationCanceledException(cancellationToken);

                // Data must be gzip-compressed. request.Position is an offset into the
                // uncompressed file.
                var retrieveChunk = await retrieveDataCallback(request);
                using (var gzipStream = new GZipStream(new MemoryStream(retrieveChunk.Data), CompressionMode.Decompress))
                {
                    await gzipStream.CopyToAsync(targetStream);
                    await gzipStream.FlushAsync();
                }

                // The next offset is the target position after writing, i.e. the uncompressed
                // bytes so far. For example, 524,288 of a 2,097,152-byte file reports 25.
                request.Position = targetStream.Position;
                chunksCompletedCallback?.Invoke((double)request.Position / retrieveChunk.TotalSize * 100);

                //Exit while loop if we have retrieved the entire file
                if (request.Position >= retrieveChunk.TotalSize) break;
            }
        }

        /// <summary>
        /// This blocking variant always starts at offset 0 and waits on each callback with .Result.
        /// It collects the whole decompressed file in memory and writes targetStream only after the
        /// last chunk, so a failure leaves the target untouched.
        /// </summary>
        public static void RetrieveData(string remotePath, Stream targetStream, Func<FileChunkRequest, Task<GetFileResponse>> retrieveDataCallback,
            Action<double> chunksCompletedCallback = null)
        {
            var request = new FileChunkRequest {Path = remotePath, Position = 0};
            var tempStream = new MemoryStream();
            while (true)
            {
                var retrieveChunk = retrieveDataCallback(request).Result;
                using (var gzipStream = new GZipStream(new MemoryStream(retrieveChunk.Data), CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(tempStream);
                    gzipStream.Flush();
                }

                request.Position = tempStream.Position;
                chunksCompletedCallback?.Invoke((double) request.Position/retrieveChunk.TotalSize*100);

                //Exit while loop if we have retrieved the entire file
                if (request.Position >= retrieveChunk.TotalSize) break;
            }

            // Rewound because CopyTo reads from the current position, which is at the end after
            // the loop.
            tempStream.Position = 0;
            tempStream.CopyTo(targetStream);
        }

        public static async Task SendDataAsync(string path, Stream streamToSend, Func<FileChunkRequest, byte[], Task<FileChunkResponse>> sendMethodCallback, CancellationToken cancellationToken,
            Action<double> chunksCompletedCallback = null, int bufferSize = DefaultBufferSize)
        {
            var request = new FileChunkRequest { Path = path, TotalSize = streamToSend.Length, Position = 0 };

            // The buffer is capped at the stream length, so a 300-byte stream gets a 300-byte
            // buffer. An empty stream reads 0 bytes at once and the callback is never called.
            var buffer = new byte[Math.Min(streamToSend.Length, bufferSize)];
            int bytesRead;
            while ((bytesRead = await streamToSend.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
            {
                var bytesToSend = buffer;
                // A read shorter than bufferSize is sent as TransferComplete and trimmed to its
                // length. For example, 2.5 MiB with 1 MiB buffers sends two TransferChunk blocks
                // and then a 0.5 MiB TransferComplete block. A length that is an exact multiple
                // sends only TransferChunk blocks.
                if (bytesRead < bufferSize)
                {
                    if (bytesRead <= buffer.Length)
                    {
                        bytesToSend = new byte[bytesRead];
                        Array.Copy(buffer, 0, bytesToSend, 0, bytesRead);
                    }
                    request.FileTransferState = FileTransferState.TransferComplete;
                }
                else
                {
                    request.FileTransferState = FileTransferState.TransferChunk;
                }

                // This is the chunk's first byte, computed after ReadAsync has moved the stream
                // past it.
                request.Position = streamToSend.Position - bytesRead;

                var response = await sendMethodCallback(request, bytesToSend);
                // -1 (returned by SaveChunkAsync when the file already exists) jumps to the end
                // and ends the loop. A larger position skips data the receiver already holds. A
                // smaller or equal position leaves the stream alone.
                if (response.Position < 0)
                    streamToSend.Position = streamToSend.Length;
                else if (response.Position > streamToSend.Position)
                    streamToSend.Position = response.Position;

                chunksCompletedCallback?.Invoke((double) streamToSend.Position/streamToSend.Length*100);
            }
        }

        public static async Task<FileChunkResponse> SaveChunkAsync(string rootFolder, FileChunkRequest request, byte[] data)
        {
            var path = Path.Combine(rootFolder, request.Path);
            // The directory part of request.Path must already exist under rootFolder and must not
            // contain "..".
            VerifyDirectory(rootFolder, Path.GetDirectoryName(request.Path));
            if (!IsInsideFolder(rootFolder, path))
                throw new ApplicationException("Path must be inside the root folder.");
            // An existing final file is never overwritten. The -1 tells SendDataAsync to stop.
            if (File.Exists(path))
                return new FileChunkResponse { Position = -1 };
            var tempPath = path + ".tmp";
            var response = new FileChunkResponse();
            long filePos;
            using (var fs = new FileStream(tempPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                // Offsets beyond the temp file length are rejected, so chunks must arrive without
                // gaps. An offset inside the file overwrites from there.
                if (request.Position > 0)
                {
                    if(request.Position > fs.Length)
                        throw new Exception($"SaveChunkAsync error. Attempt to write past the end of file {request.ObjectKey}");
                    fs.Seek(request.Position, SeekOrigin.Begin);
                }
                await fs.WriteAsync(data, 0, data.Length);
                // Reports the temp file length, which can exceed the end of this write when the
                // file already held more bytes.
                response.Position = fs.Length;
                filePos = fs.Position;
            }

            // The rename happens only when this write ends exactly at TotalSize. For example,
            // 524,288 bytes written at 2,097,152 reach 2,621,440.
            if (filePos == request.TotalSize)
                File.Move(tempPath, path);

            return response;
        }

        public static string VerifyFile(string rootFolder, string path)
        {
            if (path == null)
                throw new ArgumentException("Path cannot be null");

            // Any ".." substring is rejected, including in names such as "a..b".
            if (path.IndexOf("..", StringComparison.Ordinal) >= 0)
                throw new ApplicationException("Path cannot contain \"..\".");

            // Path.Combine returns a rooted path unchanged, so absolute paths are caught by the
            // containment check instead. The combined path is returned.
            path = Path.Combine(rootFolder, path);
            if (!IsInsideFolder(rootFolder, path))
                throw new ApplicationException("Path must be inside the root folder.");
            if (!File.Exists(path))
                throw new ApplicationException("Path does not exist.");

            return path;
        }

        public static string VerifyDirectory(string rootFolder, string path)
        {
            if (path == null)
                throw new ArgumentException("Path cannot be null");

            if (path.IndexOf("..", StringComparison.Ordinal) >= 0)
                throw new ApplicationException("Path cannot contain \"..\".");

            path = Path.Combine(rootFolder, path);
            if (!IsInsideFolder(rootFolder, path))
                throw new ApplicationException("Path must be inside the root folder.");
            // An empty path resolves to rootFolder itself, which counts as inside.
            if (!Directory.Exists(path))
                throw new ApplicationException("Path does not exist.");

            return path;
        }

        /// <summary>
        /// Both paths are made absolute with exactly one trailing separator, so root "C:\data" does
        /// not match "C:\database\x". The comparison ignores case, and empty input means the
        /// current directory.
        /// </summary>
        private static bool IsInsideFolder(string rootFolder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(rootFolder) ? "." : rootFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}

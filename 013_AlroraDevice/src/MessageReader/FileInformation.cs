using System;
using System.Collections.Generic;
using System.IO;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// A file found by a directory scan, with its last write time at the moment of the scan, so a
    /// file still being written can be recognised and skipped.
    /// </summary>
    public class FileInformation
    {
        public FileInformation(FileInfo fileInfo)
        {
            FileInfo = fileInfo;
            LastWriteTimeUtcAtStart = fileInfo.LastWriteTimeUtc;
        }

        public FileInfo FileInfo { get; private set; }

        public DateTime LastWriteTimeUtcAtStart { get; private set; }
    }

    /// <summary>
    /// The stored read position of a file: how many messages of it were already posted.
    /// </summary>
    public class FileReaderState
    {
        public string FileName { get; set; }

        public int LastMessagePosted { get; set; }
    }

    /// <summary>
    /// The state of the file being processed: the file, the number of messages posted from it so
    /// far, and the files that were read to the end and can be moved or deleted.
    /// </summary>
    public class FileProcessingState
    {
        public FileInformation File { get; private set; }

        public int LastMessagePosted { get; set; }

        public List<FileInformation> FilesToDelete { get; } = new List<FileInformation>();

        public void SetState(FileInformation file, FileReaderState readerState)
        {
            File = file;
            LastMessagePosted = readerState != null ? readerState.LastMessagePosted : 0;
            FilesToDelete.Clear();
        }
    }
}

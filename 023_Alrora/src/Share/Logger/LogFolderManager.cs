using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Alrora.Core;
using Ionic.Zip;

namespace Alrora.Share.Logger
{
    public class LogFolderManager
    {
        const long DEFAULTMAXIMUMSIZEINBYTES = 200L * 1024 * 1024;  // 200 Meg default
        const int DEFAULTMAXIMUMAGEBEFORELETEINDAYS = 30;           // 30 days default
        const int DEFAULTMINILEAGEBEFORECOMPRESSIONINHOURS = 24;    // 24 hours default
        private static readonly Logger LOG = LogManager.GetLogger("Alrora.Share.Logger.LogFolderManager");

        private readonly string _folder;
        private readonly HashSet<string> _excludedfiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private long _maximumSizeInBytes;
        private TimeSpan _maximumAgeBeforeDelete;
        private TimeSpan _minimumFileAgeForCompression;
        private SearchOption _searchOption;
        private int m_RunCleanupReentrancyCount;

        public LogFolderManager(string folderPath, params string[] filesToIgnore)
        {
            _folder = folderPath;
            MaximumSizeInBytes = DEFAULTMAXIMUMSIZEINBYTES;
            MaximumAgeBeforeDelete = TimeSpan.FromDays(DEFAULTMAXIMUMAGEBEFORELETEINDAYS);
            MinFileAgeBeforeCompression = TimeSpan.FromHours(DEFAULTMINILEAGEBEFORECOMPRESSIONINHOURS);
            SearchOption = SearchOption.AllDirectories;
            _excludedfiles.AddRange(filesToIgnore);
        }

        public string Folder
        {
            get { return _folder; }
        }

        /// <summary>
        /// Gets or sets the maximum size of specified folder.
        /// Files are deleted until the folder is back to the maximum size.
        /// Default value is 200Mb.
        /// </summary>
        /// <value>
        /// The maximum size in bytes.
        /// </value>
        public long MaximumSizeInBytes
        {
            get { return _maximumSizeInBytes; }
            set { _maximumSizeInBytes = value; }
        }

        /// <summary>
        /// Gets or sets the maximum age of a file before deletion.
        /// Files are deleted if it hasn't been updated before the specified maximum age.
        /// Default value is 30 days.
        /// </summary>
        /// <value>
        /// The maximum age of the before delete.
        /// </value>
        public TimeSpan MaximumAgeBeforeDelete
        {
            get { return _maximumAgeBeforeDelete; }
            set { _maximumAgeBeforeDelete = value; }
        }

        /// <summary>
        /// Gets or sets the minimum age of file before compression.
        /// Files are compressed into the file [folder]\[file name].zip, or [folder]\[file name]-[file creation time].zip if that file already exists.
        /// Default value is 24 hours.
        /// </summary>
        /// <value>
        /// The minimum age of file before compression.
        /// </value>
        public TimeSpan MinFileAgeBeforeCompression
        {
            get { return _minimumFileAgeForCompression; }
            set { _minimumFileAgeForCompression = value; }
        }

        public SearchOption SearchOption
        {
            get { return _searchOption; }
            set { _searchOption = value; }
        }

        /// <summary>
        /// Runs the cleanup.
        /// </summary>
        public void RunCleanup()
        {
            try
            {
                // The counter is decremented in finally even on this early return, so the count
                // stays balanced and the next run is allowed.
                if (Interlocked.Increment(ref m_RunCleanupReentrancyCount) != 1)
                    // Another thread is already running the same method. Avoid re-entrancy issues.
                    return;

                DirectoryInfo dir = new DirectoryInfo(Folder);
                // One snapshot is used by both the delete and compress passes. Refresh is called
                // per file because earlier steps may have deleted or changed it.
                var files = dir.GetFiles("*", SearchOption);

                DateTime now = DateTime.UtcNow;

                // Delete expired files.
                foreach (FileInfo fi in files)
                {
                    try
                    {
                        fi.Refresh();

                        TimeSpan age = now - fi.LastWriteTimeUtc;
                        // Age is based on the last write time, not the creation time. Excluded
                        // names are kept however old they are.
                        if (!fi.Exists || age < MaximumAgeBeforeDelete || _excludedfiles.Contains(fi.Name))
                            continue;

                        LOG.Trace(string.Format("Deleting {0}, age is {1} days", fi.Name, age.TotalDays));
                        fi.Delete();
                    }
                    catch (Exception e)
                    {
                        LOG.Trace(string.Format("Unable to delete file {0}", e.GetExceptionChain()));
                    }
                }

                // Existing archives are never compressed again.
                foreach (FileInfo fi in files.Where(p => string.Compare(p.Extension, ".zip", StringComparison.OrdinalIgnoreCase) != 0))
                {
                    try
                    {
                        fi.Refresh();
                        if (!fi.Exists)
                            continue;

                        var age = now - fi.LastWriteTimeUtc;
                        if (!fi.Exists || age < MinFileAgeBeforeCompression || _excludedfiles.Contains(fi.Name))
                            continue;

                        if (fi.Length == 0)
                        {
                            // drop files that have no data
                            fi.Delete();
                        }

                        LOG.Debug(string.Format("Compressing {0}, age is {1} hours", fi.Name, age.TotalHours));

                        //zip
                        var archiveFileName = Path.Combine(fi.DirectoryName, Path.GetFileNameWithoutExtension(fi.FullName));
                        string fileName = string.Format("{0}.zip", archiveFileName);
                        // If the archive name is taken, the file's local creation time is appended
                        // to the name.
                        if (File.Exists(fileName))
                        {
                            fileName = string.Format("{0}-{1}.zip", archiveFileName, fi.CreationTime.ToString("yyyyMMdd-HHmmss"));
                        }

                        // An exclusive lock means a file still held open by a logger throws here.
                        // The file is left for a later run.
                        using (FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        {
                            ZipFile zf = new ZipFile(fileName, Encoding.UTF8);
                            string entryName = Path.GetFileName(fi.Name);
                            if (zf.ContainsEntry(entryName))
                            {
                                // On an entry name clash, the archive's current entry count is
                                // added to make the name distinct.
                                entryName = archiveFileName + zf.Count + fi.Extension;
                            }
                            zf.AddEntry(entryName, fs);
                            zf.Save();
                        }


                        LOG.Trace(string.Format("Compressed {0}", fi.Name));

                        // The source is deleted only after Save has returned.
                        File.Delete(fi.FullName);
                    }
                    catch (Exception e)
                    {
                        LOG.Trace(String.Format("Unable to compress file {0}", e.GetExceptionChain()));
                    }
                }

                // Reload the file information after removal of aged files
                files = dir.GetFiles("*", SearchOption);

                long totalFolderSize = files.Sum(p => p.Length);
                // A non-positive limit falls back to the 200 MB default for the deletion loop.
                long maxSize = MaximumSizeInBytes > 0 ? MaximumSizeInBytes : DEFAULTMAXIMUMSIZEINBYTES;

                // Delete files by age in total exceeds User specified size limit.
                if (totalFolderSize > MaximumSizeInBytes)
                {
                    LOG.Debug(string.Format("Folder size {0} exceeds max folder size {1}", totalFolderSize, MaximumSizeInBytes));

                    // Oldest first, so the least recently written files are removed first until
                    // the total is under the limit.
                    var fileInfos = files.OrderBy(p => p.LastWriteTimeUtc).ToList();

                    int i = 0;

                    // i advances on a skip, a failure or a delete, so each file is tried at most
                    // once.
                    while (totalFolderSize > maxSize && i < fileInfos.Count)
                    {
                        try
                        {
                            var fi = fileInfos[i];
                            if (_excludedfiles.Contains(fi.Name))
                            {
                                i++;
                                continue;
                            }

                            long size = fi.Length;
                            LOG.Debug(string.Format("Deleting file {0}, size is {1}", fi.Name, size));

                            fi.Delete();

                            totalFolderSize -= size;
                        }
                        catch (Exception e)
                        {
                            LOG.Trace(string.Format("Unable to delete file {0}", e.GetExceptionChain()));
                        }
                        i++;
                    }
                }
                DeleteEmptyFolders(dir);
            }
            catch (Exception e)
            {
                LOG.Error(5990, string.Format("Failed to minimize daily log files {0}",e.GetExceptionChain()));
            }
            finally
            {
                Interlocked.Decrement(ref m_RunCleanupReentrancyCount);
            }
        }

        /// <summary>
        /// Deletes any sub folders that are empty.
        /// </summary>
        /// <param name="folder"></param>
        private static void DeleteEmptyFolders(DirectoryInfo folder)
        {
            // Depth-first: children are emptied and removed before the parent is tested, so nested
            // empty chains all go in one run.
            var subFolders = folder.GetDirectories();
            for (int i = 0; i < subFolders.Length; i++)
            {
                DirectoryInfo subFolder = subFolders[i];
                DeleteEmptyFolders(subFolder);
                if (!subFolder.EnumerateFileSystemInfos().Any())
                {
                    try
                    {
                        subFolder.Delete();
                    }
                    catch (Exception e)
                    {
                        LOG.Trace(string.Format("Unable to delete folder {0}", e.GetExceptionChain()));
                    }
                }
            }
        }

    }
}

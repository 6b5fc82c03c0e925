namespace Alrora.Device.MessageReader
{
    using Alrora.Core;
    using Alrora.Share;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;
    using System.Threading;
    using System.Xml.Serialization;

    [DevicePlugin("File Reader Device", "Reads messages from a file", DeviceDefinitionFlags.Source | DeviceDefinitionFlags.DefaultReadOnly, null, typeof(object), typeof(MessageReaderConfigurationFactory))]
    public class MessageReaderDevice : VelreVanBaseDevice<MessageReaderConfiguration>
    {
        #region EventTopics

        /// <summary>The event topic: 'topic://MessageReaderDevice/BeforeDirectoryScannedEvent'. A configurable guard around the reader to delay
        /// execution.</summary>
        public const string BeforeDirectoryScannedEvent = @"topic://MessageReaderDevice/BeforeDirectoryScannedEvent";

        /// <summary>The event topic: 'topic://MessageReaderDevice/AfterDirectoryScannedEvent'. A configurable guard around the reader to delay execution and
        /// inspect the file list.</summary>
        public const string AfterDirectoryScannedEvent = @"topic://MessageReaderDevice/AfterDirectoryScannedEvent";

        /// <summary>The event topic: 'topic://MessageReaderDevice/BeforeProcessFileEvent'. A event triggered before processing the file.</summary>
        public const string BeforeProcessFileEvent = @"topic://MessageReaderDevice/BeforeProcessFileEvent";

        /// <summary>The event topic: 'topic://MessageReaderDevice/OnProcessingErrorEvent'. A configurable guard around processing messages when reading the source
        /// file.</summary>
        public const string OnProcessingErrorEvent = @"topic://MessageReaderDevice/OnProcessingErrorEvent";

        #endregion EventTopics

        #region Plugin Events

        /// <summary>Occurs when [before directory scanned].</summary>
        [EventPublication(BeforeDirectoryScannedEvent, "Fired just before the directory is about to be scanned for new files. This event can be used to delay processing of files.")]
        public event EventHandler<DirectoryScannedEventArgs> BeforeDirectoryScanned;

        /// <summary>Occurs when [after directory scanned].</summary>
        [EventPublication(AfterDirectoryScannedEvent, "Fired just after the directory was scanned. This event can be used to delay processing files, removing specific files, or changing the order of file processing.")]
        public event EventHandler<DirectoryScannedEventArgs> AfterDirectoryScanned;

        /// <summary>Occurs when [before file processed].</summary>
        [EventPublication(BeforeProcessFileEvent, "Fired just before a file from the scanned directory is processed by the configured Message Reader")]
        public event EventHandler<ProcessFileEventArgs> BeforeProcessFile;

        /// <summary>Occurs when [on error].</summary>
        [EventPublication(OnProcessingErrorEvent, "Fired when there is an error when reading from the file, or processing the message")]
        public event EventHandler<ProcessFileEventArgs> OnProcessingError;

        #endregion Plugin Events

        private readonly object   syncRoot    = new object();
        private readonly List<FileReaderState> readerStates = new List<FileReaderState>();

        /// <summary>
        /// State files are kept per device under the engine root, named after DeviceKey with a
        /// ".state" extension; scanned files with that extension are always ignored.
        /// </summary>
        private readonly string   readerStateDirectory   = Path.Combine(AssemblyResolver.RootDirectory, "HL7ReaderState");
        private readonly Timer    directoryScanTimer;
        private IMessageReaderStrategy readerStrategy;
        private          WindowsIdentity    windowsIdentity;
        private readonly IDecryption decryption;
        private          bool               enabled;
        private bool directoryValidated;
        private int scanGeneration;

        public MessageReaderDevice()
        {
            // Created without a due time, so the timer stays idle until Start arms it.
            this.directoryScanTimer = new Timer(this.ScanDirectoryAsync);
            this.decryption         = ServiceProvider.GetInstance<IDecryption>();
        }

        /// <summary>Gets a value indicating whether [device changes message].</summary>
        /// <value><c>true</c> if [device changes message]; otherwise, <c>false</c>.</value>
        public override bool DeviceChangesMessage=> false;

        /// <summary>Loads the device based on the specified configuration.</summary>
        /// <param name="configuration">The configuration.</param>
        /// <exception cref="System.Exception"></exception>
        public override void Load(string configuration)
        {
            base.Load(configuration);

            var reader = this.Configuration.ReaderType;

            switch (reader)
            {
                case ReaderTypes.File_Reader:
                    this.readerStrategy = new FileReaderStrategy(this.MessageChannel, this.Configuration, this.Logger);
                    break;

                case ReaderTypes.Fixed_Width_Reader:
                    this.readerStrategy = new FixedWidthReaderStrategy(this.MessageChannel, this.Configuration, this.Logger);
                    break;

                case ReaderTypes.Delimited_Reader:
                    this.readerStrategy = new DelimitedReaderStrategy(this.MessageChannel, this.Configuration, this.Logger);
                    break;

                default:
                    throw new System.Exception($"No reader type associated with {this.Configuration.ReaderType}");
            }

            // Runs after the strategy is built, so the strategy receives the configuration object
            // before it is updated.
            this.Configuration.UpdateFromOld();
        }

        /// <summary>Starts this instance.</summary>
        /// <exception cref="System.Exception"></exception>
        public override void Start()
        {
            lock (this.syncRoot)
            {
                // The directory scan is going to start when Start is called, the polling interval or disabled flag will be checked afterwards.
                this.directoryValidated = false;
                // Validation is reset so the next scan re-checks the folders and re-initializes
                // the strategy after each restart.
                this.enabled            = true;
                this.scanGeneration++;

                #region Create State Folder

                try
                {
                    if (!Directory.Exists(this.readerStateDirectory))
                    {
                        Directory.CreateDirectory(this.readerStateDirectory);
                    }
                }
                catch (Exception exception)
                {
                    throw new System.Exception($"Could not create directory {this.readerStateDirectory}", exception);
                }

                #endregion

                if (String.IsNullOrWhiteSpace(this.Configuration.SourcePath))
                {
                    throw new System.Exception("No directory has been configured for the File Reader. Please update the 'Source Path' configuration to point to the directory where files will be read from.");
                }

                // Stored positions must be loaded before the first scan, because the scan consults
                // them for each file.
                this.ReadReaderState();

                // The first scan waits FileAge seconds. Example: FileAge 30 gives a due time of
                // 30000 ms, and a period of Infinite makes it a one-shot timer.
                this.directoryScanTimer.Change((this.Configuration.FileAge * 1000), Timeout.Infinite);
            }
        }

        /// <summary>Stops this instance.</summary>
        public override void Stop()
        {
            WindowsIdentity impersonatedIdentity;

            lock (this.syncRoot)
            {
                // Disarming under the lock means a scan that ends later finds enabled false and
                // does not re-arm the timer.
                this.directoryScanTimer.Change(Timeout.Infinite, Timeout.Infinite);
                impersonatedIdentity = this.windowsIdentity;
                this.windowsIdentity = null;
                this.enabled         = false;

                this.readerStrategy?.Stopping();
            }

            // The identity is disposed outside the lock, after the field is cleared, so a later
            // scan logs on again.
            if (impersonatedIdentity != null)
            {
                try
                {
                    impersonatedIdentity.Dispose();
                }
                catch (Exception exception)
                {
                    this.Logger.ErrorFormat(5394, "Error undoing the impersonation context {0}", exception.GetExceptionChain());
                }
            }
        }

        /// <summary>Scans the directory using the task asynchronous pattern.</summary>
        /// <param name="schedule">The schedule.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles")]
        private async void ScanDirectoryAsync(object schedule)
        {
            // This delegate is executed on some unknown worker thread, not the device's worker thread with the associated message context!!!
            var fileAge         = this.Configuration.FileAge * 1000;
            var pollingInterval = this.Configuration.PollingInterval * 1000;

            var nextScheduledWait = fileAge;
            var generation        = this.scanGeneration;

            // Allow the Before directory scanned override to change the polling interval if desired by setting a property on the event args
            var directoryScannedEventArguments = new DirectoryScannedEventArgs();
            var impersonationContext           = new ImpersonationContext();

            try
            {
                #region Before Directory Scanned

                this.BeforeDirectoryScanned?.Invoke(this, directoryScannedEventArguments);

                if (directoryScannedEventArguments.Abort)
                {
                    // Without a positive delay, an abort waits the file-age interval again.
                    if (directoryScannedEventArguments.DelayInSecondsUntilNextDirectoryScan > 0)
                    {
                        nextScheduledWait = directoryScannedEventArguments.DelayInSecondsUntilNextDirectoryScan * 1000;
                    }

                    return;
                }

                #endregion Before Directory Scanned

                // Since this callback happens on a different thread pool thread, we need to impersonate
                this.PerformImpersonation();
                impersonationContext.Impersonate(this.windowsIdentity);

                var directoryInformation = new DirectoryInfo(this.Configuration.SourcePath);
                var directoryDestination = string.IsNullOrWhiteSpace(this.Configuration.MoveToPath)
                    ? null
                    : new DirectoryInfo(this.Configuration.MoveToPath);

                #region Ensure the directories exist

                // Only validate the directroy the first time it enters the scan cycle
                if (!this.directoryValidated)
                {
                    this.ValidateDirectory(directoryInformation);

                    if (directoryDestination != null)
                    {
                        this.ValidateDirectory(directoryDestination);
                    }

                    this.directoryValidated = true;

                    // Strategy initialization runs once per start, after the folders are confirmed
                    // and under the impersonated identity.
                    this.readerStrategy.Initialize();
                }

                #endregion

                var theDirectory  = new DirectoryInfo(this.Configuration.SourcePath);
                var filesToRead   = string.IsNullOrWhiteSpace(this.Configuration.Filter) ? "*.*" : this.Configuration.Filter;
                var filesInFolder = theDirectory.GetFiles(filesToRead);

                var filesToProcess = new List<FileInformation>(filesInFolder.Length);
                // Capture the timestamp once for the entire directory to ensure old results don't sneak through
                var scanTime = DateTime.UtcNow;
                // A file qualifies only if it is not a ".state" file and its last write is older
                // than FileAge seconds at scan time. Example: FileAge 10 gives fileAge 10000 ms,
                // so a file written 4 s before the scan waits for a later cycle.
                filesToProcess.AddRange(filesInFolder.Where(file => string.Compare(file.Extension, ".state", StringComparison.OrdinalIgnoreCase) != 0 && (scanTime - file.LastWriteTimeUtc).TotalMilliseconds > fileAge).Select(file => new FileInformation(file)));

                this.OrderMatchingFiles(filesToProcess);

                #region After Directory Scanned

                // Inspect the list of files that matched the filter, clear this list and add the files to be processed.
                if (this.AfterDirectoryScanned != null)
                {
                    directoryScannedEventArguments.Clear();
                    directoryScannedEventArguments.Files = filesToProcess;

                    this.AfterDirectoryScanned.Invoke(this, directoryScannedEventArguments);
                }
                else
                {
                    // Without a subscriber the matched files are processed as found.
                    directoryScannedEventArguments.Files = filesToProcess;
                }

                // An empty or missing list, or an abort from the handler, ends the cycle; a
                // positive handler delay overrides the polling interval.
                if ((directoryScannedEventArguments.Files == null) || (directoryScannedEventArguments.Files.Count == 0) || directoryScannedEventArguments.Abort)
                {
                    // An override to the time before the directory is scanned again
                    nextScheduledWait = directoryScannedEventArguments.DelayInSecondsUntilNextDirectoryScan > 0
                        ? directoryScannedEventArguments.DelayInSecondsUntilNextDirectoryScan * 1000
                        : pollingInterval;

                    return;
                }
                #endregion

                #region Scan the directory and process the files
                var processingState = new FileProcessingState();

                // Files may have been added in the AfterDirectoryScanned event
                // Process the files provided by the configured File Reader
                foreach (var file in directoryScannedEventArguments.Files)
                {
                    // State lookup is case-insensitive on the full path, matching how state
                    // entries are removed and re-added in the finally block below.
                    FileReaderState readerState = this.readerStates.FirstOrDefault((element) => string.Compare(element.FileName, file.FileInfo.FullName, StringComparison.OrdinalIgnoreCase) == 0);

                    // Remove means a stored state exists and must be rewritten once this file
                    // is handled; None means nothing is persisted for this file.
                    var searchStateAction = readerState != null ? ReadStateAction.Remove : ReadStateAction.None;

                    processingState.SetState(file, readerState);

                    try
                    {
                        // Returning here still runs the per-file finally, so Add keeps the read
                        // position for this file, and the outer finally schedules no new scan
                        // while disabled.
                        if (!this.enabled || !this.MessageChannel.IsRunning)
                        {
                            searchStateAction = ReadStateAction.Add;
                            return;
                        }

                        // Retrieve the latest file information. The moveto scenario may have removed the file
                        impersonationContext.Impersonate(this.windowsIdentity);

                        // Must be refreshed to retrieve the latest values.
                        file.FileInfo.Refresh();

                        // Marked Remove so the finally block drops any stale stored state for
                        // a file that no longer exists.
                        if (file.FileInfo.Exists == false)
                        {
                            searchStateAction = ReadStateAction.Remove;
                            continue;
                        }

                        // THIS IS IMPORTANT! The file information for this file changed after we started processing so something has locked or is updating this file.
                        if (file.LastWriteTimeUtcAtStart != file.FileInfo.LastWriteTimeUtc)
                        {
                            continue;
                        }

                        // Clearing the read-only flag is tried first; the file is skipped only if
                        // the flag is still set afterwards.
                        if ((file.FileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            // Before throwing an error, reset the file readonly attributes and see if we can write to it...
                            try
                            {
                                file.FileInfo.Attributes = FileAttributes.Normal;
                            }
                            catch
                            {
                            }

                            if ((file.FileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                            {
                                this.Logger.ErrorFormat(5395, "File {0} is marked as readonly and cannot be processed", file.FileInfo.FullName);

                                // Location to delay the scanning of the directory while this 1 file is processed
                                if (filesToProcess.Count == 1)
                                {
                                    nextScheduledWait = pollingInterval;
                                }

                                continue;
                            }
                        }

                        if (this.BeforeProcessFile != null)
                        {
                            var beforeProcessFileEventArgs = new ProcessFileEventArgs(file);

                            this.BeforeProcessFile.Invoke(this, beforeProcessFileEventArgs);

                            // Skip the file is set to skip processing using this event
                            if (beforeProcessFileEventArgs.ProcessInstruction == MessageReaderProcessInstructionType.SkipAndProcessLater)
                            {
                                continue;
                            }

                            // Abort the directory scan using
                            if (beforeProcessFileEventArgs.ProcessInstruction == MessageReaderProcessInstructionType.AbortAndSleep)
                            {
                                if (beforeProcessFileEventArgs.DelayInSecondsUntilNextDirectoryScan > 0)
                                {
                                    // The delay is in seconds and becomes the wait before the
                                    // next scan.
                                    nextScheduledWait = beforeProcessFileEventArgs.DelayInSecondsUntilNextDirectoryScan * 1000;
                                }

                                // Ends this directory scan, the next scan is scheduled afterwards.
                                return;
                            }
                        }

                        // Track which file sent which message
                        var sourceUri = new Uri(file.FileInfo.FullName);

                        try
                        {
                            // The strategy yields messages from the current read position in
                            // processingState, so the state saved in the finally block lets a
                            // restart resume rather than repost.
                            foreach (var messageContext in this.readerStrategy.GetNextMessage(processingState))
                            {
                                // Stopping in the middle of a file records Add so
                                // LastMessagePosted is saved and reading resumes there.
                                if (!this.enabled || !this.MessageChannel.IsRunning)
                                {
                                    searchStateAction = ReadStateAction.Add;
                                    return;
                                }

                                messageContext.SourceUri = sourceUri;

                                // The impersonation belongs to the current thread and is undone before awaiting
                                impersonationContext.Undo();

                                // The await may resume on another thread, so impersonation is
                                // undone first and re-applied at the next file's start or before
                                // the move/delete step.
                                await this.MessageChannel.PostOnChannelAsync(messageContext);
                            }
                        }
                        catch (QueueStorageException) 
                        {
                            throw;
                        }
                        catch (Exception exception)
                        {
                            // Send it off to the listner so they can decide.
                            var afterProcessingFileEventArgs = new ProcessFileEventArgs(file)
                                                               {
                                                                   ProcessInstruction = (exception is IOException || exception is System.Security.SecurityException || exception is UnauthorizedAccessException) ? MessageReaderProcessInstructionType.AbortAndSleep : MessageReaderProcessInstructionType.SkipAndDeleteFile,
                                                                   Exception = exception
                                                               };

                            if (this.OnProcessingError != null)
                            {
                                this.OnProcessingError.Invoke(this, afterProcessingFileEventArgs);
                            }

                            if (afterProcessingFileEventArgs.ProcessInstruction == MessageReaderProcessInstructionType.SkipAndProcessLater)
                            {
                                continue;
                            }
                            else if (afterProcessingFileEventArgs.ProcessInstruction == MessageReaderProcessInstructionType.AbortAndSleep)
                            {
                                // A positive event delay, in seconds, replaces the polling
                                // interval for the rest of this scan.
                                nextScheduledWait = pollingInterval = afterProcessingFileEventArgs.DelayInSecondsUntilNextDirectoryScan > 0
                                    ? afterProcessingFileEventArgs.DelayInSecondsUntilNextDirectoryScan * 1000
                                    : pollingInterval;

                                // Rethrowing sends control to the per-file catch, which sets Add
                                // and the polling interval as the next wait.
                                throw;
                            }
                            else
                            {
                                // Add the file to the list of files to move or delete.
                                processingState.FilesToDelete.Add(file);

                                this.Logger.ErrorFormat(5643, "Error processing file {0}. {1}", file.FileInfo.FullName, exception.GetExceptionChain());
                            }
                        }

                        impersonationContext.Impersonate(this.windowsIdentity);

                        #region Move or Delete the files
                        if (directoryDestination != null)
                        {
                            // Move the files to the move-to location.
                            if (string.Compare(directoryDestination.FullName, directoryInformation.FullName, StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                // Distinct on full path, so a file listed twice is moved only
                                // once.
                                foreach (var fileToMove in processingState.FilesToDelete.Distinct(x => x.FileInfo.FullName))
                                {
                                    string destinationFile = null;

                                    // Up to 10 names are tried: the original, then name_1 through
                                    // name_9 before the extension. Example: a.txt becomes a_1.txt
                                    // when a.txt already exists at the destination.
                                    for (int iteration = 0; iteration < 10; iteration++)
                                    {
                                        // The first attempt keeps the file name, later attempts append the attempt number.
                                        destinationFile = Path.Combine(directoryDestination.FullName, iteration == 0 ? fileToMove.FileInfo.Name : $"{Path.GetFileNameWithoutExtension(fileToMove.FileInfo.Name)}_{iteration}{fileToMove.FileInfo.Extension}");

                                        if (!File.Exists(destinationFile)) break;
                                        destinationFile = null;
                                    }

                                    // destinationFile is null after the loop only when every
                                    // candidate name already exists.
                                    if (destinationFile == null)
                                    {
                                        this.Logger.ErrorFormat(5625, "Error moving file: '{0}' to '{1}'. Destination file already exists. The source file will be deleted.", fileToMove.FileInfo.Name, directoryDestination.FullName);

                                        try
                                        {
                                            fileToMove.FileInfo.Delete();
                                        }
                                        catch (Exception exception)
                                        {
                                            this.Logger.ErrorFormat(5626, "Error deleting file: '{0}'. {1}", fileToMove.FileInfo.Name, exception.GetExceptionChain());
                                        }

                                        continue;
                                    }

                                    try
                                    {
                                        fileToMove.FileInfo.MoveTo(destinationFile);
                                    }
                                    catch (Exception exception)
                                    {
                                        this.Logger.ErrorFormat(5627, "Error moving file: '{0}' to '{1}'. {2}", fileToMove.FileInfo.Name, directoryDestination.FullName, exception.GetExceptionChain());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Delete the successfully processed files
                            foreach (var fileToDelete in processingState.FilesToDelete)
                            {
                                try
                                {
                                    fileToDelete.FileInfo.Delete();
                                }
                                catch (Exception exception)
                                {
                                    this.Logger.ErrorFormat(5628, "Error deleting file: '{0}'. {1}", fileToDelete.FileInfo.Name, exception.GetExceptionChain());
                                }
                            }
                        }
                        #endregion
                    }
                    catch (Exception exception)
                    {
                        this.Logger.ErrorFormat(5300, "Error processing file: '{0}'. {1}", file.FileInfo.FullName, exception.GetExceptionChain());

                        // Keep trying
                        nextScheduledWait = pollingInterval;
                        searchStateAction = ReadStateAction.Add;
                    }
                    finally
                    {
                        // Only update the stored state when the state of this file changed.
                        if (searchStateAction != ReadStateAction.None)
                        {
                            // The state file lives in the service's own folder, so it is written
                            // under the process identity, not the impersonated one.
                            impersonationContext.Undo();

                            readerState = this.readerStates.FirstOrDefault(x => string.Compare(x.FileName, file.FileInfo.FullName, StringComparison.OrdinalIgnoreCase) == 0);

                            if (readerState != null)
                            {
                                this.readerStates.Remove(readerState);
                            }

                            // Update the state of this file we just processed.
                            if (searchStateAction == ReadStateAction.Add && processingState.LastMessagePosted > 0)
                            {
                                this.readerStates.Add(new FileReaderState { FileName = processingState.File.FileInfo.FullName, LastMessagePosted = processingState.LastMessagePosted });
                            }

                            this.WriteReaderState();
                        }
                    }
                }
                #endregion
            }
            catch (Exception exception)
            {
                this.Logger.ErrorFormat(5301, "Unexpected exception {0}", exception.GetExceptionChain());

                nextScheduledWait = pollingInterval;
            }
            finally
            {
                // Impersonation is undone before rescheduling so the pool thread is returned under
                // the process identity.
                impersonationContext.Undo();

                #region Reset the polling interval
                // The timer is one-shot and re-armed only here, so scans never overlap; once the
                // device is disabled or the channel stops, no further scan is scheduled.
                lock (this.syncRoot)
                {
                    if (this.enabled && this.MessageChannel.IsRunning && generation == this.scanGeneration)
                    {
                        this.directoryScanTimer.Change(nextScheduledWait, Timeout.Infinite);
                    }
                }
                #endregion
            }
        }

        /// <summary>Ensures the directory exists and that files can be written to it.</summary>
        /// <param name="directoryToCheck">The directory to check.</param>
        /// <exception cref="System.Exception"></exception>
        private void ValidateDirectory(DirectoryInfo directoryToCheck)
        {
            if (!directoryToCheck.Exists)
            {
                try
                {
                    directoryToCheck.Create();
                    this.Logger.InfoFormat("The folder '{0}' was created.", directoryToCheck);
                }
                catch (Exception)
                {
                    throw new System.Exception(String.Format("SourcePath {0} not found on the server.", directoryToCheck.FullName));
                }
            }

            try
            {
                // A uniquely named temp file probes write access under the current identity, which
                // is impersonated during scans.
                var testFile = Path.Combine(directoryToCheck.FullName, Guid.NewGuid().ToString("N") + ".tmp");

                File.WriteAllText(testFile, "test");
                File.Delete(testFile);
            }
            catch
            {
                throw new System.Exception(String.Format("Could not write to directory {0}. Please make sure the Alrora process been given read/write permission to this directory.", directoryToCheck.FullName));
            }
        }

        /// <summary>Orders the files in the collection using the associated read file order configuration.</summary>
        /// <param name="files">The files.</param>
        private void OrderMatchingFiles(List<FileInformation> files)
        {
            switch (this.Configuration.ReadFileOrder)
            {
                case FileOrder.Age_Ascending:
                    // Age is the later of the write and creation times, so a file that was copied
                    // in keeps its newer timestamp.
                    files.Sort(file => file.FileInfo.LastWriteTimeUtc > file.FileInfo.CreationTimeUtc ? file.FileInfo.LastWriteTimeUtc : file.FileInfo.CreationTimeUtc);
                    break;

                case FileOrder.Age_Descending:
                    files.SortDescending(file => file.FileInfo.LastWriteTimeUtc > file.FileInfo.CreationTimeUtc ? file.FileInfo.LastWriteTimeUtc : file.FileInfo.CreationTimeUtc);
                    break;

                case FileOrder.Name_Descending:
                    files.SortDescending(file => file.FileInfo.Name);
                    break;

                case FileOrder.Name_Ascending:
                    files.Sort(file => file.FileInfo.Name);
                    break;
            }
        }

        /// <summary>Reads the last state retrieved from the file system. Reconstruct the state of files that are currently
        /// being processed which were killed from a previous run.</summary>
        private void ReadReaderState()
        {
            this.readerStates.Clear();

            var filenameState = Path.Combine(this.readerStateDirectory, $"{this.DeviceKey}.state");

            // A missing state file means no saved positions, so every file is read from the start.
            if (!File.Exists(filenameState)) return;

            try
            {
                // A named identifier 
                var storedReaderState = Serialization.Deserialize<List<FileReaderState>>(File.ReadAllText(filenameState));

                this.readerStates.AddRange(storedReaderState);
            }
            catch (Exception exception)
            {
                this.Logger.ErrorFormat(5304, "Unable to convert the file {0} into a valid reader state object: {1}", filenameState, exception);
            }
        }

        /// <summary>Writes the state information to the file system. If the process is killed and restarted, it will attempt to restore this state.</summary>
        private void WriteReaderState()
        {
            try
            {
                // A named identifier 
                var filenameState = Path.Combine(this.readerStateDirectory, $"{this.DeviceKey}.state");

                File.WriteAllText(filenameState, Serialization.Serialize(this.readerStates, true));
            }
            catch (Exception exception)
            {
                this.Logger.ErrorFormat(5373, "Unable to write the reader state to file: {0}", exception.Message);
            }
        }

        /// <summary>Performs the Windows 'Change user' using impersonation.</summary>
        private void PerformImpersonation()
        {
            // The logon happens once and is cached until Stop clears it.
            if (this.windowsIdentity != null)
            {
                return;
            }

            if (!this.Configuration.UseImpersonation)
            {
                return;
            }

            var password = this.decryption.DecryptToString(this.Configuration.Password);

            try
            {
                // An interactive logon is tried first; NewCredentials is the fallback. If both
                // fail, the identity stays null and the scan runs under the process account.
                this.windowsIdentity = LogonUtility.ImpersonateIdentity(this.Configuration.Username, password, LogonUtility.LogonTypes.LOGON32_LOGON_INTERACTIVE);
            }
            catch
            {
                // When the interactive logon fails, attempt to use new credentials.
                try
                {
                    this.windowsIdentity = LogonUtility.ImpersonateIdentity(this.Configuration.Username, password, LogonUtility.LogonTypes.LOGON32_LOGON_NEW_CREDENTIALS);
                }
                catch (Exception exception)
                {
                    this.Logger.ErrorFormat(5396, "Error impersonating user. {0}", exception.GetExceptionChain());
                }
            }
        }

        /// <summary>The impersonation context class to simplify things.</summary>
        private class ImpersonationContext : IDisposable
        {
            private WindowsImpersonationContext context;

            /// <summary>Performs the un-impersonation</summary>
            public void Undo()
            {
                this.Dispose();
            }

            /// <summary>Performs the impersonation.</summary>
            /// <param name="identity">The identity.</param>
            public void Impersonate(WindowsIdentity identity)
            {
                // A second Impersonate call while a context is already active does nothing, so
                // every Impersonate is matched by a single Undo.
                if ((identity != null) && (this.context == null))
                {
                    this.context = identity.Impersonate();
                }
            }

            /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
            public void Dispose()
            {
                if (this.context != null)
                {
                    this.context.Dispose();
                    this.context = null;
                }
            }
        }
    }
}

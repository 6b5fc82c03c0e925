/*
 * Collects incoming messages into a local working file and, once any configured limit condition is
 * met, hands that file to a delivery step. Delivery can zip the file, then moves or copies it to a
 * folder or uploads it over FTP. Message writes, the re-evaluation timer and Stop share one lock
 * around the current file context. In asynchronous mode a full file is renamed to a ready file and
 * queued, and a background loop started by Start delivers each one, retrying until it succeeds, a
 * handler skips it or the device stops. In synchronous mode the file is delivered inline while the
 * write still holds the lock. A separate one-shot timer purges old or excess files from a
 * configured folder, optionally under an impersonated Windows account.
 */
#region Using Directives

using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Threading;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Nito.AsyncEx;
using FluentFTP;
using FluentFTP.Exceptions;
using ErrorEventArgs = Alrora.Core.ErrorEventArgs;

#endregion

namespace Alrora.Device.FileWriter
{
  // ReSharper disable once UnusedMember.Global

  [DevicePlugin("File Writer Device", "Writes messages to the file system", DeviceDefinitionFlags.None, typeof(object), typeof(object), typeof(FileWriterConfigurationFactory))]
  public class FileWriterDevice : VelreVanBaseDevice<FileWriterConfiguration>
  {
    public const string AfterConditionsCheckedEvent = "topic://FileWriterDevice/AfterConditionsCheckedEvent";

    public const string AfterProcessFileEvent = "topic://FileWriterDevice/AfterProcessFileEvent";

    public const string ProcessFileErrorEvent = "topic://FileWriterDevice/ProcessFileErrorEvent";

    /// <summary>
    /// Lower bound for the due time passed to the re-evaluation timer: SetProcessTimerTimeout hands
    /// Timer.Change the larger of this value and the smallest condition re-evaluation value.
    /// </summary>
    private const int UprocessedTimerInterval = 60000;

    /// <summary>
    /// Shared zero-length frame used for both start and end frames when framing is off, so
    /// WriteMessageAsync gets non-null arrays either way.
    /// </summary>
    private static readonly byte[] EmptyArray = { };

    /// <summary>
    /// Fired after all conditions have been checked against the current file
    /// </summary>

    [EventPublication(AfterConditionsCheckedEvent, "Fired after all conditions have been checked against the current file")]
    public event EventHandler<AfterConditionsCheckedEventArgs> AfterConditionsChecked;

    /// <summary>
    /// Fired after file has been processed, i.e. copy to a URL, FTP, compressed, etc
    /// </summary>

    [EventPublication(AfterProcessFileEvent, "Fired after file has been processed, i.e. copy to a URL, FTP, compressed, etc")]
    public event EventHandler<AfterProcessFileEventArgs> AfterProcessFile;

    /// <summary>
    /// If an error occurs during the processing of a file, fire this event
    /// </summary>

    [EventPublication(ProcessFileErrorEvent, "Fired if an error occurs during the processing of a file, i.e. copy to a URL, FTP, compressed, etc")]
    public event EventHandler<ProcessFileErrorArgs> ProcessFileError;

    /// <summary>
    /// The one working file the device writes into; it is reused across files and guarded by _mutex
    /// whenever messages, the timer or Stop touch it.
    /// </summary>
    private readonly FileContext _currentFileContext = new FileContext();

    /// <summary>
    /// The event argument objects are single instances that are reset and reused for every raise,
    /// so handlers should not keep references to them.
    /// </summary>
    private readonly AfterConditionsCheckedEventArgs _afterConditionsCheckedEventArgs = new AfterConditionsCheckedEventArgs();

    private readonly ProcessFileErrorArgs _processFileErrorArgs = new ProcessFileErrorArgs();

    private readonly AfterProcessFileEventArgs _afterProcessFileEventArgs = new AfterProcessFileEventArgs();

    private readonly Timer _uprocessedTimer;

    private readonly Timer _purgeTimer;

    private readonly IZipService _zipService;

    private readonly IDecryption _decryption;

    /// <summary>
    /// Serialises ProcessMessageAsync, OnUprocessedTimerTimeout and the stream close in Stop, so a
    /// file is never closed or renamed while a message is being written to it.
    /// </summary>
    private readonly SimpleHybridLock _mutex = new SimpleHybridLock();

    /// <summary>
    /// Guards creation, swapping and disposal of _client; the connect itself runs outside this
    /// lock.
    /// </summary>
    private readonly object _ftpLocker = new object();

    private AsyncProducerConsumerQueue<string> _queue;

    private CancellationTokenSource _cts;

    private Encoding _encoding;

    private byte[] _startFrameBytes;

    private byte[] _endFrameBytes;

    private bool _isRunning;

    /// <summary>
    /// Set by Start so the first message after a restart first checks whether a reopened leftover
    /// file already meets a limit and should be queued before anything is appended.
    /// </summary>
    private bool _forceProcessToQueueOnStart;

    private string _localProcessDirectory;

    private AsyncFtpClient _client;

    private int _purgeTimerInterval;

    /// <summary>
    /// True only when the sole condition is a message count of 1; the flag is passed to
    /// WriteMessageAsync on every write.
    /// </summary>
    private bool _isSingleMessageDevice;

    private WindowsIdentity _identity;

    private string _decryptedPassword;

    private string _decryptedFtpPassword;

    /// <summary>
    /// Case-insensitive cache of folders already created or found, so CreateDirectory skips the
    /// file system check on repeat calls; Start clears it.
    /// </summary>
    private readonly ConcurrentDictionary<string, object> _createDirectoryTracker = new ConcurrentDictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// Once a direct File.Move to the destination throws, this stays true until the next Start, and
    /// CopyFile then goes straight to the stream copy through a temp file.
    /// </summary>
    private bool _fileMoveFailed;

    public FileWriterDevice()
    {
      // Both timers are created unarmed; Start and SetProcessTimerTimeout arm them later with
      // Change.
      _uprocessedTimer = new Timer(OnUprocessedTimerTimeout);
      _purgeTimer = new Timer(OnPurgeTimer);
      _zipService = ServiceProvider.GetInstance<IZipService>();
      _decryption = ServiceProvider.GetInstance<IDecryption>();
      ReOpenFileOnStart = true;
    }

    #region VelreVanBaseDevice Members

    // ReSharper disable once RedundantOverriddenMember
    public override bool DeviceChangesMessage => false;

    /// <summary>
    /// True only between Start and Stop while the channel is starting or running; ProcessFile's
    /// retry loop and the re-arming of both timers stop once it turns false.
    /// </summary>
    private bool IsActive => _isRunning && (MessageChannel.Status == ChannelState.Running || MessageChannel.Status == ChannelState.Starting);

    public bool ReOpenFileOnStart { get; set; }

    /// <summary>
    /// Load and de-serialize the configuration
    /// </summary>
    /// <param name="configuration"></param>
    /// <remarks>This is where children override the behavior of the bass class</remarks>

    // ReSharper disable once RedundantOverriddenMember
    public override void Load(string configuration)
    {
      base.Load(configuration);

      // Conditions are built from the loaded configuration here, because Start needs
      // HighLimitConditions to decide when a file is complete.
      Configuration.DeserializeHighLimitConditions();
    }

    /// <summary>
    /// Start accepting messages
    /// </summary>
    /// <remarks>This is where children override the behavior of the base class</remarks>
    public override void Start()
    {
      _isRunning = true;
      _forceProcessToQueueOnStart = true;
      _fileMoveFailed = false;

      _cts = new CancellationTokenSource();

      _queue = new AsyncProducerConsumerQueue<string>();

      _createDirectoryTracker.Clear();

      try
      {
        if (Configuration.DestinationType == DestinationType.File)
        {
          // Only the password for the active destination type is decrypted; a decryption failure
          // is swallowed, which leaves the previous value (null on first start) in place.
          _decryptedPassword = _decryption.DecryptToString(Configuration.Password);
        }
        else
        {
          _decryptedFtpPassword = _decryption.DecryptToString(Configuration.FtpPassword);
        }
      }
      catch
      {
        // ignored
      }

      Configuration.ResetCache();

      if (string.IsNullOrEmpty(Configuration.TempDestination))
      {
        Configuration.TempDestination = Path.Combine(AssemblyResolver.RootDirectory, "UserData");
      }

      // Each device gets its own working folder keyed by its DeviceKey in the "N" format (32 hex
      // digits, no dashes), so two writers sharing a TempDestination never pick up each other's
      // files.
      _localProcessDirectory = Path.Combine(Configuration.TempDestination, "FwOutput_" + DeviceKey.ToString("N"), Configuration.ProcessingSubFolder);

      CreateDirectory(_localProcessDirectory);

      if (Configuration.HighLimitConditions.Count == 0)
      {
        throw new Exception("The FileWriterDevice requries at least 1 condition. Please update the configuration and restart the channel.");
      }

      // For example, a single MessageCountCondition with MaxMessageCount 1 gives true, while the
      // same condition with 2, or any second condition, gives false.
      _isSingleMessageDevice = Configuration.HighLimitConditions.Count == 1 && Configuration.HighLimitConditions.First() is MessageCountCondition msgCount && msgCount.MaxMessageCount == 1;

      if (Configuration.DestinationType == DestinationType.Ftp)
      {
        if (string.IsNullOrWhiteSpace(Configuration.FtpHost))
        {
          throw new Exception("Ftp Host is not configured.");
        }

        if (!Configuration.FtpPort.HasValue)
        {
          // A missing port defaults to 990 for implicit FTPS and 21 for plain or explicit mode;
          // the value is written back so OpenConnection and the status text can read
          // FtpPort.Value.
          Configuration.FtpPort = Configuration.FtpSecurityMode == FtpSecurityMode.Implicit ? 990 : 21;
        }
      }

      _encoding = Encoding.GetEncoding(Configuration.MessageFraming.MessageEncodingCodePage);
      if (_encoding == null)
      {
        throw new Exception($"Failed to create encoding with Id {Configuration.MessageFraming.MessageEncodingCodePage}");
      }

      // Every condition restarts its counting at each Start.
      Configuration.HighLimitConditions.ForEach(c => c.Reset());

      _currentFileContext.FileNameTemplate = Configuration.FileNameTemplate;
      _currentFileContext.UseFileTemplate = Configuration.Rename;
      _currentFileContext.RenameFileMethod = Configuration.GetFilename;
      _currentFileContext.ProcessingDirectory = _localProcessDirectory;

      if (Configuration.FrameMessages)
      {
        var messageFramer = Configuration.MessageFraming.GetMessageFraming();
        _startFrameBytes = messageFramer.StartFrameBytes;
        _endFrameBytes = messageFramer.EndFrameBytes;
      }
      else
      {
        _startFrameBytes = EmptyArray;
        _endFrameBytes = EmptyArray;
      }

      var folder = new DirectoryInfo(_localProcessDirectory);

      // Temp files left from an interrupted copy, zip or failed cleanup are discarded; a file that
      // cannot be deleted is left behind without an error.
      foreach (var file in folder.GetFiles("*.tmp"))
      {
        try
        {
          file.Delete();
        }
        catch
        {
          // ignored
        }
      }

      // Only the newest leftover working file is reopened so writing continues in it; older .cur
      // files stay untouched in the folder.
      var curFile = folder.GetFiles("*.cur").OrderByDescending(d => d.CreationTimeUtc).FirstOrDefault();
      if (curFile != null && ReOpenFileOnStart)
      {
        try
        {
          _currentFileContext.ReOpenFile(curFile.FullName);
        }
        catch (Exception ex)
        {
          Logger.ErrorFormat(5286, "Failed open file: {0}. {1}", curFile.FullName, ex);
        }
      }

      // Files that were ready but not delivered before the last stop are queued oldest first by
      // creation time, so delivery order follows write order.
      var completedFiles =
        folder.GetFiles("*.rdy")
              .OrderBy(f => f.CreationTimeUtc)
              .ToList();

      // Asynchronous mode always starts the delivery loop; synchronous mode starts it only to
      // drain leftover ready files. Start does not wait for the returned task.
      if (!Configuration.IsSynchronous || completedFiles.Count > 0)
      {
        completedFiles.ForEach(f => _queue.Enqueue(f.FullName));

        ProcessQueueAsync(_cts.Token);
      }

      if (Configuration.FilePurgeAction != FilePurgeAction.None && Configuration.CanRunPurge)
      {
        // FilePurgingTimerIntervalInHours is read as minutes when the override is set: a value of
        // 2 gives 120000 ms with the override and 7200000 ms without.
        _purgeTimerInterval = Configuration.FilePurgingTimerIntervalInHours * (Configuration.OverridePurgeIntervalToMinutes ? 60000 : 3600000);

        _purgeTimer.Change(_purgeTimerInterval, Timeout.Infinite);
      }

      // Arms the re-evaluation timer at once in case a reopened file already holds data.
      SetProcessTimerTimeout();

      UpdateDeviceStatus();
    }

    /// <summary>
    /// Stop accepting messages.
    /// </summary>

    public override void Stop()
    {
      bool lockTaken = false;

      try
      {
        _isRunning = false;

        // Cancelling first makes a running DequeueAsync or FTP call end, and makes any later
        // ProcessMessageAsync that captured this source throw.
        if (!_cts.IsCancellationRequested)
        {
          _cts.Cancel(false);
        }

        _uprocessedTimer.Change(Timeout.Infinite, Timeout.Infinite);

        _purgeTimer.Change(Timeout.Infinite, Timeout.Infinite);

        // Completing the queue lets a pending DequeueAsync finish; the loop in ProcessQueueAsync
        // swallows that exception and exits.
        _queue?.CompleteAdding();

        CloseFtpConnection();

        var identity = _identity;
        _identity = null;

        if (identity != null)
        {
          try
          {
            identity.Dispose();
          }
          catch (Exception ex)
          {
            Logger.ErrorFormat(5388, "Error undoing the impersonation context {0}", ex.GetExceptionChain());
          }
        }

        // The lock is waited for at most 500 ms; the stream is closed even when the lock was not
        // taken, so Stop does not hang behind a write stuck on I/O.
        lockTaken = _mutex.TryEnter(500);

        _currentFileContext.CloseStream(true);
      }
      catch (Exception ex)
      {
        Logger.WarnFormat(5265, "Failed during File Writer Stop operation: {0}", ex);
      }

      if (lockTaken)
      {
        _mutex.Leave();
      }
    }

    /// <summary>
    /// The device's actual message processor
    /// </summary>
    /// <param name="context">The <see cref="IMessageContext">context</see> that contains the message and meta data, etc</param>

    public override void ProcessMessage(IMessageContext context)
    {
      // Blocks the calling thread until the async write, and any synchronous delivery it triggers,
      // has finished.
      ProcessMessageAsync(context, MessageChannel.CancellationToken).Wait();
    }

    /// <summary>
    /// Called if a retryable error occurs
    /// </summary>
    /// <param name="context">The original context (message)</param>
    /// <param name="args">the current error event info</param>

    public override void OnError(IMessageContext context, ErrorEventArgs args)
    {
      // Every failed message is retried after 30 seconds; only retries whose count is a multiple
      // of 10 are logged, for example counts 0, 10 and 20, while 1 through 9 return silently.
      args.ShouldRetry = true;
      args.SleepTime = TimeSpan.FromSeconds(30);

      if (args.TotalRetries % 10 != 0) // log every 10
      {
        return;
      }

      Logger.ErrorFormat(5711, "Failed to write message to {0}: {1}", _localProcessDirectory, args.Exception.GetExceptionChain());
    }

    public override async Task ProcessMessageAsync(IMessageContext context, CancellationToken cancellationToken)
    {
      var locked = false;

      try
      {
        _mutex.Enter();

        locked = true;

        // Captures the source created by Start so the synchronous delivery below uses the token of
        // this run even if Stop cancels it meanwhile.
        var cts = _cts;

        if (_forceProcessToQueueOnStart)
        {
          _forceProcessToQueueOnStart = false;

          // Uses the reopened file from a previous run: if it already meets a limit, it is queued
          // before this message goes into a fresh file.
          if (!Configuration.IsSynchronous && CheckConditions())
          {
            EnqueueCurrentFile();
          }
        }

        cts.Token.ThrowIfCancellationRequested();

        cancellationToken.ThrowIfCancellationRequested();

        try
        {
          await _currentFileContext.WriteMessageAsync(_startFrameBytes, _endFrameBytes, _encoding, context, _isSingleMessageDevice).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
          // After an I/O or disposal error the same file is reopened so the retry requested in
          // OnError can append to it; the exception is rethrown so the channel sees the failure.
          if (ex is IOException || ex is ObjectDisposedException)
          {
            _currentFileContext.ReOpenFile(_currentFileContext.CurrentFilePath);
          }

          throw;
        }

        // Below the limit the file stays open and the timer is re-armed, so a time-based condition
        // can still close the file when no more messages arrive.
        if (!CheckConditions())
        {
          SetProcessTimerTimeout();
          return;
        }

        if (Configuration.IsSynchronous)
        {
          var curFile = _currentFileContext.CurrentFilePath;

          // In synchronous mode the file is closed and delivered under the lock, so the message
          // call completes only after delivery ends or throws.
          _currentFileContext.CloseStream(false);

          await ProcessFile(curFile, cts.Token);

          return;
        }

        EnqueueCurrentFile();
      }
      finally
      {
        if (locked)
        {
          _mutex.Leave();
        }
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Close the current file and enqueue it for processing
    /// </summary>

    private void EnqueueCurrentFile()
    {
      // Must run under _mutex: it closes the current stream and renames the file, so a concurrent
      // write would lose data or hit a closed stream.
      var file = _currentFileContext.CurrentFilePath;

      _currentFileContext.CloseStream(false);

      // Replaces the last three characters of the name, so "a.cur" becomes "a.rdy"; the renamed
      // file is what the queue and a later Start pick up.
      var readyFilePath = file.Substring(0, file.Length - 3) + "rdy";
      File.Move(file, readyFilePath);
      _queue.Enqueue(readyFilePath);
    }

    private bool CheckConditions()
    {
      // Any check clears the start-up flag, so a timer check that runs before the first message
      // also cancels the forced check in ProcessMessageAsync.
      _forceProcessToQueueOnStart = false;

      // only process the file if it has data

      var fileStream = _currentFileContext.CurrentFileStream;
      // A missing stream means no data has been written since the last file was handed off, so
      // there is nothing to deliver.
      if (fileStream == null)
      {
        return false;
      }

      _afterConditionsCheckedEventArgs.FileContext = _currentFileContext;
      // The file is due when at least one condition is at its limit; subscribers to
      // AfterConditionsChecked can change ShouldProcess, and their value is what this method
      // returns.
      _afterConditionsCheckedEventArgs.ShouldProcess = Configuration.HighLimitConditions.Any(c => c.IsAtHighLimit(_currentFileContext));
      _afterConditionsCheckedEventArgs.IsSynchronous = Configuration.IsSynchronous;

      AfterConditionsChecked?.Invoke(this, _afterConditionsCheckedEventArgs);

      return _afterConditionsCheckedEventArgs.ShouldProcess;
    }

    private async Task ProcessQueueAsync(CancellationToken cancellationToken)
    {
      if (Configuration.DestinationType == DestinationType.Ftp)
      {
        try
        {
          // The initial connect is bounded to 10 seconds, or ends earlier when the device stops;
          // failure here only logs, because FtpCopy connects again per file.
          var timeoutCts = new CancellationTokenSource(10000);
          var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);

          await OpenConnection(linkedCts.Token);
        }
        catch (Exception ex)
        {
          if (!cancellationToken.IsCancellationRequested && !(ex is OperationCanceledException))
          {
            Logger.ErrorFormat(5695, "Warning: An attempt to connect to the ftp server {0}:{1} failed. {2}", Configuration.FtpHost, Configuration.FtpPort, ex.Message);
          }
        }
      }

      try
      {
        while (!cancellationToken.IsCancellationRequested)
        {
          // Files are delivered one at a time in queue order; a file stuck in ProcessFile's retry
          // loop blocks the files behind it.
          var filePath = await _queue.DequeueAsync(cancellationToken).ConfigureAwait(false);

          await ProcessFile(filePath, cancellationToken).ConfigureAwait(false);
        }
      }
      catch
      {
        // ignored
      }
    }

    private void SetProcessTimerTimeout()
    {
      if (Configuration.IsSynchronous)
      {
        return;
      }

      if (!IsActive || _currentFileContext.CurrentFileStream == null)
      {
        return;
      }

      // The smallest value over all conditions wins; int.MaxValue from every condition means no
      // condition needs a timer, so none is armed.
      var reevaluateIn = Configuration.HighLimitConditions.Select(c => c.ReevaluateInSeconds(_currentFileContext)).Min();

      if (reevaluateIn == int.MaxValue)
      {
        return;
      }

      // With a smallest value of 30 the due time becomes 60000, with 90000 it stays 90000; the
      // callback re-arms the timer itself, so the period is effectively unused.
      _uprocessedTimer.Change(reevaluateIn > UprocessedTimerInterval ? reevaluateIn : UprocessedTimerInterval, int.MaxValue);
    }

    public async Task ProcessFile(string filePath, CancellationToken cancellationToken)
    {
      // The error args object is shared across calls, so its SleepTime carries over from the last
      // failure when no handler is attached.
      _processFileErrorArgs.FilePath = filePath;

      var failureCount = -1;

      while (IsActive)
      {
        cancellationToken.ThrowIfCancellationRequested();

        try
        {
          // A file that has vanished, for example delivered before a crash, is logged and given up
          // instead of retried.
          if (!File.Exists(filePath))
          {
            Logger.ErrorFormat(5319, "Error '{0}' not found.  File Writer Device in channel {1}", filePath, MessageChannel.ChannelName);
            return;
          }

          await RunActions(filePath, cancellationToken).ConfigureAwait(false);

          return;
        }
        catch (Exception ex)
        {
          cancellationToken.ThrowIfCancellationRequested();

          // notify developer of retried error 
          // default behavior retries after 60 seconds

          if (ProcessFileError != null)
          {
            // Handlers may change SleepTime to alter the wait before the next attempt, or set
            // SkipFile to abandon the file while leaving it on disk.
            _processFileErrorArgs.SleepTime = TimeSpan.FromSeconds(60);
            _processFileErrorArgs.SkipFile = false;
            _processFileErrorArgs.WasCanceled = cancellationToken.IsCancellationRequested;
            _processFileErrorArgs.Exception = ex;

            ProcessFileError(this, _processFileErrorArgs);

            if (_processFileErrorArgs.SkipFile)
            {
              return;
            }
          }

          // failureCount starts at -1 so the first failure increments it to 0 and logs; after that
          // failures 6, 11, 16 and so on are logged.
          if (++failureCount % 5 == 0) // every 5 ticks, output a warning, this prevents an absurd number of log entries
          {
            Logger.ErrorFormat(5266, "Failed to write message to output file, retrying in 60 seconds. {0}", ex.GetExceptionChain());
          }
        }

        // wait x seconds before reattempting
        // default behavior is 60 seconds

        await Task.Delay(_processFileErrorArgs.SleepTime, cancellationToken);
      }
    }

    private void OnUprocessedTimerTimeout(object state)
    {
      bool locked = false;

      try
      {
        var cts = _cts;
        // A timer tick before the first Start has no cancellation source yet and does nothing.
        if (cts == null)
        {
          return;
        }

        _mutex.Enter();

        locked = true;

        if (CheckConditions())
        {
          EnqueueCurrentFile();
        }
      }
      catch (Exception ex)
      {
        Logger.ErrorFormat(5696, "Error in OnUprocessedTimerTimeout. {0}", ex.GetExceptionChain());
      }
      finally
      {
        if (locked)
        {
          _mutex.Leave();
        }

        // Re-arms after every tick, including failed ones, as long as the device is active and a
        // file is open.
        SetProcessTimerTimeout();
      }
    }

    private async Task RunActions(string filePath, CancellationToken cancellationToken)
    {
      _afterProcessFileEventArgs.StartTimer();

      // The source file and, when compressed, the zip are removed only after a successful
      // delivery; any exception before that leaves them in place for the retry.
      var filesToDelete = new List<string> { filePath };

      var outputFileName = Path.GetFileName(filePath) ?? "";

      // The part after the last underscore is dropped when renaming by template, so "abc_123.rdy"
      // becomes "abc"; without the template it becomes "abc_123.txt". A name with no underscore,
      // or one starting with it, keeps its .rdy extension.
      var index = outputFileName.LastIndexOf('_');
      if (index > 0)
      {
        outputFileName = _currentFileContext.UseFileTemplate ? outputFileName.Substring(0, index) : outputFileName.Substring(0, outputFileName.Length - 3) + "txt";
      }

      string zipFile = null;

      if (Configuration.Compress)
      {
        // Zipping runs on the thread pool; a zip already built by an earlier failed attempt is
        // reused by Compress rather than built again.
        zipFile = await Task.Run(() => Compress(filePath, outputFileName, cancellationToken), cancellationToken).ConfigureAwait(false);
        filesToDelete.Add(zipFile);
      }

      InferDestination(filePath, zipFile, outputFileName, out var sourceFile, out var tempFile, out var destFile);

      if (Configuration.DestinationType == DestinationType.File)
      {
        await CopyFile(sourceFile, tempFile, destFile, cancellationToken).ConfigureAwait(false);
      }
      else
      {
        // FTP paths use forward slashes, so Windows separators from Path.Combine are turned around
        // in the destination path.
        destFile = destFile.Replace("\\", "/");

        var ftpFailed = false;

        try
        {
          await FtpCopy(sourceFile, tempFile, destFile, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
          Logger.DebugFormat("FtpCopy failed. {0}", ex.GetExceptionChain());
          CloseFtpConnection();
          ftpFailed = true;
        }

        // A failed upload is tried once more on a fresh connection, because CloseFtpConnection
        // dropped the old client; a second failure reaches ProcessFile's retry loop.
        if (ftpFailed)
        {
          try
          {
            await FtpCopy(sourceFile, tempFile, destFile, cancellationToken).ConfigureAwait(false);
          }
          catch (Exception)
          {
            CloseFtpConnection();
            throw;
          }
        }
      }

      foreach (var file in filesToDelete)
      {
        try
        {
          if (File.Exists(file))
          {
            File.Delete(file);
          }
        }
        catch (Exception ex)
        {
          try
          {
            // A local file that cannot be deleted is renamed to end in .tmp, so the next Start
            // deletes it instead of queueing the ready file again.
            File.Move(file, file + ".tmp");
          }
          catch
          {
            // ignored
          }

          Logger.DebugFormat("RunActions. {0}", ex.GetExceptionChain());
        }
      }

      _afterProcessFileEventArgs.StopTimer();

      if (AfterProcessFile != null)
      {
        _afterProcessFileEventArgs.DestinationFilePath = destFile;

        AfterProcessFile(this, _afterProcessFileEventArgs);
      }
    }

    public string LocalProcessingDestination => _localProcessDirectory;

    private void OnPurgeTimer(object state)
    {
      try
      {
        ImpersonateIdentity();

        using (new ImpersonationScope(_identity))
        {
          PurgeFiles();
        }
      }
      catch (Exception ex)
      {
        Logger.ErrorFormat(5698, "Error in OnPurgeTimer. {0}", ex.GetExceptionChain());
      }
      finally
      {
        // The purge timer is one-shot and is re-armed here only while the device is active, so
        // Stop ends the cycle.
        if (IsActive)
        {
          _purgeTimer.Change(_purgeTimerInterval, Timeout.Infinite);
        }
      }
    }

    private void PurgeFiles()
    {
      var folder = Configuration.PurgeDirectory;

      var extension = Configuration.PurgeExtension;

      var purgeAction = Configuration.FilePurgeAction;

      if (purgeAction == FilePurgeAction.RemoveWhenOlderThanDays)
      {
        // PurgeWhenLogOlderThanDays counts minutes when the override is set: a value of 7 keeps
        // files written in the last 7 minutes instead of 7 days.
        var olderThan = Configuration.OverridePurgeIntervalToMinutes
          ? DateTime.UtcNow.AddMinutes(Configuration.PurgeWhenLogOlderThanDays * -1)
          : DateTime.UtcNow.AddDays(Configuration.PurgeWhenLogOlderThanDays * -1);

        RecursivePurgeOlderThan(new DirectoryInfo(folder), extension, olderThan, true);

        return;
      }

      if (purgeAction != FilePurgeAction.RemoveWhenLargerThanSize)
      {
        return;
      }

      // Folder cleanup in size mode only removes folders created more than an hour ago, or a
      // minute with the override.
      var purgeFoldersOlderThan = Configuration.OverridePurgeIntervalToMinutes ? DateTime.UtcNow.AddMinutes(-1) : DateTime.UtcNow.AddHours(-1);

      var dirInfo = new DirectoryInfo(folder);
      var allFiles = dirInfo.EnumerateFiles("*" + extension, SearchOption.AllDirectories).ToList();

      // The limit is in decimal megabytes: 5 gives 5,000,000 bytes. Nothing is deleted while the
      // matching files add up to less than that.
      var alarmSizeMarker = Configuration.PurgeWhenLogBiggerThanMb * 1000000L;
      var totalDirectorySpaceUsedInBytes = allFiles.Sum(p => p.Length);

      if (totalDirectorySpaceUsedInBytes < alarmSizeMarker)
      {
        return;
      }

      // Files are sorted by last write time and deleted in that order until the running total
      // drops below the limit; the size is subtracted even when a delete fails.
      allFiles.Sort(f => f.LastWriteTimeUtc);

      foreach (var file in allFiles)
      {
        if (totalDirectorySpaceUsedInBytes < alarmSizeMarker)
        {
          break;
        }

        totalDirectorySpaceUsedInBytes -= file.Length;

        try
        {
          file.Delete();
        }
        catch (Exception ex)
        {
          Logger.DebugFormat("PurgeFiles. {0}", ex.GetExceptionChain());
        }
      }

      if (Configuration.RemoveLogFolderIfEmpty)
      {
        RecursiveDeleteEmpty(dirInfo, purgeFoldersOlderThan);
      }
    }

    /// <summary>
    /// Returns true when the folder still contains anything after cleanup. A child folder is
    /// deleted only when it is older than the cutoff and its own call reports it empty.
    /// </summary>
    private bool RecursiveDeleteEmpty(DirectoryInfo parentInfo, DateTime olderThan)
    {
      foreach (var childDir in parentInfo.EnumerateDirectories())
      {
        var childInfo = childDir;

        if (childInfo.CreationTimeUtc > olderThan)
        {
          continue;
        }

        if (RecursiveDeleteEmpty(childInfo, olderThan))
        {
          continue;
        }

        try
        {
          childInfo.Delete();
        }
        catch (Exception ex)
        {
          Logger.DebugFormat("RecursiveDeleteEmpty. {0}", ex.GetExceptionChain());
        }
      }

      return parentInfo.EnumerateFileSystemInfos().Any();
    }

    /// <summary>
    /// Returns true when anything under the folder was kept: a folder newer than the cutoff, a
    /// newer file, a file with another extension, or a subfolder that kept something. A failed
    /// delete does not count as kept.
    /// </summary>
    private bool RecursivePurgeOlderThan(DirectoryInfo parentInfo, string extension, DateTime olderThan, bool isBaseCall)
    {
      var hasWarnings = false;

      foreach (var childDir in parentInfo.EnumerateDirectories())
      {
        var childInfo = childDir;

        if (childInfo.CreationTimeUtc > olderThan)
        {
          hasWarnings = true;
          continue;
        }

        if (RecursivePurgeOlderThan(childInfo, extension, olderThan, false))
        {
          hasWarnings = true;
        }
      }

      foreach (var file in parentInfo.EnumerateFiles())
      {
        var fileInfo = file;

        if (fileInfo.LastWriteTimeUtc > olderThan || !fileInfo.Name.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
        {
          hasWarnings = true;
          continue;
        }

        try
        {
          fileInfo.Delete();
        }
        catch (Exception ex)
        {
          Logger.DebugFormat("RecursivePurgeOlderThan. {0}", ex.GetExceptionChain());
        }
      }

      if (!Configuration.RemoveLogFolderIfEmpty || hasWarnings)
      {
        return hasWarnings;
      }

      // The configured purge folder itself is never deleted, even when nothing in it was kept.
      if (isBaseCall)
      {
        return hasWarnings;
      }

      try
      {
        parentInfo.Delete();
      }
      catch (Exception ex)
      {
        Logger.DebugFormat("RecursivePurgeOlderThan. {0}", ex.GetExceptionChain());
      }

      return hasWarnings;
    }

    /// <summary>
    /// The logged-on identity is created once and reused until Stop disposes it. An interactive
    /// logon is tried first, then a new-credentials logon; if both fail, _identity stays null and
    /// the caller runs under the process account.
    /// </summary>
    private void ImpersonateIdentity()
    {
      var identity = _identity;

      if (identity != null)
      {
        return;
      }

      if (!Configuration.UseImpersonation)
      {
        return;
      }

      var user = Configuration.Username ?? string.Empty;

      try
      {
        _identity = LogonUtility.ImpersonateIdentity(user, _decryptedPassword, LogonUtility.LogonTypes.LOGON32_LOGON_INTERACTIVE);
      }
      catch
      {
        try
        {
          _identity = LogonUtility.ImpersonateIdentity(user, _decryptedPassword, LogonUtility.LogonTypes.LOGON32_LOGON_NEW_CREDENTIALS);
        }
        catch (Exception ex)
        {
          Logger.ErrorFormat(5389, "Error impersonating user. {0}", ex.GetExceptionChain());
        }
      }
    }

    private string Compress(string file, string outputFileName, CancellationToken cancellationToken)
    {
      // The zip is named after the output name, so "abc_123.txt" becomes "abc_123.zip"; it is
      // built under a .tmp name and renamed when done, so a half-written zip is never mistaken for
      // a finished one.
      var zipFile = Path.GetFileNameWithoutExtension(outputFileName ?? file) + ".zip";
      var zippingPath = Path.Combine(_localProcessDirectory, zipFile);
      var zipFilePath = zippingPath + ".tmp";

      // A finished zip from an earlier attempt is reused as it is, so a retry after a failed
      // upload does not compress again.
      if (File.Exists(zippingPath))
      {
        return zippingPath;
      }

      if (File.Exists(zipFilePath))
      {
        File.Delete(zipFilePath);
      }

      using (var inputStream = new FileStream(file, FileMode.Open, FileAccess.Read))
      {
        var dictionary = new Dictionary<string, Stream>
        {
          { Path.GetFileName(outputFileName), inputStream }
        };
        // The zip password is decrypted on every call and passed with the single entry named after
        // the output file.
        var password = _decryption.DecryptToString(Configuration.EncryptionPassword);

        var outputStream = _zipService.Zip(dictionary, password, zipFilePath, cancellationToken);
        outputStream.Close(); // done writing, closes the output 
      }

      File.Move(zipFilePath, zippingPath);

      return zippingPath;
    }

    /// <summary>
    /// With a zip, the zip is the file sent and the destination keeps ".zip"; otherwise
    /// outputFileName supplies the extension, which is empty for a template name such as "abc",
    /// giving a destination named just "abc".
    /// </summary>
    private void InferDestination(string file, string input, string outputFileName, out string outfile, out string tempFile, out string destFile)
    {
      var baseName = Path.GetFileName(file);

      var ext = ".txt";
      outfile = file;

      string fileBase;

      if (input != null)
      {
        fileBase = Path.GetFileName(input);
        outfile = input;
        ext = ".zip";
      }
      else if (outputFileName != null)
      {
        fileBase = outputFileName;
        ext = Path.GetExtension(outputFileName);
      }
      else
      {
        fileBase = baseName;
      }

      var dir = Configuration.GetDestinationFolder();

      tempFile = Path.Combine(dir, Path.GetFileNameWithoutExtension(fileBase) + ".tmp");

      destFile = Path.Combine(dir, Path.GetFileNameWithoutExtension(fileBase) + ext);
    }

    /// <summary>
    /// Any failure is rethrown as a plain exception naming the path, so callers see which folder
    /// could not be reached.
    /// </summary>
    private void CreateDirectory(string path)
    {
      try
      {
        if (_createDirectoryTracker.ContainsKey(path))
        {
          return;
        }

        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }

        _createDirectoryTracker.TryAdd(path, null);
      }
      catch (Exception ex)
      {
        throw new Exception($"Could not access directory {path}. {ex.GetExceptionChain()}");
      }
    }

    /// <summary>
    /// Returns true only when the direct move succeeded. An existing destination file is left alone
    /// and false is returned, after which RunActions still deletes the local copies.
    /// </summary>
    private async Task<bool> CopyFile(string source, string tempFile, string target, CancellationToken cancellationToken)
    {
      var destDir = Path.GetDirectoryName(target);

      if (!_fileMoveFailed)
      {
        ImpersonateIdentity();

        using (new ImpersonationScope(_identity))
        {
          if (File.Exists(target))
          {
            return false;
          }

          CreateDirectory(destDir);

          try
          {
            File.Move(source, target);
            return true;
          }
          catch
          {
            _fileMoveFailed = true;
          }
        }
      }

      // Fallback copy: data goes into the temp file first and is renamed to the target only after
      // a full flush, so the target name never points at a partial file.
      using (var sourceStream = new FileStream(source, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true))
      {
        ImpersonateIdentity();

        using (new ImpersonationScope(_identity))
        {
          if (File.Exists(target))
          {
            return false;
          }

          CreateDirectory(Path.GetDirectoryName(tempFile));
          CreateDirectory(destDir);

          using (var destStream = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true))
          {
            // Leftover bytes in the temp file from an earlier attempt are logged and truncated
            // before copying.
            if (destStream.Length > 0)
            {
              Logger.ErrorFormat(5272, "Destination file {0} already exists. The existing file will be replaced.", target);
              destStream.SetLength(0);
            }

            var buffer = new byte[32 * 1024];
            int bytesRead;
            while ((bytesRead = await sourceStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) != 0)
            {
              await destStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
            }

            await destStream.FlushAsync(cancellationToken);
          }

          try
          {
            File.Move(tempFile, target);
          }
          catch (Exception ex)
          {
            throw new Exception($"Couldn't move file from {tempFile} to {target}. {ex.GetExceptionChain()}");
          }
        }
      }

      return false;
    }

    private async Task FtpCopy(string sourceFile, string tempFile, string destFile, CancellationToken cancellationToken)
    {
      var client = await OpenConnection(cancellationToken);

      // The remote final name is the temp path with ".tmp" replaced by the destination's
      // extension: "/out/abc.tmp" with destFile "/out/abc.zip" gives "/out/abc.zip".
      var targetFile = tempFile.Substring(0, tempFile.Length - 4) + Path.GetExtension(destFile);

      try
      {
        // An existing remote file with the final name ends the upload without error, so the caller
        // treats the file as delivered.
        if (await client.FileExists(targetFile, cancellationToken).ConfigureAwait(false))
        {
          Logger.ErrorFormat(5273, "Destination file {0} already exists, skipping ftp upload.", targetFile);

          return;
        }
      }
      catch (Exception ex)
      {
        throw new FtpException("Failed during check for file existence on server", ex);
      }

      cancellationToken.ThrowIfCancellationRequested();

      try
      {
        var destinationDir = Path.GetDirectoryName(destFile);

        if (!string.IsNullOrEmpty(targetFile))
        {
          if (await client.DirectoryExists(targetFile, cancellationToken).ConfigureAwait(false))
          {
            await client.CreateDirectory(destinationDir, cancellationToken).ConfigureAwait(false);
          }
        }
      }
      catch (Exception ex)
      {
        throw new FtpException($"Ftp copy failed during remote directory existence/creation: {ex.GetExceptionChain()}");
      }

      cancellationToken.ThrowIfCancellationRequested();

      try
      {
        // A stale remote temp file from an interrupted upload is removed before uploading again.
        if (await client.FileExists(tempFile, cancellationToken).ConfigureAwait(false))
        {
          await client.DeleteFile(tempFile, cancellationToken).ConfigureAwait(false);
        }
      }
      catch (Exception ex)
      {
        throw new FtpException($"Ftp copy failed during existing temp file check: {ex.GetExceptionChain()}");
      }

      cancellationToken.ThrowIfCancellationRequested();

      try
      {
        // Uploads to the temp name with overwrite and asks the client to create missing remote
        // folders; the final name appears only through the rename below, after the upload
        // completes.
        var status = await client.UploadFile(sourceFile, tempFile, FtpRemoteExists.Overwrite, true, FtpVerify.None, null, cancellationToken).ConfigureAwait(false);
        if (status == FtpStatus.Failed)
        {
          throw new FtpException($"Uploading {sourceFile} to {tempFile} failed.");
        }
      }
      catch (Exception ex)
      {
        throw new FtpException($"Ftp copy failed during temp file copy command: {ex.GetExceptionChain()}");
      }

      cancellationToken.ThrowIfCancellationRequested();

      try
      {
        await client.Rename(tempFile, targetFile, cancellationToken).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        throw new FtpException($"Ftp rename to destination extension failed: {ex.GetExceptionChain()}");
      }
    }

    private async Task<AsyncFtpClient> OpenConnection(CancellationToken cancellationToken)
    {
      AsyncFtpClient ftp;

      // Only creation and swapping of the client are locked. Connecting (TLS and login included:
      // FluentFTP does all three in Connect) runs outside the lock on the shared instance.
      lock (_ftpLocker)
      {
        // A client is created lazily and reused across files until CloseFtpConnection drops it.
        if (_client == null)
        {
          // An empty configured password is sent as empty rather than as whatever decryption
          // produced.
          var password = string.IsNullOrEmpty(Configuration.FtpPassword) ? string.Empty : _decryptedFtpPassword;
          var config = new FtpConfig
          {
            // Unsecure: plain FTP; Explicit: AUTH TLS on the control port; Implicit: TLS from the
            // start (FTPS).
            EncryptionMode = Configuration.FtpSecurityMode == FtpSecurityMode.Explicit ? FtpEncryptionMode.Explicit
                           : Configuration.FtpSecurityMode == FtpSecurityMode.Implicit ? FtpEncryptionMode.Implicit
                           : FtpEncryptionMode.None,
            ValidateAnyCertificate = Configuration.AllowUntrustedServerCertificates,
            ConnectTimeout = 10000,
            ReadTimeout = 10000,
            DataConnectionConnectTimeout = 10000,
            DataConnectionReadTimeout = 10000,
            SocketKeepAlive = true,
            NoopInterval = 60000
          };

          _client = new AsyncFtpClient(Configuration.FtpHost, Configuration.FtpUsername ?? string.Empty, password, Configuration.FtpPort.Value, config);
        }

        ftp = _client;
      }

      // Connects only when the shared client is not both connected and logged in; the status shown
      // under the icon is refreshed whether the connect succeeds or fails.
      if (!ftp.IsConnected || !ftp.IsAuthenticated)
      {
        try
        {
          cancellationToken.ThrowIfCancellationRequested();
          await ftp.Connect(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
          throw new FtpException(Configuration.FtpSecurityMode == FtpSecurityMode.Unsecure ? "Failed to connect or log in to server." : "Failed to connect, secure or log in to server.", ex);
        }
        finally
        {
          UpdateDeviceStatus();
        }
      }

      return ftp;
    }

    private void UpdateDeviceStatus()
    {
      // Non-FTP destinations show an empty status; FTP shows host and port, coloured light green
      // only while the client is connected and authenticated.
      if (Configuration.DestinationType != DestinationType.Ftp)
      {
        DisplayStatus.Set(this, string.Empty, "White");
        return;
      }

      var connected = false;

      try
      {
        lock (_ftpLocker)
        {
          if (_client != null && _client.IsConnected && _client.IsAuthenticated)
          {
            connected = true;
          }
        }
      }
      catch (Exception ex)
      {
        Logger.DebugFormat("Exception in UpdateDeviceStatus. {0}", ex.GetExceptionChain());
      }

      DisplayStatus.Set(this, $"{Configuration.FtpHost}:{Configuration.FtpPort}", connected ? "LightGreen" : "White");
    }

    private void CloseFtpConnection()
    {
      lock (_ftpLocker)
      {
        if (_client != null)
        {
          try
          {
            _client.Dispose();
          }
          catch (Exception ex)
          {
            Logger.DebugFormat("CloseFtpConnection Dispose. {0}", ex.GetExceptionChain());
          }

          // Clearing the field makes the next OpenConnection build a new client instead of reusing
          // a disposed one.
          _client = null;
        }
      }

      // FluentFTP raises no state events, so the status under the icon is renewed here.
      UpdateDeviceStatus();
    }

    #endregion

    /// <summary>
    /// Configures the <see cref="Device{T}"/> instance. The configuration passed is
    /// the <see cref="IConfigurationFactory{T}"/> produced class dervied from <see cref="Config"/>.
    /// See the <see cref="DevicePluginAttribute"/> attribute;
    /// </summary>
    /// <param name="configuration"></param>

    public void Load(FileWriterConfiguration configuration)
    {
      try
      {
        Configuration = configuration;
      }
      catch (Exception ex)
      {
        // If assigning the configuration throws, the error is logged and a default configuration
        // is used, but only when none was set before.
        MessageChannel.Logger.Write(EventSeverity.Error, 0, "Could not attach configuration object '{0}'. Setting Configuration to default. Error {1}", configuration.GetType().Name, ex);

        if (Configuration == null)
        {
          Configuration = new FileWriterConfiguration();
        }
      }
    }

    /// <summary>
    /// Impersonates the given identity for the scope's lifetime and undoes it on Dispose; a null
    /// identity makes both steps do nothing, so the code runs under the current account.
    /// </summary>
    private class ImpersonationScope : IDisposable
    {
      private readonly WindowsImpersonationContext _context;

      public ImpersonationScope(WindowsIdentity identity)
      {
        if (identity == null)
        {
          return;
        }

        _context = identity.Impersonate();
      }

      public void Dispose()
      {
        if (_context == null)
        {
          return;
        }

        _context.Undo();
        _context.Dispose();
      }
    }
  }
}

/*
 * A system device that backs up channel configurations once a day at the configured hour and
 * minute. Start builds a file writer from the configuration and schedules the first run. Each run
 * checks whether any non-deleted channel was never backed up or was modified after its last
 * backup. If so, it exports every non-deleted channel into one zip archive, stamps the channels
 * and passes the archive to the writer. Each run schedules the next one, and Stop cancels the
 * timer and stops the writer.
 */
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Device.FileWriter;
using Alrora.Share;
using Alrora.Share.Entity;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Alrora.SystemDevice.ChangeHistory {
    [DevicePlugin(
        "Change History & Configuration Backup",
        "Tracks configuration changes and backs up channel configurations",
        DeviceDefinitionFlags.SystemDevice,
        typeof(object),
        typeof(object),
        typeof(ChangeHistoryFactory)
    )]
    public class ChangeHistoryDevice : VelreVanBaseDevice<ChangeHistoryConfiguration> {
        /// <summary>
        /// Built with no due time, so it stays idle until RerunBackupTimer calls Change.
        /// </summary>
        private readonly System.Threading.Timer _backupTimer;
        private FileWriterDevice _fileWrite;
        private readonly string _siteNameForMetaData;

        public ChangeHistoryDevice() {
            _backupTimer = new System.Threading.Timer(this.BackupTimerElapsed);
            InstallConfiguration sysconfig = (InstallConfiguration)Initializer.GetInstance<InstallConfiguration>();
            // The site name falls back to the licensee and becomes the first part of every archive
            // file name.
            _siteNameForMetaData = String.IsNullOrEmpty(sysconfig.SiteName)
                ? sysconfig.Licensee
                : sysconfig.SiteName;
            // Spaces and underscores become hyphens, so the site name is one hyphenated token in
            // front of the timestamp.
            _siteNameForMetaData = FileUtility.CleanFileName(_siteNameForMetaData)
                .Replace(" ", "-")
                .Replace("_", "-");
        }

        public override bool DeviceChangesMessage { get { return false; } }

        public override void Start() {
            // A disabled device creates no writer and never schedules the timer, so _fileWrite
            // stays null.
            if (!Configuration.IsEnabled) return;
            _fileWrite = new FileWriterDevice() {
                Configuration = Configuration.FileWriterConfig,
                MessageChannel = this.MessageChannel,
                ReOpenFileOnStart = false,
                DeviceKey = DeviceKey
            };
            if (!Configuration.FileWriterConfig.IsSynchronous) Configuration.FileWriterConfig.IsSynchronous = true; // Shouldn't ever use asynchronous
            // With a file destination and no path, archives go to a Backup folder under the root
            // directory.
            if (Configuration.FileWriterConfig.DestinationType == DestinationType.File
             && String.IsNullOrEmpty(Configuration.FileWriterConfig.FileDestination)) {
                Configuration.FileWriterConfig.FileDestination = Path.Combine(AssemblyResolver.RootDirectory, "Backup");
                try {
                    Directory.CreateDirectory(Configuration.FileWriterConfig.FileDestination);
                } catch (Exception ex) {
                    // The failure is only logged, and startup carries on with that path.
                    Logger.ErrorFormat(5313, "Could not create directory '{0}'. {1}", Configuration.FileWriterConfig.FileDestination, ex.GetExceptionChain());
                }
            }
            _fileWrite.Configuration.HighLimitConditions.Add(new MessageCountCondition());
            _fileWrite.Start();

            // Passing true lets a backup time less than a minute away still run today, after at
            // most one minute.
            RerunBackupTimer(true);
        }
        public override void Stop() {
            // The timer is stopped before the writer, so no new run can start against a stopped
            // writer.
            _backupTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (_fileWrite != null) _fileWrite.Stop();
            base.Stop();
        }
        /// <summary>
        /// This async void handler catches every exception itself, because an exception escaping it
        /// would not reach any caller.
        /// </summary>
        private async void BackupTimerElapsed(object state) {
            try {
                using (var context = new AlroraContext()) {
                    var needing_to_back_up = context.Channels
                        .Where(c => !c.IsDeleted
                                 && ( !c.LastBackupDateTime.HasValue
                                 ||    c.LastBackupDateTime < c.ModifiedDateTime )
                        );
                    // This query only decides whether a backup is needed; the export below still
                    // includes every non-deleted channel.
                    if (needing_to_back_up.Count() > 0) {
                        // All channels exported in this run get the same UTC stamp.
                        var updated_dates = DateTime.UtcNow;
                        // The archive is named after the site, a dot, then the local time as
                        // yyyyMMddHHmmss, with the extension eldetor.
                        string fn = Path.Combine(Configuration.IsEnabled ? _fileWrite.LocalProcessingDestination : AssemblyResolver.TempDirectory,
                                                 string.Format("{0}.{1}.eldetor", _siteNameForMetaData, DateTime.Now.ToString("yyyyMMddHHmmss")));
                        var decryption = ServiceProvider.GetInstance<IDecryption>();
                        string password = decryption.DecryptToString(Configuration.EncryptionPassword);
                        // A blank password turns encryption off; otherwise the archive uses WinZip
                        // AES-256.
                        if (string.IsNullOrWhiteSpace(password)) password = null;
                        using (var export = new ZipFile(fn) { ParallelDeflateThreshold = -1, Password = password, Encryption = password == null ? EncryptionAlgorithm.None : EncryptionAlgorithm.WinZipAes256 }) { // Don't use parallel, as both the MODO xml and resource image get huuge and use massive amounts of memory.
                            var channels = context.Channels.Include("Devices").Where(c => !c.IsDeleted).ToList();
                            int index = 0;
                            foreach (var channel in channels) {
                                // the following lines should hydrate the Plugin object automatically.
                                foreach (var device in channel.Devices) {
                                    // The plugin and its assembly files are loaded explicitly so
                                    // the export has them.
                                    context.Entry(device).Reference(d => d.Plugin).Load();
                                    context.Entry(device.Plugin).Collection(d => d.AssemblyFiles).Load();
                                }

                                // The index increases by one for each channel exported into the
                                // same archive.
                                await ImportExport.ExportChannelToFile(string.Empty, channel, export, null, index++, true, false);
                                channel.LastBackupDateTime = updated_dates;
                            }
                            export.Save();
                        }
                        // The stamps are stored only after the archive is saved, so a failed run
                        // leaves the channels unstamped and the next run exports them again.
                        context.SaveChanges(); // commit channel updates

                        if (Configuration.IsEnabled)
                            await _fileWrite.ProcessFile(fn, this.MessageChannel.CancellationToken);
                        else
                            File.Delete(fn); // otherwise it'll just sit there taking up space
                    }
                }
            } catch (Exception ex) {
                // The error is only logged, and the finally block still schedules the next run.
                Logger.ErrorFormat(5278, "Error running nightly backup: {0}", ex.GetExceptionChain());
            }
            // no matter what, reset the timer to fire again soon
            finally {
                // rerun tomorrow at the specified time
                RerunBackupTimer(false);
            }
        }

        private void RerunBackupTimer(bool allow_immediate) {
            DateTime now = DateTime.Now;
            // The target is today at the configured hour and minute, with seconds set to zero.
            DateTime next = new DateTime(now.Year, now.Month, now.Day, Configuration.BackupTime.Hour, Configuration.BackupTime.Minute, 0);
            if (next < now) // time matching can't handle dates in the past.
                next = next.AddDays(1);
            var difference = (next - now);
            var @long = (long)difference.TotalMilliseconds;
            // For example, with a 02:00 target and the time now 01:59:30, the gap is 30000 ms. At
            // Start the wait becomes 60000 ms; after a run, the target moves to the next day.
            if (@long < 60000L) {
                if (allow_immediate) {
                    @long = 60000L;
                } else {
                    next = next.AddDays(1);
                    difference = (next - now);
                    @long = (long)difference.TotalMilliseconds;
                }
            }
            Logger.DebugFormat("Next configuration backup will occur at {0} (in {1} ms) server time.", next, @long);
            // Infinite period makes the timer fire once, so each run has to schedule the next.
            _backupTimer.Change(@long, Timeout.Infinite);
        }


        public override void ProcessMessage(IMessageContext context) {
            // No messages to process
        }
    }
}

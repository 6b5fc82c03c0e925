/*
 * Runs timer-driven system housekeeping: a one-shot monitor timer, re-armed after each tick,
 * checks the license hourly, checks database disk space about every ten minutes and emails batches
 * of newly logged errors, while a second timer emails an HTML dashboard snapshot on a fixed hourly
 * grid. Start must run first: it validates the email settings into emailNotConfigured, which gates
 * both email paths, loads the persisted alerting state and builds the SQL event-id exclusion
 * filter. The alerting state stores the last reported event history id, so each error email covers
 * only events logged since the previous pass. Stop disarms both timers.
 */
using System;
using Alrora.Core;
using Alrora.Share;
using Alrora.DataLayer;
using System.Text;
using Alrora.Share.Entity;
using System.Threading;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;
using System.IO;
using System.Data.SqlClient;
using System.Linq;

namespace Alrora.SystemDevice.SystemSettings
{
    [DevicePlugin("System Configuration Device", "Provides system scope configuration", DeviceDefinitionFlags.Hidden, null, typeof(string), typeof(SystemSettingsConfigurationFactory))]
    public class SystemDevice : VelreVanBaseDevice<SystemDeviceConfiguration>
    {
        /// <summary>
        /// Fixed key under which the alerting state, holding the last reported event history id, is
        /// loaded in Start and saved after each notification pass.
        /// </summary>
        private static readonly Guid AlertingConfigurationId = new Guid("5DA33A3B-BE1C-4E50-818C-A06C95912CAA");
        private Configuration<AlertingConfiguration> alertingConfiguration;

        /// <summary>
        /// Both timers are created without a due time, so nothing fires until Start arms them with
        /// Change.
        /// </summary>
        public SystemDevice()
        {
            this.installConfiguration = Initializer.GetInstance<InstallConfiguration>();
            this.monitorTimer = new Timer(this.OnMonitorTimer);
            this.snapshotTimer = new Timer(this.OnSnapshotTimer);
        }


        /// <summary>
        /// The device neither reads nor alters channel messages; all of its work is driven by the
        /// two timers.
        /// </summary>
        public override bool DeviceChangesMessage { get { return false; } }
        public override void ProcessMessage(IMessageContext context) { }

        /// <summary>
        /// Each missing email setting logs its own warning, and any one of them disables both the
        /// error emails and the dashboard snapshots.
        /// </summary>
        public override void Start()
        {
            if (string.IsNullOrWhiteSpace(this.installConfiguration.SiteName))
            {
                this.Logger.Warn(5089, "The Site Name has not been configured. Please run the InstallWizard to configure.");
            }

            if (string.IsNullOrWhiteSpace(this.Configuration.EmailConfig.SMTPServer))
            {
                this.Logger.Warn(5090, "The Smtp Server has not been configured.");
                this.emailNotConfigured = true;
            }

            if (string.IsNullOrWhiteSpace(this.Configuration.EmailConfig.AdministratorEmails))
            {
                this.Logger.Warn(5093, "No destination email addresses have been configured.");
                this.emailNotConfigured = true;
            }

            if (string.IsNullOrWhiteSpace(this.Configuration.EmailConfig.FromAddress))
            {
                this.Logger.Warn(5094, "No 'From' email addresses has been configured.");
                this.emailNotConfigured = true;
            }

            // Loaded only once, so a repeated Start keeps the in-memory LastEventHistoryId instead
            // of reloading it.
            if (this.alertingConfiguration == null)
            {
                this.alertingConfiguration = ConfigurationMethods.GetConfiguration(AlertingConfigurationId, "ELDETOR", () => new AlertingConfiguration());
            }

            var eventIds = this.GetExcludedEventIds();
            // An empty id set yields an empty filter because "not in ()" would be invalid SQL;
            // otherwise the ids are joined by Stringify into an extra clause appended to the event
            // queries.
            this.eventIdExclusionFilter = eventIds.Count == 0 ? string.Empty :
                string.Format(" and EventId not in ({0})", eventIds.Stringify(", "));
            // Due time with period -1 makes a single shot; OnMonitorTimer re-arms it at the end of
            // each tick.
            this.monitorTimer.Change(SystemDevice.CheckIntervalMilliseconds, -1);

            // An interval of zero or less disables snapshots, and this guard also keeps
            // ScheduleNextSnapshot from looping forever, since adding zero hours never advances
            // its date.
            if (!this.emailNotConfigured && this.Configuration.SnapshotSendIntervalInHours > 0)
            {
                this.ScheduleNextSnapshot();
            }
        }

        #region FreeSpace Monitor

        /// <summary>
        /// Builds one connection string per distinct server, matched case-insensitively, then
        /// checks each server in turn. A failure on one server is logged and the loop moves on,
        /// while the outer catch covers failures in listing the databases.
        /// </summary>
        private async Task CheckFreeSpaceAsync()
        {

            try
            {
                var dbCollection = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

                var dataProviderList = ChannelMethods.Instance.GetDatabases();
                SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(ChannelMethods.Instance.ProviderConnectionString);


                foreach (var dp in dataProviderList)
                {
                    // Only the first database seen on each server supplies the catalog, so each
                    // server is queried once.
                    if (!dbCollection.ContainsKey(dp.DataSource))
                    {
                        // The builder is reused, and ToString captures its current values, so each
                        // stored string keeps its own catalog and server.
                        scsb.InitialCatalog = dp.Catalog;
                        scsb.DataSource = dp.DataSource;
                        dbCollection.Add(dp.DataSource, scsb.ToString());
                    }
                }

                // Converts the GB setting to the MB figure reported below using a factor of 1000;
                // for example 5 GB gives a 5000 MB threshold.
                var minFreeSpace = this.Configuration.MinimumDiskSpaceInGBBeforeAlerting * 1000;

                foreach (var db in dbCollection)
                {
                    try
                    {
                        var result = await DiskSpaceChecker.GetFreeDiskSpaceAsync(db.Value, minFreeSpace);

                        // Every row returned is listed in a single error entry for that server.
                        if (result.Count > 0)
                        {
                            StringBuilder message = new StringBuilder(4000);

                            message.AppendFormat("Warning, the following databases on {0} are running out of space:\n", db.Key);
                            foreach (var row in result)
                            {
                                message.AppendFormat("There is only {0} MB of free space remaining for {1}.\n", row.FreeSpace, row.FilePath);
                            }

                            Logger.Error(5756, message);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WarnFormat(5757, "Failed to check the free space for {0}: {1}", db.Key, ex.GetExceptionChain());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(5758, "Disk space check failed: {0}", ex.GetExceptionChain());
            }
        }

        #endregion

        /// <summary>
        /// Runs the three checks in sequence and re-arms the timer only after all awaits finish, so
        /// ticks never overlap. The last-check fields start at DateTime's default value, so the
        /// first tick runs every check.
        /// </summary>
        private async void OnMonitorTimer(object state)
        {
            var now = DateTime.UtcNow;

            var hourInterval = 3600; //1 hour
            if (now.Subtract(this.lastLicenseCheck).TotalSeconds > hourInterval)
            {
                this.lastLicenseCheck = now;
                this.CheckLicense();
            }

            // Because each tick is delayed by the previous tick's work, the strict comparison
            // against 600 seconds is normally met on the second five-minute tick after a check.
            var checkInterval = 600; //10 minutes;
            if (now.Subtract(this.lastDiskSpaceCheck).TotalSeconds > checkInterval && this.Configuration.MinimumDiskSpaceInGBBeforeAlerting > 0)
            {
                this.lastDiskSpaceCheck = now;
                await this.CheckFreeSpaceAsync();
            }

            // The timestamp is set before sending, so a failed send still waits the full interval;
            // a minimum of zero minutes allows a pass on every tick.
            if (!this.emailNotConfigured && now.Subtract(this.lastAlertEmail).TotalMinutes >= this.Configuration.MinimumMinutesBetweenAlertEmails)
            {
                this.lastAlertEmail = now;
                await this.SendErrorNotificationAsync();
            }

            // Once the channel stops running the timer is left disarmed and monitoring ends.
            if (this.MessageChannel.IsRunning)
            {
                this.monitorTimer.Change(SystemDevice.CheckIntervalMilliseconds, -1);
            }
        }

        #region DashBoard

        /// <summary>
        /// Steps forward from local midnight by the interval until reaching now. For example, with
        /// 6 hours at 13:20 it tries 06:00, 12:00 and 18:00, giving a delay of 4 h 40 min; a time
        /// exactly on a grid point gives a delay of zero.
        /// </summary>
        private void ScheduleNextSnapshot()
        {
            var now = DateTime.Now;
            var date = now.Date;
            while (date < now)
            {
                date = date.AddHours(this.Configuration.SnapshotSendIntervalInHours);
            }
            long delay = (long)date.Subtract(now).TotalMilliseconds;
            this.Logger.DebugFormat("Sending next dashboard snapshot at {0}", DateTime.Now.AddMilliseconds(delay).ToString("dd/MM/yyyy HH:mm"));

            if (this.MessageChannel.IsRunning)
            {
                this.snapshotTimer.Change(delay, Timeout.Infinite);
            }
        }

        private void OnSnapshotTimer(object state)
        {
            this.SendDashboardSnapshot();
        }

        /// <summary>
        /// Disarms the timer first and always reschedules in finally, so one snapshot cycle is in
        /// flight at a time and a failed send does not end the schedule. Send failures are logged
        /// as warnings.
        /// </summary>
        private async void SendDashboardSnapshot()
        {
            try
            {
                try
                {
                    this.snapshotTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    var channels = ChannelMethods.Instance.GetChannelsWithGroupsAndTabs();

                    // The cut-off reaches back one interval, so each snapshot covers the period
                    // since the previous scheduled send.
                    var cutOffDate = DateTime.Now.AddHours((double)(Configuration.SnapshotSendIntervalInHours * -1));

                    string html = DashboardHTMLGenerator.GenerateHTML(channels, cutOffDate, Configuration.IncludeStatsCharts);

                    var mail = new MailMessage
                    {
                        Subject = "Alrora Dashboard Snapshot",
                        From = new MailAddress(Configuration.EmailConfig.FromAddress, installConfiguration.SiteName),
                        IsBodyHtml = true
                    };

                    // The plain view is added before the HTML view because in
                    // multipart/alternative mail the last alternative is preferred by clients that
                    // can render it.
                    var plainText = AlternateView.CreateAlternateViewFromString("This message is only supported in HTML format. Please use a HTML-compatible email client.", Encoding.UTF8, MediaTypeNames.Text.RichText);
                    var htmlView = AlternateView.CreateAlternateViewFromString(html, Encoding.UTF8, MediaTypeNames.Text.Html);

                    mail.AlternateViews.Add(plainText);
                    mail.AlternateViews.Add(htmlView);

                    //Embedd charts into the email
                    var chartFiles = DashboardHTMLGenerator.GenerateHistoricalCharts(channels.Where(c => ((ChannelFlags)c.Flags).HasFlag(ChannelFlags.Include_Historical_Charts_In_Status_Email)), cutOffDate);

                    // Chart files that no longer exist are skipped without logging.
                    foreach (var chartFile in chartFiles)
                    {
                        var file = Path.GetFileName(chartFile);
                        // The check and the resource both use the full path. The file name doubles as the
                        // content id, so the HTML must refer to charts by "cid:" plus that name.
                        if (File.Exists(chartFile))
                        {
                            var img = new LinkedResource(chartFile, MediaTypeNames.Image.Jpeg);
                            img.ContentId = file;
                            htmlView.LinkedResources.Add(img);
                        }
                    }

                    await Configuration.EmailConfig.SendMessageAsync(new SerializeableMailMessage(mail), 30000);
                }
                catch (Exception ex)
                {
                    Logger.WarnFormat(5339, "Could not send snapshot message to SMTP server {0}. {1}", Configuration.EmailConfig.SMTPServer, ex.GetExceptionChain());
                }
            }
            finally
            {
                this.ScheduleNextSnapshot();
            }
        }
        #endregion

        #region Exception Notification

        /// <summary>
        /// Parses the free-text exclusion list: whole lines starting with # are skipped, text after
        /// a later # is dropped, and ids are separated by spaces, commas or semicolons. For
        /// example, "12, 15 # noisy" yields 12 and 15. Unparseable tokens are collected into one
        /// logged error while the valid ids are still returned.
        /// </summary>
        private HashSet<int> GetExcludedEventIds()
        {
            var ids = new HashSet<int>();
            var errorBuilder = new StringBuilder();
            var lineIndex = 1;

            foreach (var line in this.Configuration.ExcludedEventIds.Split('\n'))
            {
                var rowText = line.Trim();

                if (!rowText.StartsWith("#") && !string.IsNullOrWhiteSpace(rowText))
                {
                    var commentIndex = rowText.IndexOf('#');
                    // An index of zero cannot occur here, because lines starting with # were
                    // already filtered out.
                    if (commentIndex > 0)
                        rowText = rowText.Substring(0, commentIndex);

                    var tokens = rowText.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var token in tokens)
                    {
                        int errorId;
                        if (int.TryParse(token, out errorId))
                        {
                            ids.Add(errorId);
                        }
                        else
                        {
                            errorBuilder.AppendLine(string.Format("Failed to parse the errorId '{0}' at line {1}", token, lineIndex));
                        }
                    }

                    // Advances only on lines that carry ids, so the numbers in parse errors count
                    // those lines.
                    lineIndex++;
                }
            }

            if (errorBuilder.Length > 0)
            {
                Logger.ErrorFormat(5322, "Errors occurred while parsing the event id exclusion text:\n\n{0}", errorBuilder.ToString());
            }

            return ids;
        }

        /// <summary>
        /// The stored id is copied and passed by ref to the count query, which can update it; the
        /// stored and updated values then bound the events fetched. The new id is saved only after
        /// a successful send, or when nothing was found, so a failed send retries the same range on
        /// the next pass.
        /// </summary>
        private async Task SendErrorNotificationAsync()
        {
            try
            {
                var lastEventHistoryId = this.alertingConfiguration.Item.LastEventHistoryId;

                var count = EventMethods.GetEventHistoryCount(ref lastEventHistoryId, EventSeverity.Error, this.eventIdExclusionFilter);

                if (count > 0)
                {
                    StringBuilder emailBody = new StringBuilder(5120 * (count == 20 ? 2 : 1));

                    emailBody.AppendFormat("{0} - Total Errors: {1}\n", SystemInformation.MachineName, count);

                    EventHistory lastError = null;

                    // Above 20 errors a summary with per-event repeat counts is fetched instead of
                    // the raw list; both queries are limited to 20 rows.
                    if (count > 20)
                    {
                        var events = EventMethods.GetEventHistorySummary(this.alertingConfiguration.Item.LastEventHistoryId, lastEventHistoryId, EventSeverity.Error, 20, eventIdExclusionFilter);

                        for (int i = 0; i < events.Count; i++)
                        {
                            var ev = events[i];

                            // The first returned event supplies the text shown in the subject
                            // line.
                            if (i == 0)
                            {
                                lastError = ev;
                            }

                            emailBody.AppendFormat("\n({0}) ", ev.EventHistoryId);
                            emailBody.Append(ev.CreatedDateTime.ToLocalTime());
                            if (ev.EventId != null)
                                emailBody.AppendFormat(" [{0}]", ev.EventId);
                            emailBody.Append(" - ");
                            emailBody.Append(ev.Event);
                            emailBody.AppendFormat("\n-------- Previous Error Occurred {0} times ----------\n\n", ev.EventCount);
                        }
                    }
                    else
                    {
                        var events = EventMethods.GetEventHistory(alertingConfiguration.Item.LastEventHistoryId, lastEventHistoryId, EventSeverity.Error, 20, eventIdExclusionFilter);

                        for (int i = 0; i < events.Count; i++)
                        {
                            var ev = events[i];

                            if (i == 0)
                            {
                                lastError = ev;
                            }

                            emailBody.AppendFormat("\n({0}) ", ev.EventHistoryId);
                            emailBody.Append(ev.CreatedDateTime.ToLocalTime());
                            if (ev.EventId != null)
                                emailBody.AppendFormat(" [{0}]", ev.EventId);
                            emailBody.Append(" - ");
                            emailBody.AppendLine(ev.Event);
                        }
                    }

                    emailBody.AppendFormat("\n\n-------- System Info --------\n");
                    emailBody.Append(SystemInformation.GetDiagnosticInformation(false));

                    StringBuilder subject = new StringBuilder(250);

                    subject.AppendFormat("{0} - {1} Errors have been recently logged. ", SystemInformation.MachineName, count);

                    // Up to 200 characters of that event are copied, then line breaks in the whole
                    // subject become spaces; for example, a 350-character event shows its first
                    // 200 characters followed by "...".
                    if (lastError != null && lastError.Event != null)
                    {
                        subject.Append(lastError.Event, 0, Math.Min(200, lastError.Event.Length));
                        subject.Replace("\r", " ").Replace("\n", " ");
                        subject.Append("...");
                    }

                    var mail = new MailMessage
                    {
                        Subject = subject.ToString(),
                        From = new MailAddress(Configuration.EmailConfig.FromAddress, installConfiguration.SiteName),
                        BodyEncoding = Encoding.UTF8,
                        Priority = MailPriority.High,
                        Body = emailBody.ToString()
                    };

                    await Configuration.EmailConfig.SendMessageAsync(new SerializeableMailMessage(mail), 30000);
                }

                this.alertingConfiguration.Item.LastEventHistoryId = lastEventHistoryId;
                ConfigurationMethods.SaveConfiguration(this.alertingConfiguration);
            }
            catch (Exception ex)
            {
                Logger.WarnFormat(5092, "Could not send email message to SMTP server {0}. {1}", Configuration.EmailConfig.SMTPServer, ex.GetExceptionChain());
            }
        }
        #endregion

        /// <summary>
        /// Resolves the license provider once and caches it in the field. An expired license is
        /// logged as fatal, and 30 days or fewer left is logged as an error with the days rounded
        /// by N0, so 12.6 days shows as 13. Any failure, including a missing provider, is logged as
        /// a warning.
        /// </summary>
        private void CheckLicense()
        {
            try
            {
                var licenseProvider = this.licenseProvider;

                if (licenseProvider == null)
                {
                    licenseProvider = Initializer.GetInstance<ILicenseInfoProvider>();

                    if (licenseProvider == null)
                        throw new Exception("No License Provider Found.");

                    this.licenseProvider = licenseProvider;
                }

                if (licenseProvider.LicenseInfo.HasExpired)
                {
                    this.Logger.FatalFormat(5733, "Alrora License Expired!");
                    return;
                }
                else
                {
                    var timeLeft = licenseProvider.LicenseInfo.ExpiryDate.Subtract(DateTime.UtcNow).TotalDays;

                    if (timeLeft <= 30)
                    {
                        this.Logger.ErrorFormat(5734, "The current Alrora license will expire in {0} days.", timeLeft.ToString("N0"));
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.WarnFormat(5735, "Failed to check the state of the Alrora license: {0}", ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// A due time of -1 disarms both timers; a callback already running re-arms only while
        /// MessageChannel.IsRunning is true.
        /// </summary>
        public override void Stop()
        {
            this.monitorTimer.Change(-1, -1);
            this.snapshotTimer.Change(-1, -1);
        }

        /// <summary>
        /// Five minutes between monitor ticks.
        /// </summary>
        private const int CheckIntervalMilliseconds = 300000;
        private readonly Timer monitorTimer;
        private readonly Timer snapshotTimer;
        private readonly InstallConfiguration installConfiguration;
        /// <summary>
        /// Either empty or a clause starting with " and", appended to the event history queries.
        /// </summary>
        private string eventIdExclusionFilter;
        private ILicenseInfoProvider licenseProvider;
        private DateTime lastLicenseCheck;
        private DateTime lastDiskSpaceCheck;
        /// <summary>
        /// Set before each notification attempt, not after it succeeds.
        /// </summary>
        private DateTime lastAlertEmail;
        /// <summary>
        /// Set in Start when any required email setting is blank, and checked before error emails
        /// and snapshot scheduling.
        /// </summary>
        private bool emailNotConfigured;


    }
}

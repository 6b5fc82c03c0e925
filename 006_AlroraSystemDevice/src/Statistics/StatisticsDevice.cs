/*
 * Runs as a background service that, every ten minutes, asks each enabled repository to take a
 * snapshot of its message statistics. It then decides whether a usage report is due and, if so,
 * sends queue totals, diagnostics and license details to the license service. OnTakeStatistics
 * drives each cycle: it waits up to ten seconds for the snapshots, calls ReportStatistics, and
 * then starts the timer again. ReportStatistics loads the saved last-report time into _startTime
 * on first use and updates it whenever a report is sent. _firstTime tells the first successful
 * report after startup apart from later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.License;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.Statistics
{
    [DevicePlugin("System Statistics Device", "Provides system scope configuration", DeviceDefinitionFlags.Service, null, typeof(string), typeof(StatisticsConfigurationFactory))]
    public class StatisticsDevice : VelreVanBaseDevice<Alrora.SystemDevice.Statistics.StatisticsConfiguration>
    {
        /// <summary>
        /// Fires OnTakeStatistics on ten-minute boundaries; Start and Stop switch it on and off,
        /// and OnTakeStatistics starts it again at the end of each cycle.
        /// </summary>
        private readonly MinuteBoundaryTimer _statisticsTimer;
        private readonly InstallConfiguration _installConfiguration;
        /// <summary>
        /// Inside this class the name StatisticsConfiguration means the nested type, not the
        /// namespace-level one. The field stays null until a load succeeds, so a failed load is
        /// retried on the next cycle.
        /// </summary>
        private Configuration<StatisticsConfiguration> _statisticsConfiguration;
        /// <summary>
        /// Time of the last report. If loading fails it stays at DateTime.MinValue, which makes
        /// hoursSince huge, so a report is sent.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Stays true until a ReportUsage call returns; it selects the Startup report type and
        /// leaves out the diagnostic XML.
        /// </summary>
        private Boolean _firstTime = true;

        public StatisticsDevice()
        {
            _statisticsTimer = new MinuteBoundaryTimer(OnTakeStatistics, MinuteBoundaryTimerFrequency.EveryTenMinutes_10);
            _installConfiguration = Initializer.GetInstance<InstallConfiguration>();
        }

        // Since this is a service device we don't need to notify the device manager to reload us when we change our device
        public override bool DeviceChangesMessage
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Snapshots of all enabled repositories run concurrently and race a 10 second delay;
        /// whichever finishes first lets execution continue. Task.WhenAny does not rethrow snapshot
        /// failures, so the catch mainly covers errors while fetching the repository list, and in
        /// that case repositories stays null and no report is made.
        /// </summary>
        private async void OnTakeStatistics(object ignore)
        {
            List<Repository> repositories = null;

            try
            {
                using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource())
                {
                    repositories = ChannelMethods.Instance.GetRepositories().Where(e => !e.IsDisabled).ToList();

                    var taskSnapShot = Task.WhenAll(repositories.Select(repository => TakeStatisticsSnapShot(repository, cancellationTokenSource.Token)).ToList());
                    var taskTimeout = Task.Delay(10000, cancellationTokenSource.Token);
                    await Task.WhenAny(taskSnapShot, taskTimeout);

                    // Cancels whichever side is unfinished: outstanding snapshots after a timeout,
                    // or the delay when the snapshots finished first. It runs inside the using
                    // block, so the source has not yet been disposed.
                    cancellationTokenSource.Cancel();
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5507, "Timeout occurred taking statistics snap-shot", e.GetExceptionChain());
            }

            if (repositories != null)
                ReportStatistics(repositories);

            // Restarted only after both the snapshot and the report have finished.
            _statisticsTimer.Start();
        }

        public async Task TakeStatisticsSnapShot(Repository repository, CancellationToken cancellationToken)
        {
            // Since the remote repository proxy class works on the message bus we don't need a await of context handling
            RepositoryProxy repositoryProxy = RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(repository.RepositoryKey);
            // The token is cancelled by OnTakeStatistics as soon as that method stops waiting.
            await repositoryProxy.TakeMessageStatisticsSnapShot(cancellationToken);
        }

        public override void ProcessMessage(IMessageContext context)
        {
        }

        public override void Start()
        {
            _statisticsTimer.Start();
        }

        public override void Stop()
        {
            _statisticsTimer.Stop();
        }

        /// <summary>
        /// Returns the physical address of the first interface in the system's list, or null when
        /// there is none.
        /// </summary>
        private string GetMacAddress()
        {
            var firstOrDefault = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault();
            return firstOrDefault != null ? firstOrDefault.GetPhysicalAddress().ToString() : null;
        }

        private void ReportStatistics(IEnumerable<Repository> repositories)
        {
            Configuration<StatisticsConfiguration> config = _statisticsConfiguration;

            // The configuration is loaded only while the field is still null; when no saved item
            // exists, a new empty one is created.
            if (config == null)
            {
                try
                {
                    _statisticsConfiguration = ConfigurationMethods.GetConfiguration(StatisticsConfiguration.StatisticsConfigurationKey,
                                                                          "ELDETOR", () => new StatisticsConfiguration());

                    _startTime = _statisticsConfiguration.Item.LastReportDateTime;
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5578, "Error getting StatisticsConfiguration", ex.GetExceptionChain());
                }
            }

            // Report if we havnt reported in 2 days, or in the early morning when its been more than 12 hours
            DateTime now = DateTime.Now;
            // Math.Abs means a stored time that is later than now also counts by its distance.
            double hoursSince = Math.Abs((now - _startTime).TotalHours);

            // A report is sent after 48 hours, or before 06:00 once 12 hours have passed. For
            // example, 20 hours since the last report at 03:00 sends, because 3 is not above 5 and
            // 20 is at least 12. At 14:00 with 30 hours, nothing is sent.
            if (hoursSince < 48 && (now.TimeOfDay.Hours > 5 || hoursSince < 12))
                return;

            // Updated before sending, so a failed send still restarts the waiting period.
            _startTime = now;

            if (_statisticsConfiguration != null)
            {

                try
                {
                    // Persisting the time lets the 48 and 12 hour rules continue across restarts.
                    _statisticsConfiguration.Item.LastReportDateTime = now;
                    ConfigurationMethods.SaveConfiguration(_statisticsConfiguration);
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5579, "Error saving ReportStatistics", ex.GetExceptionChain());
                }
            }

            XElement usage = new XElement("Info");

            // Sums the raw Queued counts without subtracting QueuedDeleted, unlike the Queued
            // attribute below.
            Int64 inbox = 0;

            foreach (Repository repository in repositories)
            {
                try
                {
                    RepositoryProxy repositoryProxy = RepositoryProxyFactory.Instance.GetRepositoryByRepositoryKey(repository.RepositoryKey);
                    // If the proxy lookup or SumQueues throws, the error is logged and that
                    // repository is left out of both the XML and inbox.
                    MessageStatistic statistics = repositoryProxy.SumQueues();

                    inbox += statistics.Queued;

                    XElement queueInfo = new XElement("QueueInfo",
                        new XAttribute("Queued", (statistics.Queued - statistics.QueuedDeleted)),
                        new XAttribute("Processed", (statistics.Processed - statistics.ProcessedDeleted)),
                        new XAttribute("Errors", (statistics.Errors - statistics.ErrorsDeleted)),
                        new XAttribute("Filtered", (statistics.Filtered - statistics.FilteredDeleted)),
                        new XAttribute("QueuedToday", statistics.QueuedToday),
                        new XAttribute("ProcessedToday", statistics.ProcessedToday),
                        new XAttribute("ErrorsToday", statistics.ErrorsToday),
                        new XAttribute("FilteredToday", statistics.FilteredToday)
                        );
                
                    usage.Add(queueInfo);
                }
                catch (Exception ex)
                {
                    this.Logger.ErrorFormat(5596, "Timeout occurred taking statistics snap-shot", ex.GetExceptionChain());
                }
            }

            // Diagnostic XML is added only after a first report has been sent successfully.
            if (!_firstTime)
            {
                try
                {
                    usage.Add(SystemInformation.GetDiagnosticInformationXml());

                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(5580, "Error getting DiagnosticInformationXml", ex.GetExceptionChain());
                }
            }

            // check license and report it
            try
            {
                ILicenseService client = ClientProxy.GetConnection();

                var licenseInformation = new LicenseInformation
                    {
                        HardwareId = _installConfiguration.HardwareId,
                        Licensee = _installConfiguration.Licensee,
                        LicenseKey = _installConfiguration.LicenseKey
                    };

                // Usage3 caps inbox at Int32.MaxValue, so 3,000,000,000 queued becomes
                // 2,147,483,647. Usage4 carries the whole Info element as text.
                var uinfo = new UsageInfo()
                    {
                        Type = (_firstTime == true ? "Startup" : "Daily"),
                        MacAddress = GetMacAddress(),
                        Version = SystemInformation.AlroraVersion,
                        Usage1 = (ChannelMethods.Instance.CountChannelsInState(ChannelState.Running)),
                        Usage2 = (EventMethods.ErrorCount(24)),
                        Usage3 = (inbox < Int32.MaxValue ? (Int32)inbox : Int32.MaxValue),
                        Usage4 = (usage.ToString()),
                        DateTime = DateTime.Now
                    };

                // licenseInformation is passed by ref, so the service can send back a changed
                // licensee and key.
                client.ReportUsage(ref licenseInformation, new List<UsageInfo>(new[] { uinfo }));
                
                // Reached only when ReportUsage does not throw. If it throws, the empty catch
                // leaves _firstTime true and the next report is again of type Startup.
                _firstTime = false;

                // The returned licensee and key are saved only when the stored licensee differs
                // from a fixed name, compared without regard to case, and the returned key differs
                // from the stored one.
                if (string.Compare(_installConfiguration.Licensee, "Example Vendor Ltd", StringComparison.OrdinalIgnoreCase) != 0 &&
                    licenseInformation.LicenseKey != _installConfiguration.LicenseKey)
                {
                    _installConfiguration.Licensee = licenseInformation.Licensee;
                    _installConfiguration.LicenseKey = licenseInformation.LicenseKey;
                    InstallConfigurationFactory.SaveConfiguration(_installConfiguration);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Persisted record of the last report time, read and saved through ConfigurationMethods
        /// under StatisticsConfigurationKey. A newly created instance holds DateTime.MinValue, so
        /// the first cycle reports at once.
        /// </summary>
        [DataContract]
        public class StatisticsConfiguration
        {
            public static readonly Guid StatisticsConfigurationKey = new Guid("1D0E9113-C277-433C-94C1-8CAD1587CDD9");

            private DateTime _lastReportDateTime;

            [DataMember]
            public DateTime LastReportDateTime
            {
                get { return _lastReportDateTime; }
                set { _lastReportDateTime = value; }
            }
        }
    }
}

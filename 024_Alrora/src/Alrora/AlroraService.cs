using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.License;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Alrora.WcfService;
using Alrora.WcfService.DistributedService.Server;

namespace Alrora
{
    /// <summary>
    /// The "Alrora" Windows service (see <see cref="AlroraServiceInstaller"/>); in console mode the same start and
    /// stop run in the console.
    /// </summary>
    public class AlroraService : ServiceBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger("AlroraService");

        private readonly AlroraOptions _options;
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
        private StartableList _hosts;

        public AlroraService(AlroraOptions options)
        {
            ServiceName = "Alrora";
            _options = options;
        }

        /// <summary>Starts, waits for Ctrl+C or Enter, then stops.</summary>
        public int RunInConsole()
        {
            if (_options.ExecutionGroup.HasValue)
                return RunExecutionGroup(_options.ExecutionGroup.Value);

            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                _stopped.Set();
            };
            var waitForEnter = new Thread(() =>
            {
                if (Console.ReadLine() != null)
                    _stopped.Set();
            }) { IsBackground = true };

            if (!StartServer())
                return 1;
            Console.WriteLine("Alrora service running. Press Enter or Ctrl+C to stop.");
            waitForEnter.Start();
            _stopped.WaitOne();
            StopServer();
            return 0;
        }

        protected override void OnStart(string[] args)
        {
            // AlroraApplication.Start waits while another instance holds the lock, so the start runs off the
            // service control thread.
            new Thread(() => StartServer()) { IsBackground = true, Name = "AlroraStart" }.Start();
        }

        protected override void OnStop()
        {
            StopServer();
        }

        /// <summary>Sets up this domain and its services, takes the single-instance lock and starts the hosts.</summary>
        public bool StartServer()
        {
            InitializeDomain(false);
            if (!_options.ConsoleMode)
                LogManager.RemoveConsoleLogger();
            EventHistoryBuffer.Instance.HookEventHistoryTarget();
            Logger.InfoFormat("Alrora.Service starting (application server {0}).", AlroraApplication.ApplicationServerKey);

            if (!AlroraApplication.Start(attempt => Logger.InfoFormat("Another Alrora.Service instance holds the lock; attempt {0}.", attempt)))
                return false;

            var configuration = Initializer.GetInstance<InstallConfiguration>();
            _hosts = new StartableList { new ServiceHost(), new ProcessServiceHost() };
            if (configuration.EnableHttpServices)
                _hosts.Add(new HTTPServiceHost());
            if (configuration.EnableDistributedServices)
                _hosts.Add(new DistributedEldetorHost());
            _hosts.Add(new HealthCheckHost());
            InstallFromOptions();
            _hosts.Start();
            Logger.Info("Alrora.Service started.");
            return true;
        }

        public void StopServer()
        {
            Logger.Info("Alrora.Service stopping.");
            try
            {
                _hosts?.Stop();
            }
            finally
            {
                AlroraApplication.InitiateShutdown();
                AlroraApplication.Shutdown();
            }
            Logger.Info("Alrora.Service stopped.");
        }

        /// <summary>Worker form: runs one execution group until the server releases its mutex.</summary>
        private static int RunExecutionGroup(Guid executionGroupKey)
        {
            InitializeDomain(true);
            ChannelManager.StartExecutionGroup(AlroraApplication.ApplicationServerKey, executionGroupKey);
            return 0;
        }

        /// <summary>
        /// Domain set-up (logging, service locator, shared services), the install configuration and the licence
        /// as verified from it: with no valid key the validator's own fallback licence applies.
        /// </summary>
        public static void InitializeDomain(bool processLogger)
        {
            AlroraAppDomainProvider.ReleaseMemory(processLogger);

            var configuration = InstallConfigurationFactory.GetConfiguration();
            Initializer.RegisterSingle(configuration);
            Initializer.RegisterSingle<ILicenseInfoProvider>(new LicenseProvider(
                LicenseValidator.VerifyLicense(LicenseValidator.GenerateHardwareKey(), configuration.Licensee, configuration.LicenseKey)));
            Initializer.RegisterSingle<IAppDomainProvider>(new AlroraAppDomainProvider());
            Initializer.RegisterSingle<Alrora.Core.IDeviceStatusProvider>(new DeviceStatusProvider());
            Initializer.RegisterSingle<IEntityProvider>(new ServerEntityProvider());
        }

        /// <summary>
        /// -scan: scans the Alrora assemblies of the program folder and registers their device plug-ins through the
        /// data layer as the product's own plug-ins (one row per class, updated on each scan); 0 when all are registered.
        /// </summary>
        public static int ScanAssemblies()
        {
            InitializeDomain(false);
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                var result = PluginScanner.GetPlugins(Directory.GetFiles(folder, "Alrora*.dll").ToList(), false, false, false, true);
                result.Errors.ForEach(e => Logger.DebugFormat("Scan: {0}", e));
                if (result.Definitions.Count == 0)
                    throw new Exception(string.Format("No device plug-ins found in {0} ({1} errors).", folder, result.Errors.Count));
                Logger.InfoFormat("Scan found {0} device plug-ins in {1}: {2}", result.Definitions.Count, folder, result.Definitions.Select(d => d.PluginClassName).Stringify(", "));
                foreach (var plugin in result.Definitions)
                {
                    plugin.PluginType |= EPluginType.AlroraPlugin;
                    PluginMethods.Instance.GetOrCreatePlugin(plugin);
                }
                Logger.InfoFormat("{0} device plug-ins registered.", result.Definitions.Count);
                return 0;
            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5816, "Scan of the device assemblies failed: {0}", e.GetExceptionChain(false));
                return 1;
            }
        }

        /// <summary>The install options of the command line; they need the channel service registered.</summary>
        private void InstallFromOptions()
        {
            foreach (var path in _options.InstallPluginsFilePaths)
                PluginMethods.Instance.InstallPluginsFromFile(path, _options.AutoUpgradeDevicePlugins);
            if (_options.RemoveUnusedPlugins)
                PluginMethods.Instance.RemoveUnusedPlugins(PluginMethods.Instance.GetPlugins());
            foreach (var path in _options.InstallChannelsFilePaths)
                ChannelMethods.Instance.InstallChannelsFromFile(path, false);
            foreach (var path in _options.AddOrUpdateChannelsFilePaths)
                ChannelMethods.Instance.InstallChannelsFromFile(path, true);
        }
    }
}

/*
 * View model for the tray window that polls the Windows service named by ServiceName and exposes
 * commands to start, stop or restart it, open the client and configuration tools, and view log
 * files. With backsUI true, a 2-second timer drives QueryService, which reads the service state
 * and its executable's file version and pushes icon and tooltip changes through the dispatcher.
 * Service commands act in-process only under admin rights. Otherwise they relaunch this executable
 * elevated with a "start", "stop" or "restart" argument, which App turns back into the same method
 * call with viaArgs true. Can-execute checks that touch the service or disk return false on any
 * error.
 */
namespace Alrora.ServerTray
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using Microsoft.Win32;
    using System.Windows.Input;
    using Alrora.Core;
    using Alrora.Share;

    using Timer = System.Timers.Timer;

    public class MainWindowVm : ViewModelBase
    {
        // ReSharper disable once InconsistentNaming
        public static string ServiceName = "AlroraV14";

        private static readonly ILogger Logger = Share.Logger.LogManager.GetLogger("AlroraTray");

        /// <summary>
        /// Created only when backsUI is true; otherwise it stays null and QueryService is never
        /// wired up.
        /// </summary>
        private readonly Timer m_StateTimer;
        /// <summary>
        /// Last status text written by QueryService: a ServiceControllerStatus name, "Unknown" or
        /// "Exception". It is null until the first query.
        /// </summary>
        private string m_Status;

        /// <summary>
        /// Stays null when backsUI is false, which makes PortString return an empty string.
        /// </summary>
        private readonly InstallConfiguration m_Configuration = null;

        private string m_ServiceVersion;

        /// <summary>
        /// With backsUI true, this sets a placeholder icon and tooltip, creates the 2-second
        /// polling timer and runs the first query right away. False, as App uses in command mode,
        /// skips all of that, so only the service methods are usable. The timer is not started
        /// here; the first QueryService call's finally block starts it.
        /// </summary>
        public MainWindowVm(bool backsUI)
        {
            if (backsUI)
            {
                TaskIconSource = DefaultImage;
                IconTooltip = "Loading...";

                m_StateTimer = new Timer(2000)
                {
                    AutoReset = true
                };

                m_StateTimer.Elapsed += QueryService;

                // This first call runs on the constructing thread; later calls come from the
                // System.Timers.Timer on a thread-pool thread.
                QueryService(null, null);

                m_Configuration = InstallConfigurationFactory.GetConfiguration();
            }
        }

        /// <summary>
        /// Stops the timer on entry and starts it again in finally, so no new tick is raised while
        /// a query runs. Polling then resumes 2 seconds after each query ends, whether or not it
        /// threw.
        /// </summary>
        private void QueryService(object sender, ElapsedEventArgs e)
        {
            try
            {
                m_StateTimer.Stop();

                ServiceController controller = null;

                try
                {
                    controller = new ServiceController(ServiceName);
                }
                catch (Exception ex)
                {
                    Logger.DebugFormat("Error resolving the AlroraV14 service: {0}", ex);
                }

                // Stays "?" unless the registry key exists and its ImagePath value names an
                // existing file. A missing ImagePath value makes ToString throw, which is caught
                // below and leaves "?".
                var serviceVersion = "?";

                try
                {
                    // Opens the service's registry key read-only; the result is null when the key
                    // does not exist.
                    var serviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\AlroraV14", false);

                    if (serviceKey != null)
                    {
                        var path = serviceKey.GetValue("ImagePath").ToString();

                        if (File.Exists(path))
                        {
                            serviceVersion = FileVersionInfo.GetVersionInfo(path).FileVersion;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.DebugFormat("Error resolving the Alrora service path from the registry: {0}", ex);
                }

                // ServiceVersion is assigned directly on the calling thread, unlike the icon and
                // tooltip, which go through SetIcon.
                ServiceVersion = serviceVersion;

                // Example: a running service gives m_Status "Running", the started icon and the
                // tooltip "Alrora: Running". Any other state, such as StopPending, gets the
                // stopped icon with that state's name.
                if (controller != null)
                {
                    m_Status = controller.Status.ToString();

                    var tip = string.Format("Alrora: {0}", controller.Status);

                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        SetIcon(StartedImage, tip);
                    }
                    else
                    {
                        SetIcon(StoppedImage, tip);
                    }
                }
                else
                {
                    m_Status = "Unknown";
                    SetIcon(UnknownImage, "Alrora not found");
                }
            }
            catch (Exception ex)
            {
                // Reading controller.Status throws when the service cannot be queried, for
                // instance when it is not installed. That ends up here, and the exception message
                // becomes the tooltip.
                m_Status = "Exception";
                SetIcon(UnknownImage, ex.Message);
            }
            finally
            {
                m_StateTimer.Start();
            }
        }

        /// <summary>
        /// Queues both property changes on the dispatcher with BeginInvoke and returns without
        /// waiting, so the bound icon and tooltip change on the dispatcher's thread rather than the
        /// timer thread.
        /// </summary>
        private void SetIcon(string source, string toolTip)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TaskIconSource = source;
                IconTooltip = toolTip;
            }), null);
        }

        /// <summary>
        /// Read-only and raises no change notification, so a bound control sees a new value only
        /// when it re-reads the property.
        /// </summary>
        public string Status
        {
            get { return m_Status; }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value differs, so the 2-second poll notifies
        /// bindings only when the version actually changes; TaskIconSource and IconTooltip follow
        /// the same rule.
        /// </summary>
        public string ServiceVersion
        {
            get { return m_ServiceVersion; }
            set
            {
                if (m_ServiceVersion != value)
                {
                    m_ServiceVersion = value;
                    RaisePropertyChanged("ServiceVersion");
                }
            }
        }

        private string m_TaskIconSource;
        public string TaskIconSource
        {
            get { return m_TaskIconSource; }
            set
            {
                if (m_TaskIconSource != value)
                {
                    m_TaskIconSource = value;
                    RaisePropertyChanged("TaskIconSource");
                }
            }
        }

        /// <summary>
        /// Relative icon paths. QueryService chooses among the started, stopped and unknown icons;
        /// the default icon shows only until the first queued SetIcon update runs.
        /// </summary>
        public string DefaultImage
        {
            get { return "/images/alroraicon16.ico"; }
        }

        public string StartedImage
        {
            get { return "/images/alroraicon16_run.ico"; }
        }

        public string StoppedImage
        {
            get { return "/images/alroraicon16_stop.ico"; }
        }

        public string UnknownImage
        {
            get { return "/images/alroraicon16_unknown.ico"; }
        }

        private string m_IconTooltip;
        public string IconTooltip
        {
            get { return m_IconTooltip; }
            set
            {
                if (m_IconTooltip != value)
                {
                    m_IconTooltip = value;
                    RaisePropertyChanged("IconTooltip");
                }
            }
        }

        /// <summary>
        /// Formats the configured primary port in parentheses, so port 8080 gives "(8080)"; the
        /// result is empty when no configuration was loaded.
        /// </summary>
        public string PortString
        {
            get
            {
                if(m_Configuration == null)
                {
                    return "";
                }

                return string.Format("({0})", m_Configuration.AlroraServicePrimaryPort);
            }
        }

        private RelayCommand m_StartServiceCommand;
        /// <summary>
        /// Each command is created on first access and cached, so every binding gets the same
        /// instance; its can-execute delegate queries the service each time it is evaluated.
        /// </summary>
        public ICommand StartServiceCommand
        {
            get
            {
                return m_StartServiceCommand ?? (m_StartServiceCommand = new RelayCommand(
                                                                             p => StartService(false),
                                                                             p => CanStartService()));
            }
        }

        /// <summary>
        /// Returns quietly when the service cannot be resolved or is already running, but reading
        /// sc.Status for a missing service throws and ends in the dialog. Under admin rights it
        /// calls Start and does not wait for Running. Otherwise it relaunches this executable
        /// elevated with "start", and that copy's OnStartup calls StartService(true) under admin
        /// rights. viaArgs true blocks until the child exits; the UI passes false and returns as
        /// soon as the child is launched.
        /// </summary>
        public void StartService(bool viaArgs)
        {
            try
            {
                Logger.Debug("Starting Alrora Service");

                ServiceController sc = null;

                try
                {
                    sc = new ServiceController(ServiceName);
                }
                catch (Exception ex)
                {
                    Logger.DebugFormat("Error resolving the Alrora service: {0}", ex);
                    return;
                }

                if (sc.Status == ServiceControllerStatus.Running)
                {
                    Logger.Debug("Alrora service already running");
                    return;
                }

                if (!WPFHelpers.IsRunningAsLocalAdmin())
                {
                    Logger.Debug("Start service called, but elevated priviliges required. Spawning new process.");

                    var process = new Process();
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.Arguments = "start";
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.FileName = Assembly.GetExecutingAssembly().Location;

                    process.Start();

                    if (viaArgs)
                    {
                        Logger.Debug("Waiting for elevated process to complete.");
                        process.WaitForExit();
                        Logger.Debug("Elevated process exited.");
                    }

                    return;
                }

                sc.Start();
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Enabled only in the Stopped state, so StartPending, Paused or a missing service keep the
        /// command disabled.
        /// </summary>
        private bool CanStartService()
        {
            try
            {
                var sc = new ServiceController(ServiceName);
                return sc.Status == ServiceControllerStatus.Stopped;
            }
            catch
            {
            }
            return false;
        }

        private RelayCommand m_StopServiceCommand;
        public ICommand StopServiceCommand
        {
            get { return m_StopServiceCommand ?? (m_StopServiceCommand = new RelayCommand(p => StopService(false), p => CanStopService())); }
        }

        /// <summary>
        /// Follows the same flow as StartService, using "stop". The admin path also waits up to 10
        /// seconds for Stopped; if that state is not reached, WaitForStatus throws a timeout
        /// exception, which ends in the dialog.
        /// </summary>
        public void StopService(bool viaArgs)
        {
            try
            {
                Logger.Debug("Stopping Alrora Service");

                ServiceController sc = null;

                try
                {
                    sc = new ServiceController(ServiceName);
                }
                catch (Exception ex)
                {
                    Logger.DebugFormat("Error resolving the Alrora service: {0}", ex);
                    return;
                }

                if (sc.Status == ServiceControllerStatus.Stopped)
                {
                    Logger.Debug("Alrora service already stopped");
                    return;
                }

                if (!WPFHelpers.IsRunningAsLocalAdmin())
                {
                    Logger.Debug("Stop service called, but elevated priviliges required. Spawning new process.");

                    var process = new Process();
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.Arguments = "stop";
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.FileName = Assembly.GetExecutingAssembly().Location;

                    process.Start();

                    if (viaArgs)
                    {
                        Logger.Debug("Waiting for elevated process to complete.");
                        process.WaitForExit();
                        Logger.Debug("Elevated process exited.");
                    }

                    return;
                }

                sc.Stop();

                Logger.Debug("Waiting for Alrora to stop...");

                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));

                Logger.Debug("Alrora service stopped.");

            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Enabled in every state except Stopped, including pending and paused states; false when
        /// the service cannot be queried.
        /// </summary>
        private bool CanStopService()
        {
            try
            {
                var sc = new ServiceController(ServiceName);
                return sc.Status != ServiceControllerStatus.Stopped;
            }
            catch
            {
            }
            return false;
        }

        private RelayCommand m_RestartServiceCommand;
        public ICommand RestartServiceCommand
        {
            get { return m_RestartServiceCommand ?? (m_RestartServiceCommand = new RelayCommand(p => RestartService(false), p => CanRestartService())); }
        }

        /// <summary>
        /// Unlike start and stop, this checks no current state: under admin rights it stops the
        /// service, waits up to 10 seconds for Stopped, then starts it. Because WaitForStatus
        /// throws on timeout, Start runs only after the stop has completed. On a stopped service,
        /// sc.Stop throws and the dialog appears; the UI avoids that case because CanRestartService
        /// requires Running.
        /// </summary>
        public void RestartService(bool viaArgs)
        {
            try
            {
                Logger.Debug("Restarting Alrora Service.");

                ServiceController sc;

                try
                {
                    sc = new ServiceController(ServiceName);
                }
                catch (Exception ex)
                {
                    Logger.DebugFormat("Error resolving the Alrora service: {0}", ex);
                    return;
                }

                if (!WPFHelpers.IsRunningAsLocalAdmin())
                {
                    Logger.Debug("Restart service called, but elevated priviliges required. Spawning new process.");

                    var process = new Process();
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.Arguments = "restart";
                    process.StartInfo.FileName = Assembly.GetExecutingAssembly().Location;
                    process.StartInfo.Verb = "runas";
                    process.Start();

                    if (viaArgs)
                    {
                        Logger.Debug("Waiting for elevated process to complete.");
                        process.WaitForExit();
                        Logger.Debug("Elevated process exited.");
                    }

                    return;
                }

                sc.Stop();

                Logger.Debug("Waiting for Alrora to stop...");

                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));

                Logger.Debug("Alrora service stopped, or continuing after 10 second timeout.");

                Logger.Debug("Starting Alrora Service.");

                sc.Start();
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        private bool CanRestartService()
        {
            try
            {
                var sc = new ServiceController(ServiceName);
                return sc.Status == ServiceControllerStatus.Running;
            }
            catch
            {
            }
            return false;
        }

        private RelayCommand m_LaunchClientCommand;
        public ICommand LaunchClientCommand
        {
            get { return m_LaunchClientCommand ?? (m_LaunchClientCommand = new RelayCommand(p => LaunchClient(), p => CanLaunchClient())); }
        }

        /// <summary>
        /// Looks for Alrora.Client.exe beside this executable and starts it. A missing file is
        /// turned into an exception so it reaches the same dialog as other failures.
        /// </summary>
        private void LaunchClient()
        {
            try
            {
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                var dir              = Path.GetDirectoryName(assemblyLocation);

                var configPath       = Path.Combine(dir, "Alrora.Client.exe");

                if (File.Exists(configPath))
                {
                    Process.Start(configPath);
                }
                else
                {
                    throw new Exception(string.Format("Management application not found. Expected at {0}", configPath));
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Uses the same path rule as LaunchClient, so the command is disabled when LaunchClient
        /// would report the file as missing.
        /// </summary>
        private bool CanLaunchClient()
        {
            try
            {
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                var dir              = Path.GetDirectoryName(assemblyLocation);

                var configPath       = Path.Combine(dir, "Alrora.Client.exe");

                return File.Exists(configPath);
            }
            catch
            {
            }

            return false;
        }

        private RelayCommand m_LaunchConfigCommand;
        public ICommand LaunchConfigCommand
        {
            get { return m_LaunchConfigCommand ?? (m_LaunchConfigCommand = new RelayCommand(p => LaunchConfig(), p => CanLaunchConfig())); }
        }

        /// <summary>
        /// Same pattern as LaunchClient, applied to InstallWizard.exe in the same folder.
        /// </summary>
        private void LaunchConfig()
        {
            try
            {
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                var dir = Path.GetDirectoryName(assemblyLocation);

                var configPath       = Path.Combine(dir, "InstallWizard.exe");

                if (File.Exists(configPath))
                {
                    Process.Start(configPath);
                }
                else
                {
                    throw new Exception(string.Format("Configuration application not found. Expected at {0}", configPath));
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        private bool CanLaunchConfig()
        {
            try
            {
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                var dir = Path.GetDirectoryName(assemblyLocation);

                var configPath = Path.Combine(dir, "InstallWizard.exe");

                return File.Exists(configPath);
            }
            catch
            {
            }

            return false;
        }

        private RelayCommand m_ViewClientLogCommand;
        public ICommand ViewClientLogCommand
        {
            get { return m_ViewClientLogCommand ?? (m_ViewClientLogCommand = new RelayCommand(p => ViewClientLog(), p => CanViewClientLog())); }
        }

        /// <summary>
        /// Hands Alrora.Client.txt from the log directory to Process.Start. If the file does not
        /// exist, nothing happens and no message is shown.
        /// </summary>
        private void ViewClientLog()
        {
            try
            {
                var logFile = Path.Combine(AssemblyResolver.LogDirectory, "Alrora.Client.txt");

                if (File.Exists(logFile))
                {
                    Process.Start(logFile);
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Requires the client executable and the log directory, not the log file itself, so the
        /// command can be enabled while ViewClientLog finds nothing to open.
        /// </summary>
        private bool CanViewClientLog()
        {
            try
            {
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                var dir = Path.GetDirectoryName(assemblyLocation);

                var clientPath       = Path.Combine(dir, "Alrora.Client.exe");
                var logDir           = AssemblyResolver.LogDirectory;

                return File.Exists(clientPath) && Directory.Exists(logDir);
            }
            catch
            {
            }

            return false;
        }

        private RelayCommand m_ViewServerLogCommand;
        public ICommand ViewServerLogCommand
        {
            get { return m_ViewServerLogCommand ?? (m_ViewServerLogCommand = new RelayCommand(p => ViewServerLog(), p => CanViewServerLog())); }
        }

        private void ViewServerLog()
        {
            try
            {
                var logFile = Path.Combine(AssemblyResolver.LogDirectory, @"Alrora.txt");

                if (File.Exists(logFile))
                {
                    Process.Start(logFile);
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Operation Failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Always enabled; ViewServerLog silently does nothing when Alrora.txt is absent from the
        /// log directory.
        /// </summary>
        private bool CanViewServerLog()
        {
            return true;
        }

        private RelayCommand m_CloseTrayCommand;
        public ICommand CloseTrayCommand
        {
            get
            {
                // Always enabled; it logs the request and shuts down the whole application.
                return m_CloseTrayCommand ??
                        (m_CloseTrayCommand = new RelayCommand(
                                                p =>
                                                {
                                                    Logger.Debug("User initiated exit.");
                                                    Application.Current.Shutdown();
                                                },
                                                p => true));
            }
        }
    }
}

/*
 * Runs the updater as a Topshelf Windows service. Main logs startup, parses the arguments, and
 * builds the host only when a service marker or Topshelf command is present or no options were
 * given; otherwise it returns -1. Process-wide handlers log unhandled exceptions and out-of-memory
 * first-chance exceptions. UpdaterService watches a shared Installer folder, and the host's start
 * and stop callbacks switch that watcher on and off. It launches the setup program quietly when a
 * file in that folder is renamed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Alrora.Core;
using NLog;
using Topshelf;
using Topshelf.ServiceConfigurators;

namespace Alrora.Integrator.Updater
{
    internal class Program
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static int Main(string[] args)
        {
            // Both handlers are attached first so that failures during option parsing and host
            // construction are logged too.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            AppDomain.CurrentDomain.FirstChanceException += FirstChanceExceptionHandler;

            Logger.Info("Updater starting. " +
                        "User = {0}, Machine = {1}, Version = {2}",
                Environment.UserName,
                Environment.MachineName,
                Assembly.GetExecutingAssembly().GetName().Version);

            CommandLineOptions options;
            try
            {
                // Invalid arguments surface as exceptions from the constructor; only the message
                // is logged, and the process exits with -1.
                options = new CommandLineOptions(args);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return -1;
            }

            // This counts as a service run when any argument equals -servicename ignoring case (so
            // -SERVICENAME qualifies), or when parsing produced a non-empty Topshelf command.
            var isRunningAsService = args.Any(arg =>
                string.Compare(arg, "-servicename", StringComparison.OrdinalIgnoreCase) == 0)
                                     || !string.IsNullOrEmpty(options.TopShelfCommand);

            try
            {
                // A launch with no options still goes through Topshelf; any other set of options
                // skips the host and falls through to return -1.
                if (isRunningAsService || options.OptionCount == 0)
                {
                    var host = HostFactory.New(x =>
                    {
                        x.Service<UpdaterService>(s =>
                        {
                            s.ConstructUsing(name => new UpdaterService());
                            s.WhenStarted(tc => tc.Start());
                            s.WhenStopped(tc => tc.Stop());
                        });
                        // Topshelf parses only the extracted command text, not the raw arguments;
                        // a null command is passed as an empty string.
                        x.ApplyCommandLine(options.TopShelfCommand ?? string.Empty);
                        x.RunAsLocalSystem();
                        x.SetDescription("Alrora RemoteAgent Updater Service");
                        x.SetDisplayName("Alrora.Updater");
                        x.SetServiceName("Alrora.Updater");
                        x.StartAutomatically();
                        x.EnableShutdown();

                        x.EnableServiceRecovery(r =>
                        {
                            r.RestartService(1); //restart the service after 1 minute
                            r.SetResetPeriod(1); //set the reset interval to one day
                        });
                    });
                    // The Topshelf exit code enum becomes the process exit code.
                    return (int)host.Run();
                }
            }
            catch (Exception ex)
            {
                // Arguments are joined with ", " and logged with the whole exception chain before
                // falling through to -1.
                Logger.Error("Error running Topshelf command {0}. {1}", args.Stringify(", "), ex.GetExceptionChain());
            }
            return -1;
        }

        /// <summary>
        /// Runs for every thrown exception, even ones caught later, so it acts only on
        /// OutOfMemoryException. GetTotalMemory(true) forces a collection before measuring, and
        /// bytes are integer-divided to MB: 157,286,400 / 1024 / 1024 = 150. If measuring or
        /// logging fails, the process exits with code 0.
        /// </summary>
        static void FirstChanceExceptionHandler(object sender, FirstChanceExceptionEventArgs e)
        {
            var oom = e.Exception as OutOfMemoryException;
            if (oom != null)
            {
                try
                {
                    var used = GC.GetTotalMemory(true);
                    Logger.Error("AppDomain {0} OutOfMemoryException {1}. Total Memory Used = {2}MB", AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain(), used/1024/1024);
                }
                catch
                {
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// A failed cast of the sender or a logging error is caught and logged here rather than
        /// escaping the handler.
        /// </summary>
        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var domain = (AppDomain) sender;
                Logger.Error("AppDomain {0} UnhandledException {1}", domain.FriendlyName, e.ExceptionObject);
            }
            catch (Exception ex)
            {
                Logger.Error("Unexpected exception {0}", ex);
            }
        }
    }

    public class UpdaterService
    {
        private readonly string _installerPath;
        private readonly FileSystemWatcher _updateWatcher;
        private string _currentFileName;

        public UpdaterService()
        {
            var dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // This resolves to CommonApplicationData\RemoteAgent\Installer. CreateDirectory does
            // nothing if the folder exists, and the watcher constructor needs the directory to
            // exist.
            _installerPath = Path.Combine(Path.Combine(dataPath, "RemoteAgent"), "Installer");

            Directory.CreateDirectory(_installerPath);

            // Only file-name changes such as creation, deletion and renaming are reported.
            _updateWatcher = new FileSystemWatcher(_installerPath)
            {
                NotifyFilter = NotifyFilters.FileName
            };
            _updateWatcher.Changed += OnChanged;
            // Renamed binds to the RenamedEventArgs overload below, because it is the more
            // specific match for the event's delegate.
            _updateWatcher.Renamed += OnRenamed;
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine(e.Name);
        }
        private void OnRenamed(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine(e.Name);
        }
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            // Any rename in the folder, whatever the file, starts the setup executable from that
            // same folder with -Quiet; the process is not waited on.
            Process.Start(Path.Combine(_installerPath, "Alrora.Integrator.Setup.exe"), "-Quiet");
        }

        public void Start()
        {
            // Events stay off until Topshelf calls Start, so renames that happen before then are
            // not acted on.
            _updateWatcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            _updateWatcher.EnableRaisingEvents = false;
        }
    }
}

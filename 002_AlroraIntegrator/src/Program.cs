/*
 * Works as the command-line entry point that installs a registration file, restarts the service,
 * or hosts the remote agent as a Windows service through Topshelf. Main parses the options first,
 * then picks one path: a self-restart that launches this executable with -stop and -start, a
 * Topshelf run, or registration handling alone. The Topshelf path applies registration handling
 * when options were given, then requires a saved configuration with a hub address before building
 * the host. Process-wide handlers log unhandled and out-of-memory exceptions for the whole run.
 */
using System;
using System.Diagnostics;
using System.IdentityModel.Selectors;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Integrator.Configuration;
using NLog;
using Topshelf;

namespace Alrora.Integrator
{
    class Program
    {
        /// <summary>Current version of Integrator library</summary>
        public const int Version = 2;

        /// <summary>Core logger</summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>P/Invoke to show the Console when initializing</summary>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>Command line entry point for the Remote Integrator - installer, configuration and service host</summary>
        /// <param name="args">Command line arguments:
        /// [-service:Alrora.Integrator] Name of service to host
        /// [[-remove] | [-unregister]] Unregister the Windows Service
        /// [[-i:&lt;path&gt;] | [-install:&lt;path&gt;]] Path to Registration File location
        /// [-remoteagent] Guid of the Internal RemoteAgent
        /// [-hub|-huburi:&lt;url&gt;] Url of Alrora listening for installations
        /// [-wait:&lt;seconds&gt;] Number of seconds to wait for service to start before exiting
        /// </param>
        /// <returns>Zero if no errors, otherwise an error code</returns>
        public static int Main(string[] args)
        {
            // Registered first so failures during option parsing and start-up are logged too.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            AppDomain.CurrentDomain.FirstChanceException += FirstChanceExceptionHandler;

            Logger.Info("RemoteAgent starting. User = {0}, Machine = {1}, Version = {2}", Environment.UserName, Environment.MachineName, Assembly.GetExecutingAssembly().GetName().Version);

            // Exceptions thrown while parsing end the program with -1; errors collected without
            // throwing are checked later in StartStopService.
            CommandLineOptions options = null;

            try
            {
                options = new CommandLineOptions(args);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return -1;
            }

            // Show console when Initialize mode - just the installer
            if (options.Initialize)
            {
                try
                {
                    IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                    // A zero handle means the process has no main window to show, and any failure
                    // here is ignored so installation can go on.
                    if (handle != IntPtr.Zero)
                    {
                        ShowWindow(handle, 2);
                    }
                }
                catch
                {
                    // Ignore any errors
                }
            }

            if (options.RestartService)
            {
                // The exit codes of the stop and start runs are added, so for example a stop
                // returning 0 and a start that cannot be launched give -1.
                int exitCode = RestartRemoteAgentProcess("-stop");
                Thread.Sleep(2000);
                exitCode += RestartRemoteAgentProcess("-start");
                return exitCode;
            }

            // Run through Topshelf when a service name or Topshelf command is given, or when running without any arguments
            if (args.Any(x => String.Compare(x, "-servicename", StringComparison.OrdinalIgnoreCase) == 0) || !String.IsNullOrEmpty(options.TopShelfCommand) || options.OptionCount == 0)
            {
                try
                {
                    // With arguments present, a registration file is installed first and bad
                    // options end the run with -1; without arguments this step is skipped and the
                    // service starts from the saved configuration.
                    if (options.OptionCount > 0 && StartStopService(options) != 0)
                    {
                        return -1;
                    }

                    // Both a saved configuration and a hub address must exist before the service
                    // host is created; either missing ends the run with -1.
                    RemoteAgentConfiguration remoteAgentConfiguration = RemoteAgentConfiguration.GetRemoteAgentConfiguration(true);
                    if (remoteAgentConfiguration == null)
                    {
                        Logger.Error("The RemoteAgent has not been configured!");
                        return -1;
                    }

                    if (String.IsNullOrEmpty(remoteAgentConfiguration.HubUri))
                    {
                        Logger.Error("The HubUri has not been set. Please set it using the -huburi=<uri> option.");
                        return -1;
                    }

                    Logger.Info("RemoteAgent: {0}, Hub: {1}", remoteAgentConfiguration.InstallationKey, remoteAgentConfiguration.HubUri);

                    // Run from the system as a service.
                    var rc = HostFactory.New(x =>
                    {
                        x.Service<RemoteAgentServiceHost>(s =>
                        {
                            s.ConstructUsing(name => new RemoteAgentServiceHost(remoteAgentConfiguration));
                            s.WhenStarted(csh => csh.Start());
                            s.WhenStopped(csh => csh.Stop());
                        });

                        // Passes only the Topshelf command from the options, not the raw
                        // arguments, so this program's own options are not parsed by Topshelf; a
                        // null command becomes an empty string.
                        x.ApplyCommandLine(options.TopShelfCommand ?? string.Empty);

                        x.EnableShutdown();
                        x.RunAsLocalSystem();

                        x.SetDescription("Alrora Remote Integrator Host");
                        x.SetDisplayName("Alrora.Integrator");
                        x.SetServiceName("Alrora.Integrator");

                        x.StartAutomatically();

                        // On failure the service manager restarts the service after one minute,
                        // and the failure count resets after one day.
                        x.EnableServiceRecovery(rsc =>
                        {
                            rsc.RestartService(1);
                            rsc.SetResetPeriod(1);
                        });
                    });

                    return (int)rc.Run();
                }
                catch (Exception ex)
                {
                    Logger.Error("Error running Topshelf command {0}. {1}", args.Stringify(", "), ex.GetExceptionChain());
                    return -1;
                }
            }

            // Without a Topshelf command, service name or zero options, only the registration step
            // runs and its result becomes the exit code.
            return StartStopService(options);
        }

        /// <summary>
        /// Returns -1 for parse errors or unknown arguments and 0 when only help was requested;
        /// otherwise it installs the registration file if a path was given, returning 0, or -1 if
        /// that fails.
        /// </summary>
        private static int StartStopService(CommandLineOptions options)
        {
            int errorCount = options.Errors.Length;
            int unprocessedCount = options.UnprocessedArgs.Count;

            if (errorCount > 0 || options.DisplayHelp || unprocessedCount > 0)
            {
                Console.WriteLine(options.Errors);
                string message = String.Format("Unknown option(s): {0}", options.UnprocessedArgs.Stringify(", "));
                Console.WriteLine(message);
                Console.WriteLine(options.GetHelpText());
                Logger.Error(message);
                return errorCount > 0 || unprocessedCount > 0 ? -1 : 0;
            }

            // setup registration for RemoteAgent
            try
            {
                if (!String.IsNullOrWhiteSpace(options.ConfigurationFilePath))
                {
                    // The file is read with the given password, saved into the agent configuration
                    // and then deleted, so a successful install consumes the file; if loading or
                    // saving throws, the file is kept.
                    RemoteAgentConfiguration configuration = RemoteAgentConfiguration.GetFromFile(options.ConfigurationFilePath, options.Password);
                    RemoteAgentConfiguration.SaveRemoteAgentConfiguration(configuration);

                    // Remove the file
                    File.Delete(options.ConfigurationFilePath);
                }
            }
            catch (Exception ex)
            {
                string message = String.Format("Error installing registration file: {0}", ex.GetExceptionChain());
                Console.WriteLine(message);
                Logger.Error(message);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Runs for every thrown exception, including ones caught later, but acts only on
        /// OutOfMemoryException, forcing a full collection to report managed memory in megabytes;
        /// 524288000 bytes logs as 500MB.
        /// </summary>
        private static void FirstChanceExceptionHandler(object sender, FirstChanceExceptionEventArgs args)
        {
            var oom = args.Exception as OutOfMemoryException;
            if (oom != null)
            {
                try
                {
                    var total = GC.GetTotalMemory(true);
                    Logger.Error("AppDomain {0} OutOfMemoryException {1}. Total Memory Used = {2}MB", AppDomain.CurrentDomain.FriendlyName, args.Exception.GetExceptionChain(), (total / 1024 / 1024));
                }
                catch
                {
                    // If even logging fails under memory pressure, the process exits with code 0.
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// The exception object is logged as given, since it need not be an Exception; if that
        /// logging throws, the secondary exception is logged instead.
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            try
            {
                AppDomain domain = (AppDomain)sender;
                Logger.Error("AppDomain {0} UnhandledException {1}", domain.FriendlyName, eventArgs.ExceptionObject);
            }
            catch (Exception ex)
            {
                Logger.Error("Unexpected exception {0}", ex);
            }
        }

        /// <summary>
        /// Relaunches this same executable with args and waits for it to exit, returning its exit
        /// code or -1 if it cannot be started.
        /// </summary>
        private static int RestartRemoteAgentProcess(string args)
        {
            try
            {
                var executable = Assembly.GetExecutingAssembly().Location;
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = executable,
                    Arguments = args
                };
                Process p = Process.Start(startInfo);
                p.WaitForExit();
                return p.ExitCode;
            }
            catch (Exception ex)
            {
                Logger.Error("Error executing Alrora.Integrator {0}. {1}", args, ex.GetExceptionChain());
                return -1;
            }
        }
    }
}

/*
 * Entry point that sets the assembly resolver root, installs process-wide exception logging,
 * parses the command line, then chooses a path. With a service command, or when the parser counts
 * no options, Topshelf builds and runs a ChannelManager as a Windows service and its result
 * becomes the exit code. Otherwise the program prints errors or help, or simply returns. The
 * Initialize option minimises the window, runs resolver initialisation again and updates folder
 * security before that choice is made.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Topshelf;

namespace Alrora.Integrator.ChannelRunner
{
    class Program
    {
        [DllImport("user32.dll")] public static extern bool ShowWindow(IntPtr handle, int cmdShow);
        public const int SW_SHOWMINIMIZED = 2;

        static readonly Logger logger = LogManager.GetLogger("Program");

        public static int Main(string[] args)
        {
            AssemblyResolver.RootDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alrora.Integrator");

            // The handler only logs. The inner catch stops a failure while logging from escaping
            // the handler itself.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                try
                {
                    var domain = (AppDomain)sender;
                    logger.ErrorFormat(5663, "AppDomain {0} UnhandledException {1}", domain.FriendlyName, e.ExceptionObject);
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat(5664, "Unexpected exception {0}", ex);
                }
            };

            // FirstChanceException is raised for every thrown exception, including ones caught
            // later, so only OutOfMemoryException is acted on here.
            AppDomain.CurrentDomain.FirstChanceException += (sender, e) =>
            {
                var oome = e.Exception as OutOfMemoryException;
                if (oome != null)
                {
                    try
                    {
                        var totalMemory = GC.GetTotalMemory(true); // force finalization to help release resources
                        // The byte count is shown in megabytes with integer division, so
                        // 536,870,912 bytes is logged as 512 and any remainder is dropped.
                        logger.ErrorFormat(5662, "AppDomain {0} OutOfMemoryException {1}. Total Memory Used = {2}MB", AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain(false), totalMemory / 1024 / 1024);
                    }
                    catch
                    {
                        // If logging the out-of-memory condition fails, the process ends at once
                        // with exit code 0.
                        Environment.Exit(0); // exit process, rather configuration service should monitor service and re-start it
                    }
                }
            };
            ChannelRunnerLogger.Instance.SwitchingBoardSize = 20;
            // Runs after RootDirectory was assigned at the start of Main.
            AssemblyResolver.Initialize();

            logger.InfoFormat("RemoteAgent starting. User = {0}, Machine = {1}, Version = {2}", Environment.UserName, Environment.MachineName, Assembly.GetExecutingAssembly().GetName().Version);

            CommandLineOptions options;
            try
            {
                // A constructor failure is logged and ends the program with -1 before any service
                // or help handling.
                options = new CommandLineOptions(args);
            }
            catch (Exception ex)
            {
                logger.Error(5720, ex.Message);
                return -1;
            }

            if (options.Initialize)
            {
                // Show the main window minimized if required to allow for initialization
                try
                {
                    IntPtr hWnd;
                    hWnd = Process.GetCurrentProcess().MainWindowHandle;
                    // MainWindowHandle is zero when the process has no main window, and then
                    // ShowWindow is skipped. The empty catch lets initialisation continue if this
                    // fails.
                    if (hWnd != IntPtr.Zero)
                    {
                        ShowWindow(hWnd, SW_SHOWMINIMIZED);
                    }
                }
                catch
                {
                }
                // The resolver is initialised a second time in this branch.
                AssemblyResolver.Initialize();
                // set folder access
                var di = new DirectoryInfo(AssemblyResolver.RootDirectory);
                AssemblyResolver.UpdateFolderSecurity(di);
            }
            // Either a literal "-servicename" argument in any letter case or a parsed
            // TopShelfCommand counts as a service command.
            var isTopShelfCommand = args.Any(s => string.Compare(s, "-servicename", StringComparison.OrdinalIgnoreCase) == 0) || !string.IsNullOrEmpty(options.TopShelfCommand);
            if (isTopShelfCommand || options.OptionCount == 0)
            {
                try
                {
                    var topshelf = HostFactory.New(x =>
                    {
                        x.Service<ChannelManager>(s =>
                        {
                            s.ConstructUsing(hostSettings => new ChannelManager());
                            s.WhenStarted(channelManager => channelManager.Start());
                            s.WhenStopped(channelManager => channelManager.Stop());
                        });

                        // A null command is passed to Topshelf as an empty string.
                        x.ApplyCommandLine(options.TopShelfCommand ?? string.Empty);
                        x.RunAsNetworkService();
                        x.SetDescription("Alrora Remote Integrator Channel Runner Service");
                        x.SetDisplayName("Alrora.ChannelRunner");
                        x.SetServiceName("Alrora.ChannelRunner");
                        x.StartAutomatically();
                        x.EnableShutdown();
                        // Topshelf reads the restart delay in minutes and the reset period in
                        // days.
                        x.EnableServiceRecovery(configurator =>
                          {
                              configurator.RestartService(1);
                              configurator.SetResetPeriod(1);
                          });
                    });

                    // The TopshelfExitCode enum value is cast to the process exit code.
                    return (int)topshelf.Run();
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat(5721, "Failed to run service command {0}. {1}", args.Stringify(", "), ex.GetExceptionChain(false));
                    return -1;
                }

            }

            // Errors are any error text or any argument the parser left unprocessed.
            var hasErrors = (options.Errors.Length > 0) || (options.UnprocessedArgs.Count > 0);
            if (hasErrors || options.DisplayHelp)
            {
                Console.WriteLine(options.Errors);
                // This line is printed even when the list is empty, for example when only help was
                // requested.
                Console.WriteLine("Unknown option(s): {0}", options.UnprocessedArgs.Stringify(", "));
                Console.WriteLine(options.GetHelpText());
                return hasErrors ? -1 : 0;
            }
            // Reached for options that are valid, not a service command and not help, such as
            // Initialize alone.
            return 0;
        }
    }
}

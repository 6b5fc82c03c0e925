// Stand-in for Topshelf's Host: parses the command line (the one applied, else the process's own)
// and runs the service class in the console until Ctrl+C. The Windows service manager is not
// here, so install/uninstall/start/stop report that and fail.
using System;
using System.Linq;
using System.Threading;

namespace Topshelf
{
    public class Host
    {
        private readonly HostConfigurator _configurator;

        internal Host(HostConfigurator configurator)
        {
            _configurator = configurator;
        }

        public TopshelfExitCode Run()
        {
            string[] args = _configurator.CommandLine != null
                ? _configurator.CommandLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                : Environment.GetCommandLineArgs().Skip(1).ToArray();

            string command = "run";
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (!arg.StartsWith("-"))
                {
                    command = arg.ToLowerInvariant();
                    continue;
                }
                // -name:value, -name=value or -name value
                string name = arg.TrimStart('-');
                string value = null;
                int sep = name.IndexOfAny(new[] { ':', '=' });
                if (sep >= 0)
                {
                    value = name.Substring(sep + 1);
                    name = name.Substring(0, sep);
                }
                else if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                {
                    value = args[++i];
                }
                switch (name.ToLowerInvariant())
                {
                    case "servicename": _configurator.SetServiceName(value); break;
                    case "displayname": _configurator.SetDisplayName(value); break;
                    case "description": _configurator.SetDescription(value); break;
                    default:
                        Console.WriteLine("Command Line: unknown option '{0}'", arg);
                        return TopshelfExitCode.AbnormalExit;
                }
            }

            switch (command)
            {
                case "run":
                    return RunAsConsole();
                case "install":
                case "uninstall":
                case "start":
                case "stop":
                    Console.WriteLine("Cannot {0} the {1} service: the Windows service control manager is not available on this machine.",
                        command, _configurator.ServiceName);
                    return TopshelfExitCode.ServiceControlRequestFailed;
                case "help":
                    Console.WriteLine("{0} - {1}", _configurator.DisplayName, _configurator.Description);
                    Console.WriteLine("Commands: run (default) | install | uninstall | start | stop | help");
                    Console.WriteLine("Options: -servicename <name> -displayname <name> -description <text>");
                    return TopshelfExitCode.Ok;
                default:
                    Console.WriteLine("Command Line: unknown command '{0}'", command);
                    return TopshelfExitCode.AbnormalExit;
            }
        }

        private TopshelfExitCode RunAsConsole()
        {
            var service = _configurator.ServiceConfigurator;
            object instance;
            try
            {
                instance = service.Construct(_configurator);
                Console.WriteLine("The {0} service is starting.", _configurator.ServiceName);
                service.Start(instance);
            }
            catch (Exception ex)
            {
                Console.WriteLine("The {0} service failed to start: {1}", _configurator.ServiceName, ex);
                return TopshelfExitCode.UnhandledServiceException;
            }

            using (var stopRequested = new ManualResetEvent(false))
            {
                ConsoleCancelEventHandler onCancel = (sender, e) =>
                {
                    e.Cancel = true;
                    stopRequested.Set();
                };
                Console.CancelKeyPress += onCancel;
                Console.WriteLine("The {0} service is now running, press Control+C to exit.", _configurator.ServiceName);
                stopRequested.WaitOne();
                Console.CancelKeyPress -= onCancel;
            }

            try
            {
                Console.WriteLine("Control+C detected, attempting to stop service.");
                service.Stop(instance);
                Console.WriteLine("The {0} service has stopped.", _configurator.ServiceName);
                return TopshelfExitCode.Ok;
            }
            catch (Exception ex)
            {
                Console.WriteLine("The {0} service failed to stop: {1}", _configurator.ServiceName, ex);
                return TopshelfExitCode.UnhandledServiceException;
            }
        }
    }
}

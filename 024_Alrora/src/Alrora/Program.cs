using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace Alrora
{
    /// <summary>
    /// Entry point of Alrora.exe: the server itself, and the worker process of one execution group
    /// when started as "&lt;executionGroupGuid&gt; /gui" by <see cref="ProcessWrapper"/>.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new AlroraOptions(args);
            if (options.DisplayHelp)
            {
                Console.WriteLine(options.GetHelpText());
                return 0;
            }
            if (options.DebuggerBreak)
                Debugger.Break();
            if (options.ScanAlroraAssemblies)
                return AlroraService.ScanAssemblies();

            var service = new AlroraService(options);
            if (options.ConsoleMode || options.ExecutionGroup.HasValue)
                return service.RunInConsole();

            ServiceBase.Run(service);
            return 0;
        }
    }
}

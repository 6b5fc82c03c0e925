using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Keeps one instance of the application per user: the first instance owns a named mutex and
    /// listens on a named pipe; a later instance sends its command-line arguments through that pipe
    /// and is told it is not the first. The first instance hands the arguments to
    /// <see cref="ISingleInstanceApp.SignalExternalCommandLineArgs"/> on its UI thread.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex m_SingleInstanceMutex;
        private static CancellationTokenSource m_Listening;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            var applicationIdentifier = uniqueName + Environment.UserName;
            bool firstInstance;
            m_SingleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                m_Listening = new CancellationTokenSource();
                Task.Run(() => Listen(applicationIdentifier, m_Listening.Token));
            }
            else
            {
                SignalFirstInstance(applicationIdentifier, Environment.GetCommandLineArgs().Skip(1).ToList());
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (m_Listening != null)
            {
                m_Listening.Cancel();
                m_Listening = null;
            }
            if (m_SingleInstanceMutex != null)
            {
                m_SingleInstanceMutex.Close();
                m_SingleInstanceMutex = null;
            }
        }

        private static void SignalFirstInstance(string pipeName, IList<string> args)
        {
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                pipe.Connect(5000);
                using (var writer = new StreamWriter(pipe))
                {
                    foreach (var arg in args)
                        writer.WriteLine(arg);
                }
            }
        }

        private static async Task Listen(string pipeName, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                using (var pipe = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    await pipe.WaitForConnectionAsync(token);
                    var args = new List<string>();
                    using (var reader = new StreamReader(pipe))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            args.Add(line);
                    }
                    var application = Application.Current;
                    if (application != null)
                        application.Dispatcher.BeginInvoke(new Action(() => ((TApplication)application).SignalExternalCommandLineArgs(args)));
                }
            }
        }
    }
}

/*
 * Runs the program either as a one-shot command runner or as a single hidden window. With a
 * command-line argument, a non-admin instance relaunches itself elevated and waits for it. An
 * admin instance hands start, stop or restart to a MainWindowVm built without UI. For shutdown, it
 * closes matching client and tray processes in escalating steps, stops the service and waits for
 * processes named "Alrora" to exit. Without arguments, a named mutex lets only one copy continue,
 * and closing the off-screen MainWindow ends the application.
 */
namespace Alrora.ServerTray
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Logger;

    public partial class App : Application
    {
        /// <summary>
        /// Error calls on this logger carry numeric codes (5354, 5355, 5556, 5557, 5558), one for
        /// each failure site in this class.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger("AlroraTray");

        // ReSharper disable once InconsistentNaming
        private static readonly Mutex m_Mutex = new Mutex(false, "Local\\Alrora.ServerTrayV14.exe_8AF9ADFE-9091-4D28-84AF-0BA0EA8D77F6");

        /// <summary>
        /// Win32 SendMessage returns only after the target window has processed the message, so the
        /// WM_CLOSE loop in CloseAll handles windows one at a time.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Callback shape for EnumThreadWindows, which calls it once per top-level window of the
        /// thread; returning true continues the enumeration.
        /// </summary>
        private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);
        
        // ReSharper disable once InconsistentNaming
        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        // ReSharper disable once InconsistentNaming
        private static UInt32 WM_CLOSE = 0x0010;

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Logs the raw arguments first, so every launch, including an elevated relaunch of
                // a command, shows its mode in the log.
                Logger.DebugFormat("Starting Tray App with argument {0}", e.Args.Stringify(", "));

                // Command mode uses only e.Args[0], lowered so that "Stop" and "STOP" both match
                // "stop"; any further arguments are ignored.
                if (e.Args.Length != 0)
                {
                    var arg = e.Args[0].ToLowerInvariant();

                    // Without admin rights, the same executable is started again through the
                    // "runas" verb with the lowered argument. The elevated copy then takes the
                    // else branch and does the work, while this instance only waits.
                    if (!WPFHelpers.IsRunningAsLocalAdmin())
                    {
                        // We are not running as admin, so elevate
                        var process = new Process
                        {
                            StartInfo =
                            {
                                WindowStyle = ProcessWindowStyle.Hidden,
                                Arguments = arg ,
                                Verb = "runas",
                                FileName = Assembly.GetExecutingAssembly().Location
                            }
                        };
                        process.Start();
                        // Blocking here keeps this instance alive until the elevated copy
                        // finishes, so the Shutdown below follows the command's completion instead
                        // of racing it.
                        process.WaitForExit();
                    }
                    else
                    {
                        // We are running as admin, so run the command directly
                        var vm = new MainWindowVm(false);

                        // An argument other than the four cases matches nothing, so no action runs
                        // and the app just shuts down.
                        switch (arg)
                        {
                            case "start":
                                vm.StartService(true);
                                break;
                            case "stop":
                                vm.StopService(true);
                                break;
                            case "restart":
                                vm.RestartService(true);
                                break;
                            case "shutdown":
                                // Enum.GetValues returns the modes sorted by value, so each name
                                // is first asked to close its main window, then sent WM_CLOSE on
                                // every window, and finally killed if it has not exited within 10
                                // seconds.
                                foreach (TrayShutdownMode mode in Enum.GetValues(typeof(TrayShutdownMode)))
                                {
                                    CloseAll("Alrora.Client", mode);
                                    CloseAll("Alrora.ServerTray", mode);
                                }

                                // The service is stopped only after the client and tray processes
                                // have been handled, and WaitForAllEldetorToExit then polls for
                                // processes named "Alrora" in this folder.
                                vm.StopService(true);
                                WaitForAllEldetorToExit();
                                break;
                        }
                    }

                    // When this app is in command line mode it will do what the command requires and then exit.
                    Logger.Debug("Shutting down tray application.");
                    // Reached after the elevation wait or after the admin command has completed;
                    // in command mode no window is ever created.
                    Current.Shutdown();

                }
                else
                {
                    Logger.Debug("Loading tray application window and tray icon.");

                    // WaitOne(0) tries to take the named mutex without blocking. If another
                    // instance in this logon session already owns it, this copy shuts down at
                    // once. The "Local\" prefix limits the mutex to the current session.
                    if (!m_Mutex.WaitOne(0, false))
                    {
                        // There was already a process holding the mutex - exit
                        Current.Shutdown();
                        return;
                    }

                    // Called only in window mode, before MainWindow and its UI-backed view model
                    // are created.
                    AssemblyResolver.Initialize();

                    // The large negative Left and Top put the window outside any visible screen
                    // area, so it is created and shown without appearing on the desktop.
                    var mainWindow = new MainWindow
                    {
                        Left = -9999999,
                        Top  = -99999999
                    };

                    // Any close of this window ends the application, including one caused by
                    // another instance's shutdown command sending close requests to
                    // "Alrora.ServerTray" windows.
                    mainWindow.Closed += (oCl, eCl) =>
                    {
                        Current.Shutdown();
                    };

                    // ShowDialog runs a modal message loop, so OnStartup does not return until the
                    // window has closed.
                    mainWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5354, "Tray application encountered an error at startup: {0}", ex);
                Current.Shutdown();
            }
        }

        /// <summary>
        /// Polls up to 10 times, one second apart, for processes named "Alrora" running from this
        /// program's folder. It returns as soon as a check finds 0, and logs error 5355 if some
        /// remain after the tenth check (about 10 seconds). An exception, such as one from reading
        /// MainModule, ends the wait early and is logged as 5556.
        /// </summary>
        private void WaitForAllEldetorToExit()
        {
            try
            {
                // The prefix is the entry assembly's folder plus "Alrora", so a process whose
                // image is <folder>\Alrora.exe starts with it and is counted.
                var fileName = Path.Combine(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)), "Alrora");

                for (var attempts = 0; attempts < 10; attempts++)
                {
                    var func2Processes = Process.GetProcessesByName("Alrora");

                    var waitingFor = 0;

                    foreach (var process in func2Processes)
                    {
                        // Counts only processes whose image path starts with this program's folder
                        // plus "Alrora", so copies running from other folders are ignored.
                        if (!process.MainModule.FileName.StartsWith(fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.InfoFormat("Skipping '{0}'. Looking for '{1}'", process.MainModule.FileName, fileName);
                        }
                        else
                        {
                            waitingFor++;
                        }
                    }

                    if (waitingFor == 0)
                    {
                        return;
                    }

                    Thread.Sleep(1000); // allow 10 second
                }

                Logger.Error(5355, "Alrora Service(s) failed to exit within 10 seconds");
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5556, "Alrora Service(s) exited with error {0}", ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// Applies one shutdown step to every process with the given name whose image lies in this
        /// program's folder. Each process gets its own try, so one that exits or denies access
        /// mid-way is logged as 5557 and the rest are still handled. Failures before the loop, such
        /// as listing the processes, are logged as 5558.
        /// </summary>
        private void CloseAll(string name, TrayShutdownMode mode)
        {
            try
            {
                var fileName       = Path.Combine(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)), name);
                var thisProcess    = Process.GetCurrentProcess();

                var eldetorProcesses = Process.GetProcessesByName(name);

                foreach (var process in eldetorProcesses)
                {
                    try
                    {
                        if (!process.MainModule.FileName.StartsWith(fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.InfoFormat("Skipping '{0}'. Looking for '{1}'", process.MainModule.FileName, fileName);
                            continue;
                        }

                        // Skips this process, because closing "Alrora.ServerTray" would
                        // otherwise include itself.
                        if (process.Id != thisProcess.Id)
                        {
                            Logger.InfoFormat("Calling Close on {0}, mode = {1}", process.MainModule.FileName, mode);

                            switch (mode)
                            {
                                // CloseMainWindow only asks the main window to close and returns
                                // without waiting for the process to exit.
                                case TrayShutdownMode.CloseMainWindow:

#pragma warning disable 618
                                    process.CloseMainWindow();
#pragma warning restore 618

                                    break;

                                case TrayShutdownMode.CloseAllWindows:

                                    // Send WM_CLOSE to all threads.

                                    foreach (var handle in EnumerateProcessWindowHandles(process.Id))
                                    {
                                        // Each handle gets WM_CLOSE with zero parameters; because
                                        // SendMessage waits, a window that is slow to respond
                                        // delays the next one.
                                        SendMessage(handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                                    }

                                    break;

                                // The 10-second wait is per process, so three matching processes
                                // that ignore the close requests can hold this step for up to 30
                                // seconds before each one is killed.
                                case TrayShutdownMode.KillProcess:
                                    // Gives the close requests time to end the process gracefully.
                                    if (!process.WaitForExit(10000)) process.Kill();
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat(5557, "Error closing {0}. {1}", name, ex.GetExceptionChain());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5558, "Error closing {0}. {1}", name, ex.GetExceptionChain());
            }
        }

        /// <summary>
        /// Builds the full list of top-level window handles owned by the process's threads before
        /// returning, so the caller iterates a finished snapshot. If the process has already
        /// exited, GetProcessById throws, and CloseAll's per-process catch logs it.
        /// </summary>
        private static IEnumerable<IntPtr> EnumerateProcessWindowHandles(int processId)
        {
            var handles = new List<IntPtr>();

            var threadHandles = Process.GetProcessById(processId).Threads;

            foreach (var thread in threadHandles)
            {
                EnumThreadWindows(((ProcessThread) thread).Id,
                                  (hWnd, lParam) =>
                                  {
                                      handles.Add(hWnd);
                                      return true;
                                  }, IntPtr.Zero);

            }

            return handles;
        }

        /// <summary>
        /// The shutdown loop visits these modes in ascending value order, so the numbers fix the
        /// escalation sequence; a new mode would run wherever its value places it.
        /// </summary>
        private enum TrayShutdownMode
        {
            CloseMainWindow = 0,
            CloseAllWindows = 1,
            KillProcess = 2
        }
    }
}

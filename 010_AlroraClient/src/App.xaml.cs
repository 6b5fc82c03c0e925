/*
 * Starts the WPF client as a single-instance application: Main registers the process under a
 * shared key, runs the app, and releases that registration once Run returns. OnStartup hooks
 * global exception logging and shuts down a secondary instance launched with arguments none of
 * which starts with "/". Otherwise it shows the splash, initializes core services, the editor
 * theme and resolvers, and starts temp-file cleanup in the background. OnExit releases the
 * editor's ambient parsing services. When a later launch forwards its arguments,
 * SignalExternalCommandLineArgs restores and activates the main window and hands the arguments to
 * the selected server.
 */
namespace Alrora.Client
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Alrora.Core;
    using Alrora.Share;
    using Alrora.MessageViewers;
    using System.Diagnostics;
    using System.Linq;
    using System.Collections.Generic;
    using ActiproSoftware.Text.Languages.DotNet.Reflection;
    using System.Windows.Shell;

    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Windows.Themes;

    using Alrora.Share.Logger;

    using Ionic.Zip;

    using Microsoft.Shell;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ISingleInstanceApp
    {
        private static readonly ILogger Logger = Alrora.Share.Logger.LogManager.GetLogger("App");

        public static Stopwatch LoadTimer = new Stopwatch();
        /// <summary>
        /// Stays false if instance detection throws, so the process then starts as if it were the
        /// first instance.
        /// </summary>
        private static bool m_IsSecondaryInstance;
        #region Startup
        [STAThread]
        public static void Main()
        {
            LoadTimer.Start();
            try
            {
                // A false result from InitializeAsFirstInstance marks this process as secondary;
                // the fixed GUID string is the key that every launch shares.
                m_IsSecondaryInstance = !SingleInstance<App>.InitializeAsFirstInstance(Guid.Parse("feb8ce3b-dc14-46e9-b45e-fb470f95e799").ToString());
            }
            catch (Exception ex)
            {
                Logger.WarnFormat("App instance detection failed: {0}", ex.GetExceptionChain());
            }

            var app = new App();
            app.InitializeComponent();
            app.Run();
            // Runs only after Run has returned, that is, after the application has shut down.
            SingleInstance<App>.Cleanup();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.DispatcherUnhandledException += Dispatcher_UnhandledException;
            // A secondary instance started with, for example, {"file.x"} exits here before any
            // initialization or splash, while one started with {"/open"} or with no arguments
            // continues.
            if (m_IsSecondaryInstance && e.Args.Length >= 1)
            {
                if (!e.Args.Any(a => a.StartsWith("/")))
                {
                    Current.Shutdown();
                    return;
                }
            }
            var splash = new SplashScreen("resources/loadlogo.png");
            // The two flags are autoClose and topMost, so the splash stays on top and closes by
            // itself once loading finishes.
            splash.Show(true, true);
            MessageChannel.IsClientChannel = true;
            Initializer.Initialize();
            Initializer.RegisterSingle<IDecryption>(new SymmetricDecryptionProvider());
            base.OnStartup(e);
            ThemeManager.CurrentTheme = ThemeName.Office2010Blue.ToString();
            // A TypeLoadException from the resolvers is only logged, and startup continues with
            // code editing possibly impaired.
            try
            {
                ActiproStartup.LoadActiproResolvers();
            }
            catch (TypeLoadException ex)
            {
                Logger.ErrorFormat(0, "Failed to load the WPF code editor resolver types. Code editing may fail: {0}.", ex.ToString());
            }
            // Cleanup runs on a thread-pool task with its exceptions ignored, so a failed deletion
            // does not stop startup.
            Task.Run(() =>
                {
                    DynamicClass.CleanupTempDirectories();
                    ViewerHelpers.CleanupTempFiles();
                }).IgnoreExceptions();
            StartupEventArgs = e;
        }

        public StartupEventArgs StartupEventArgs { get; internal set; }

        #endregion

        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {

            // Marking the exception handled keeps the dispatcher from terminating the app; the
            // exception is only logged.
            e.Handled = true;
            HandleException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The as-cast yields null when the thrown object is not an Exception.
            HandleException(e.ExceptionObject as Exception);
        }

        private void HandleException(Exception ex)
        {
            Logger.Fatal(0, ex);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            //Try to cleanup actipro background parsers
            IAssemblyRepository assemblyRepository = AmbientAssemblyRepositoryProvider.Repository;
            if (assemblyRepository != null)
            {
                assemblyRepository.PruneCache();
            }

            // The ambient reference is cleared before Dispose, so the provider no longer hands out
            // the disposed dispatcher.
            var parseRequestDispatcher = AmbientParseRequestDispatcherProvider.Dispatcher;
            if (parseRequestDispatcher != null)
            {
                AmbientParseRequestDispatcherProvider.Dispatcher = null;
                parseRequestDispatcher.Dispose();
            }
        }

        #region ISingleInstanceApp Members
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Returns false while no main window exists, so there is nothing to activate or
            // forward arguments to.
            if (Current.MainWindow == null)
                return false;

            if (Current.MainWindow.WindowState == WindowState.Minimized)
            {
                Current.MainWindow.WindowState = WindowState.Normal;
            }

            Current.MainWindow.Activate();
            var mainWindowVm = Current.MainWindow.DataContext as MainWindowVm;
            if (mainWindowVm != null)
            {
                // The arguments are copied into an array for ProcessStartArgs, and nothing is
                // passed on when no server is selected.
                var strings = new string[args.Count];
                args.CopyTo(strings, 0);
                mainWindowVm.SelectedServer?.ProcessStartArgs(strings);
            }
            return true;
        }
        #endregion

    }
}

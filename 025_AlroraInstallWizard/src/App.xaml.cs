/*
 * Starts the install wizard. When the process is not running as local admin, it relaunches its own
 * executable through the shell "runas" verb and waits for that copy to finish. It then shuts down
 * with the copy's exit code, or -1 if the launch throws. The static flag tells MainWindow to skip
 * its setup in the unelevated process. Unhandled dispatcher exceptions are logged and end the
 * process during a silent install, and are shown in a message box otherwise.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Alrora.Core;

namespace Alrora.InstallWizard
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public static bool IsRelaunchingAsAdmin;

		public StartupEventArgs StartupEventArgs
		{
			get;
			private set;
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			StartupEventArgs = e;
			if (!WPFHelpers.IsRunningAsLocalAdmin())
			{
				int exitCode = -1;
				try
				{
					var process = Process.Start(
						new ProcessStartInfo(Assembly.GetExecutingAssembly().Location)
						{
							UseShellExecute = true,
							Verb = "runas",
							Arguments = e.Args.Stringify(" "),
						});
					// Set before blocking on the elevated copy, because MainWindow's constructor
					// reads it and returns early.
					IsRelaunchingAsAdmin = true;
					process.WaitForExit();
					exitCode = process.ExitCode;
				}
				catch
				{
					//User probably canceled UAC prompt.
				}
				Current.Shutdown(exitCode);
				return;
			}

			base.OnStartup(e);
		}

		private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			//Could get notified of an exception before the main window has been instantiated
			var mainWindow = Current.MainWindow as MainWindow;
			if (mainWindow != null && mainWindow.InstallVm.IsSilentInstall)
			{
				mainWindow.InstallVm.InstallLogger.FatalFormat(
					5639,
					"Unhandled exception during silent install routine: {0}", e.Exception.GetExceptionChain(true));
				Environment.Exit(-1);
			}
			else
				MessageBox.Show(e.Exception.ToString(), "Exception Caught", MessageBoxButton.OK, MessageBoxImage.Error);
			// Marking the exception handled keeps the application running after the message box is
			// closed.
			e.Handled = true;
		}
	}
}

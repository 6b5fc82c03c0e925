/*
 * Builds the wizard view model from the application's startup arguments and takes one of two
 * paths. In a silent install the window hides. If the configured database is LocalDB, it first
 * installs LocalDB and logs each status change, then runs the install tasks and exits the process
 * with 0 on success or -1 on failure. Otherwise it shows the wizard UI starting at the license
 * tab, and shuts the application down when the view model asks to close. While relaunching as
 * admin, the constructor returns before InitializeComponent, so the view model stays null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using InstallWizardControl;
using InstallWizardControl.ViewModels;

namespace Alrora.InstallWizard
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private InstallVM m_InstallVm;

		public InstallVM InstallVm
		{
			get { return m_InstallVm; }
		}

		public MainWindow()
		{
			if (App.IsRelaunchingAsAdmin)
				return;

			InitializeComponent();
			m_InstallVm = new InstallVM(((App)Application.Current).StartupEventArgs);
			if (m_InstallVm.IsSilentInstall)
			{
				Hide();
				if (m_InstallVm.Configuration.TargetDatabaseType == Share.AlroraDatabaseType.LocalDB)
				{
					try
					{
						var dbCnTab = new AlroraDatabaseConnectionVM(m_InstallVm);
						dbCnTab.PropertyChanged += (o, e) =>
						                           {
						                           	if (e.PropertyName == "InstallStatus")
						                           		m_InstallVm.InstallLogger.Info(dbCnTab.InstallStatus);
						                           };
						// The silent install runs after the LocalDB task ends, unless that task
						// faulted, in which case the install exits with -1.
						dbCnTab.InstallLocalDbAsync().ContinueWith(r =>
						{
							if (r.IsFaulted)
							{
								m_InstallVm.InstallLogger.FatalFormat(
									5609,
									"Installation and provisioning of LocalDb failed: {0}", r.Exception.GetExceptionChain(false));
								// The continuation may run off the UI thread, so closing the
								// window and exiting are queued on the dispatcher.
								Dispatcher.BeginInvoke((Action)(() =>
								                                {
								                                	Close();
								                                	Environment.Exit(-1);
								                                }));
							}
							else
								SilentInstall(m_InstallVm);
						});
					}
					catch (Exception ex)
					{
						// Catches failures thrown while creating the connection view model or
						// starting the LocalDB task, before the continuation exists, and exits the
						// same way as the faulted path.
						m_InstallVm.InstallLogger.FatalFormat(
							5609,
							"Installation and provisioning of LocalDb failed: {0}", ex.GetExceptionChain(false));
						Dispatcher.BeginInvoke((Action)(() =>
						                                {
						                                	Close();
						                                	Environment.Exit(-1);
						                                }));
					}
				}
				else
					SilentInstall(m_InstallVm);
			}
			else
			{
				m_InstallVm.SelectedTab = new LicenseVM(null, m_InstallVm);
				var installWizardUi = new InstallWizardUI(m_InstallVm);
				WizardUI.Content = installWizardUi;

				// The shutdown is queued on the dispatcher instead of running inside the event
				// handler, and the event's ReturnValue becomes the application's exit code.
				m_InstallVm.OnConfigurationCloseRequested += (o, e) => Dispatcher.BeginInvoke((Action)(() => Application.Current.Shutdown(e.ReturnValue)));
				Loaded += MainWindow_Loaded;
			}
		}

		private async void SilentInstall(InstallVM vm)
		{
			m_InstallVm.InstallLogger.Info("Starting silent install");
			var installTasksTab = new InstallTasksVM(null, vm);
			vm.SelectedTab = installTasksTab;
			m_InstallVm.InstallLogger.Info("Creating install tasks");
			installTasksTab.CreateInstallTasks();
			m_InstallVm.InstallLogger.Info("Install tasks created, running tasks...");
			// The result of RunInstallTasks sets the exit code: true gives 0, false gives -1.
			bool success = await installTasksTab.RunInstallTasks();

			await Dispatcher.BeginInvoke((Action)(() =>
			                                      {
			                                      	var exitCode = success ? 0 : -1;
			                                      	m_InstallVm.InstallLogger.InfoFormat(
			                                      		"InstallWizard exited with code {0}", exitCode);
			                                      	Close();
			                                      	Environment.Exit(exitCode);
			                                      }));
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			//Remove the initial Topmost value so other windows are able to be moved in front of this one
			this.Activate();
			this.Topmost = false;
		}

		private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove lets the user move the window by dragging its background, and WPF allows it
			// only while the left mouse button is down.
			DragMove();
		}
	}
}

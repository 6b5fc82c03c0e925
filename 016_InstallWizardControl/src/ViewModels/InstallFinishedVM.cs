/*
 * Final wizard tab: it shows a summary of the errors recorded by the preceding install-tasks tab.
 * On Next it can start the client executable from the installation folder, then asks the wizard to
 * close. SummaryText reads PrevTab, so errors are listed only when that tab is an InstallTasksVM;
 * otherwise it reports success. LaunchClientOnExit starts as true and raises change notification
 * so the UI can bind to it.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using InstallWizardControl.Tabs;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace InstallWizardControl.ViewModels
{
    public class InstallFinishedVM : TabVmBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger("InstallFinishedVM");

        private InstallFinishedUI m_InstallComplete;

        private bool m_LaunchClientOnExit = true;

        public InstallFinishedVM(TabVmBase prevTab)
            : base(prevTab)
        {
        }

        public override bool CanMoveNext
        {
            get { return true; }
        }

        public override bool CanMovePrev
        {
            get
            {
                return true;
            }
        }

        public override string Title
        {
            get { return "Configuration Complete"; }
        }

        /// <summary>
        /// Moves to the next tab
        /// </summary>
        public override Task<TabVmBase> GetNextTab()
        {
            // Runs on a thread-pool task and always produces null; the wizard is closed here
            // instead of moving on to another tab.
            return Task.Run<TabVmBase>(() =>
            {
                if (LaunchClientOnExit)
                {
                    try
                    {
                        var pathToClient = Path.Combine(BaseVm.InstallationFolder, "Alrora.Client.exe");
                        // A missing executable is skipped without any message. Only exceptions
                        // from building the path or from Process.Start reach the catch, and they
                        // are logged at info level without stopping the close.
                        if (File.Exists(pathToClient))
                        {
                            Process.Start(pathToClient);
                        }
                    }catch(Exception ex)
                    {
                        Logger.InfoFormat("Error starting Alrora.Client application {0}", ex.GetExceptionChain());
                    }
                }
                BaseVm.IsCloseRequested = true;
                BaseVm.CloseWizardWithoutDialog("Configuration Finished", 0);
                return (TabVmBase)null;
            });
        }

        /// <summary>
        /// Gets the UI for the current tab
        /// </summary>
        public override UserControl TabUI
        {
            // Created on first access and reused afterwards, so the UI keeps the same instance for
            // this view model.
            get { return m_InstallComplete ?? (m_InstallComplete = new InstallFinishedUI(this)); }
        }

        public string SummaryText
        {
            get
            {
                var message = new StringBuilder();
                // The as-cast yields null when the previous tab is of another type, which leaves
                // the builder empty and produces the success text.
                var installTasks = PrevTab as InstallTasksVM;

                if (installTasks != null)
                {
                    foreach (var task in installTasks.InstallTasks)
                    {
                        if (!string.IsNullOrEmpty(task.Error))
                        {
                            // For a task "Copy" with error "Denied", this appends
                            // "Copy:------------------", a newline, "Denied", a newline, then
                            // AppendLine's own line terminator.
                            message.AppendLine(task.Task + ":------------------\n" + task.Error + "\n");
                        }
                    }
                }

                if (message.Length == 0)
                {
                    message.Append("Installation was successful. Press Next to continue.");
                }
                else
                {
                    // The warning header is put in front only when at least one task error was
                    // appended.
                    message.Insert(0, "Installation completed with warnings. Manual configuration may be required. Press Next to continue.\n\n");

                }

                return message.ToString();

            }
        }

        public bool LaunchClientOnExit
        {
            get { return m_LaunchClientOnExit; }
            // Notification is raised only on a real change, so setting the same value again is
            // silent.
            set { if (m_LaunchClientOnExit != value) { m_LaunchClientOnExit = value; RaisePropertyChanged("LaunchClientOnExit"); } }
        }
    }
}

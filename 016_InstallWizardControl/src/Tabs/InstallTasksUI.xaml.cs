namespace InstallWizardControl.Tabs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Alrora.Core;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Defines the install tasks ui
    /// </summary>
    public partial class InstallTasksUI : UserControl
    {
        /// <summary>
        /// Reference to the view model.
        /// </summary>
        private InstallTasksVM m_Vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallTasksUI"/> class.
        /// </summary>
        /// <param name="vm">The view model.</param>
        public InstallTasksUI(InstallTasksVM vm)
        {
            InitializeComponent();
            DataContext = vm;
            m_Vm = vm;
            Loaded += (o, e) => {
                                    // The install tasks are built each time the view loads, not in
                                    // the constructor. Moving back to this page and returning to
                                    // it triggers the build again.
                                    vm.CreateInstallTasks(); };
        }

        /// <summary>
        /// Show warning in a dialog.
        /// </summary>
        private void ShowErrorContentDialog(object sender, MouseButtonEventArgs e)
        {
            var txt = sender as TextBlock;
            if (txt != null)
            {
                // Empty or blank error text shows no dialog, so clicking a text block with no
                // error does nothing.
                if (!string.IsNullOrWhiteSpace(txt.Text))
                {
                    MessageDialog.Show(txt.Text, "Configuration Error", true, MessageDialogStyle.Ok);
                }
            }
        }

        /// <summary>
        /// Opens the log file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ViewLog(object sender, RoutedEventArgs e)
        {
            if (m_Vm != null)
            {
                m_Vm.BaseVm.ShowLogFile();
            }
        }
    }
}

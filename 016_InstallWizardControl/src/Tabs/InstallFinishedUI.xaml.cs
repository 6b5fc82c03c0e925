namespace InstallWizardControl.Tabs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Defines the install finished ui
    /// </summary>
    public partial class InstallFinishedUI : UserControl
    {
        /// <summary>
        /// Reference to the view model.
        /// </summary>
        private readonly InstallFinishedVM m_Vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallFinishedUI"/> class.
        /// </summary>
        /// <param name="vm">The view model.</param>
        public InstallFinishedUI(InstallFinishedVM vm)
        {
            InitializeComponent();
            DataContext = vm;
            m_Vm = vm;
            Loaded += (o, e) => {
                                    // When this page appears, commands whose enabled state is
                                    // driven by the view model are requeried, so the finish
                                    // buttons reflect the completed install without waiting for
                                    // user input.
                                    CommandManager.InvalidateRequerySuggested(); };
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
                // The null check guards against a handler firing before the view model has been
                // assigned.
                m_Vm.BaseVm.ShowLogFile();
            }
        }
    }
}

namespace InstallWizardControl.Tabs
{
    using System.Windows.Controls;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Manages the interaction logic for ExternalAlroraUI.xaml
    /// </summary>
    public partial class ExternalAlroraUI
    {
        /// <summary>
        /// The view model for the UI
        /// </summary>
        private readonly ExternalAlroraVM m_Vm;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalAlroraUI"/> class.
        /// </summary>
        /// <param name="vm">
        /// The view model for the UI
        /// </param>
        public ExternalAlroraUI(ExternalAlroraVM vm)
        {
            this.InitializeComponent();
            // The view model is kept both as the binding source and as a field, so code-behind
            // handlers can reach it.
            this.DataContext = this.m_Vm = vm;
        }
    }
}

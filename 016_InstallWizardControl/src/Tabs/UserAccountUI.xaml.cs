namespace InstallWizardControl.Tabs
{
    using System.Windows.Controls;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Interaction logic for UserAccountUI.xaml
    /// </summary>
    public partial class UserAccountUI : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserAccountUI"/> class.
        /// </summary>
        /// <param name="vm">The view model.</param>
        public UserAccountUI(UserAccountVM vm)
        {
            InitializeComponent();
            // Binds the view to its view model, which supplies the account list, the reset
            // commands and the service account.
            DataContext = vm;
        }
    }
}

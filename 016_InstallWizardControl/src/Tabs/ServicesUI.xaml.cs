/*
 * Hosts the services tab: it builds its XAML content and binds it to the given view model, with no
 * further code-behind logic.
 */
namespace InstallWizardControl.Tabs
{
    using System.Windows.Controls;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Interaction logic for ServicesUI.xaml
    /// </summary>
    public partial class ServicesUI : UserControl
    {
        public ServicesUI(ServicesVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}

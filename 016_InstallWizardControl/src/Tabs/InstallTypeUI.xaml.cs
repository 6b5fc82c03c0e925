namespace InstallWizardControl.Tabs
{
    using System.Windows.Controls;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Interaction logic for InstallTypeUI.xaml
    /// </summary>
    public partial class InstallTypeUI : UserControl
    {
        public InstallTypeUI(InstallTypeVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}

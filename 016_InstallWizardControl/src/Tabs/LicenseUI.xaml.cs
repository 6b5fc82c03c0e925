namespace InstallWizardControl.Tabs
{
    using System.Windows.Controls;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Interaction logic for LicenseUI.xaml
    /// </summary>
    public partial class LicenseUI : UserControl
    {
        public LicenseUI(LicenseVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}

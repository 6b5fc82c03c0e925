/*
 * Hosts the clustering tab's XAML view and binds it to the view model supplied by the caller.
 */
using System.Windows.Controls;
using InstallWizardControl.ViewModels;

namespace InstallWizardControl.Tabs {
    public partial class AlroraClusteringUI : UserControl {
        public AlroraClusteringUI (AlroraClusteringVM vm) {
            InitializeComponent ();
            DataContext = vm;
        }
    }
}

/*
 * Binds the target-database selection view to the DatabaseTypeVM supplied by the caller, which
 * provides its commands and state.
 */
using System.Windows.Controls;
using InstallWizardControl.ViewModels;

namespace InstallWizardControl.Tabs {
    /// <summary>
    ///     Interaction logic for DatabaseTypeUI.xaml
    /// </summary>
    public partial class DatabaseTypeUI : UserControl {
        public DatabaseTypeUI (DatabaseTypeVM vm) {
            InitializeComponent ();
            DataContext = vm;
        }
    }
}

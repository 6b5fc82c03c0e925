namespace InstallWizardControl.Tabs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using InstallWizardControl.ViewModels;

    /// <summary>
    /// Interaction logic for AlroraDatabaseConnectionUI.xaml
    /// </summary>
    public partial class AlroraDatabaseConnectionUI : UserControl
    {
        /// <summary>
        /// Private reference to the view model.
        /// </summary>
        private AlroraDatabaseConnectionVM m_Vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlroraDatabaseConnectionUI"/> class.
        /// </summary>
        /// <param name="vm">The view model.</param>
        public AlroraDatabaseConnectionUI(AlroraDatabaseConnectionVM vm)
        {
            InitializeComponent();
            DataContext = vm;
            m_Vm = vm;
            // PasswordBox cannot be data-bound, so the stored password is pushed in by hand once
            // the view loads. This also raises the change handler, which writes the same value
            // back.
            Loaded += (o, e) => {
                                  ElevatedPassword.Password = vm.Configuration.InstallAccount.PlainTextPassword; };
        
        }

        /// <summary>
        /// Occurs when the password has changed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void ElevatedUserPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_Vm != null)
            {
                // Copies each edit into the configuration, because the password box has no binding
                // to do this.
                m_Vm.Configuration.InstallAccount.SetPassword(ElevatedPassword.Password);
            }
        }

        /// <summary>
        /// Occurs when the sql instance drop down list is opened
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void SqlServersListOpened(object sender, EventArgs e)
        {
            if (m_Vm != null)
            {
                var combo = sender as ComboBox;
                if (combo != null)
                {
                    // The instance search runs only while the list is empty, so opening the
                    // drop-down again does not repeat the search.
                    if (combo.Items.Count == 0)
                    {
                        m_Vm.GetSqlInstances();
                    }
                }
            }
        }
    }
}

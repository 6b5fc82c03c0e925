/*
 * Collects a password in a dialog that binds to itself. Every PasswordChanged copies the box's
 * text into Password, and SaveCommand sets DialogResult true only when that text is not null,
 * empty or whitespace. Focus moves to the password box after the window loads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for InputPasswordDialog.xaml
    /// </summary>
    public partial class InputPasswordDialog
    {
        RelayCommand m_SaveCommand;

        public InputPasswordDialog()
        {
            InitializeComponent();
            DataContext = this;
            Loaded += (o, e) =>
            {
                // Focus is deferred through DispatchAsync so it runs after the Loaded handling
                // completes.
                DispatchAsync(() =>
                {
                    password.Focus();
                });
            };

            password.PasswordChanged += (o, e) =>
            {
                Password = password.Password;
            };
        }

        public string Password { get; private set; }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                // The command is created lazily once; its CanExecute reads Password, the copy kept
                // up to date by the PasswordChanged handler.
                return m_SaveCommand ?? (m_SaveCommand = new RelayCommand(
                    delegate { DialogResult = true; },
                    delegate { return !string.IsNullOrWhiteSpace(Password); }
                ));
            }
        }
        #endregion //Commands
    }
}

/*
 * Collects a password in a modal WPF window. The PasswordBox text is copied into Password on every
 * change, and SaveCommand is enabled only while that copy is not blank. Running SaveCommand sets
 * DialogResult to true, while the other button closes the window without setting one.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using System.Windows.Markup;



using Alrora.Core;

namespace Alrora.Device
{
    public partial class InputPasswordDialog : WindowBase
    {
        public InputPasswordDialog()
        {
            this.InitializeComponent();

            // Bindings in the XAML resolve against this window, which is how the view reaches
            // SaveCommand.
            this.DataContext = this;

            this.Loaded += (e, i) =>
            {
                this.DispatchAsync(() =>
                {
                    password.Focus();
                });
            };
            
            // PasswordBox.Password is not a dependency property, so it is mirrored into Password
            // here by hand.
            this.password.PasswordChanged += (e, i) =>
            {
                Password = password.Password;
            };
        }

        private RelayCommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new RelayCommand(e =>
                {
                    this.DialogResult = true;
                }, e =>
                {
                    return string.IsNullOrWhiteSpace(Password) == false;
                }));
            }
        }

        public string Password { get; private set; }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

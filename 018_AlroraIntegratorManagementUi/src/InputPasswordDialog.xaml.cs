/*
 * Shows a password box prefilled with a random suggestion and checks five strength rules as the
 * text changes. Each change copies the text into Password, recomputes the flags and raises change
 * notifications so bound indicators refresh. SetPasswordCommand can execute only while all five
 * flags are true. The flags start false and are set only by the change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Integrator.ManagementUi
{
    /// <summary>
    /// Interaction logic for InputPasswordDialog.xaml
    /// </summary>
    public partial class InputPasswordDialog : WindowBase
    {
	    private RelayCommand m_SetPasswordCommand;

	    public InputPasswordDialog()
        {
            InitializeComponent();
            PwBox.Text = GeneratePassword();

            // The selection is queued on the dispatcher so it runs after the constructor has
            // finished, not inline during setup.
            Dispatcher.BeginInvoke((Action) (() =>
            {
                PwBox.SelectAll();
            }));

            DataContext = this;
        }

	    public string Password { get; private set; }

	    private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
	    {
		    Password = PwBox.Text;
		    // A generated suggestion is 12 characters, so it always passes this rule.
		    IsLengthValid = Password.Length >= 8;
		    IsLowerValid = Password.Any(char.IsLower);
		    IsUpperValid = Password.Any(char.IsUpper);
		    IsNumberValid = Password.Any(char.IsNumber);
			// These are the symbols that would cause symbol characters detection to fail.
		    IsSymbolValid = Password.Any(c => char.IsSymbol(c) || m_Symbols.Contains(c));

		    RaisePropertyChanged("IsLengthValid");
		    RaisePropertyChanged("IsLowerValid");
		    RaisePropertyChanged("IsUpperValid");
		    RaisePropertyChanged("IsNumberValid");
		    RaisePropertyChanged("IsSymbolValid");
	    }

	    public ICommand SetPasswordCommand
		{
			get
			{
				// The command is created once on first read and then reused. Its execute check
				// re-reads the five flags each time.
				return m_SetPasswordCommand ?? (m_SetPasswordCommand = new RelayCommand(
					p =>
					{
						DialogResult = true;
					}, p => IsLengthValid && IsLowerValid && IsUpperValid && IsNumberValid && IsSymbolValid
				));
			} 
		}

		/// <summary>
		/// This click handler closes with a true result without checking the strength flags.
		/// </summary>
		private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
	    {
		    DialogResult = true;
		    Close();
	    }

	    public bool IsLengthValid { get; private set; }

	    public bool IsLowerValid { get; private set; }

	    public bool IsUpperValid { get; private set; }

	    public bool IsNumberValid { get; private set; }

	    public bool IsSymbolValid { get; private set; }

	    private string GeneratePassword()
	    {
		    RandomNumberGenerator rng = new RNGCryptoServiceProvider();
		    var buffer = new byte[8];
		    rng.GetBytes(buffer);
		    // 8 bytes encode to 12 Base64 characters ending in one '='. Because '=' counts as a
		    // symbol, the symbol rule always holds for a suggestion, while the case and digit
		    // rules depend on the random bytes.
		    return Convert.ToBase64String(buffer);
	    }

		private readonly List<char> m_Symbols = new List<char> { '!', '@', '#', '$', '%', '^', '&', '*', '~', '`', '+', '=', ',', '.', '[', ']', '<', '>', ';', ':', '{', '}', '/', '\\' , '|' , '-' , '_' , '"' , '?' };
    }
}

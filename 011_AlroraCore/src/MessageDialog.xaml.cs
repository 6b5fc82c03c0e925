using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace Alrora.Core
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : Window
    {
        #region Image Variable Declarations
        /// <summary>
        /// These are static so that the static SetButtons can read them. Every constructor reloads
        /// all three, and every dialog shares the last loaded images.
        /// </summary>
        private static BitmapSource _imgWarningSource;
        private static BitmapSource _imgInfoSource;
        private static BitmapSource _imgWarningrsource;
        #endregion

        public MessageDialog()
        {
            InitializeComponent();

            // A load failure is swallowed. The failing field and any loaded after it in this call
            // are not updated, and a null Source shows no icon.
            try
            {
                _imgWarningSource = new BitmapImage(new Uri(@"pack://application:,,,/Alrora.Core;component/Images/warningdialog.png", UriKind.RelativeOrAbsolute));
                _imgInfoSource = new BitmapImage(new Uri(@"pack://application:,,,/Alrora.Core;component/Images/infodialog.png", UriKind.RelativeOrAbsolute));
                _imgWarningrsource = new BitmapImage(new Uri(@"pack://application:,,,/Alrora.Core;component/Images/yesnodialog.png", UriKind.RelativeOrAbsolute));
            }
            catch
            {
            }

            //Make sure the dialog gets closed with ESC or CTRL+S
            this.KeyDown += FlexibleMessageBox_KeyDown;

            // An owner is looked up only when a WPF application object exists. SetOwner falls back
            // to MainWindow if this lookup gives null.
            if (Application.Current != null)
            {
                var window = WPFHelpers.GetWindowOwner(this);
                SetOwner(window);
            }

            // This local is shared by both handlers. Loaded saves the app-wide override cursor,
            // such as a wait cursor, and clears it so the dialog shows the normal pointer. Closing
            // puts the saved cursor back.
            Cursor _cursor = null;

            this.Loaded += (s, e) =>
            {
                _cursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
            };

            this.Closing += (s, e) =>
            {
                Mouse.OverrideCursor = _cursor;
            };
        }

            /// <summary>
            /// Called from the constructor and again by Show with the caller's owner, so a null
            /// owner resolves to MainWindow again. If something throws, the settings already
            /// applied stay in place.
            /// </summary>
            public void SetOwner(Window owner)
            {
                try
                {
                    //Fall back to the main window if the owner is not set
                    if (owner == null)
                    {
                        if (Application.Current == null)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            return;
                        }

                        owner = Application.Current.MainWindow;
                    }

                    // WPF throws when a window is set as its own owner. MainWindow can be this
                    // dialog when it is the first window the application creates.
                    if (!ReferenceEquals(owner, this))
                        Owner = owner;
                    WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    //Make sure that dialog is not bigger than owner (messes up the centering)
                    if (Owner != null)
                    {
                        this.MaxHeight = Owner.ActualHeight;
                        this.MaxWidth = Owner.ActualWidth;
                    }
                    else
                    {
                        // With no owner there is no size to cap to, so only the width is limited,
                        // which makes long messages wrap.
                        this.MaxWidth = 600;
                    }
                }
                catch
                {
                }
            }


        /// <summary>
        /// These overloads pass "OK" as the button text, so the first button's label comes from the
        /// style.
        /// </summary>
        public static bool? Show(string message, string title, bool asError,
                             MessageDialogStyle style = MessageDialogStyle.Ok,
                             bool isModal = true)
        {
            return Show(null, message, title, asError, "OK", style, isModal);
        }

        public static bool? Show(Window owner, string message, string title, bool asError, 
                             MessageDialogStyle style = MessageDialogStyle.Ok,
                             bool isModal = true)
        {
            return Show(owner, message, title, asError, "OK", style, isModal);
        }



        public static bool? Show(string message, string title, bool asError, 
                             string buttonText = "OK",
                             MessageDialogStyle style = MessageDialogStyle.Ok,
                             bool isModel = true)
         {
            return Show(null, message, title, asError, buttonText, style, isModel);
         }


        /// <summary>
        /// Displays the message dialog.
        /// </summary>
        /// <param name="owner">Owner window.</param>
        /// <param name="asError">Defines an image icon</param>
        /// <param name="message">Message.</param>
        /// <param name="title">Title Bar Text.</param>
        /// <param name="buttonText">Text of OK Button</param>
        /// <param name="style">Style of Dialog</param>
        /// <param name="isModel">determine if the dialog is model or not</param>
        /// <returns>True when Ok has been pressed otherwise false.</returns>
        public static bool? Show(Window owner, string message, string title, bool asError, 
                             string buttonText = "OK",
                             MessageDialogStyle style = MessageDialogStyle.Ok,
                             bool isModel = true)
        {
            var dlg = new MessageDialog();
            dlg.SetOwner(owner);
            dlg.DialogMessage.Text = message;
            dlg.Title = title;
            SetButtons(dlg, style, asError);
            // Must run after SetButtons, which sets OkButton.Content. Passing "OK" keeps a style
            // label such as "Yes" or "Continue".
            if (buttonText != "OK")
                dlg.OkButton.Content = buttonText;

            // Modal returns true only when the first button or Ctrl+S closed the dialog. Cancel,
            // Esc or the close box gives false.
            if (isModel)
                return dlg.ShowDialog();

            // A non-modal dialog returns true at once, whichever button is pressed later.
            dlg.Show();
            return true;
        }

        /// <summary>
        /// Shows a modal dialog with a formatted message.
        /// </summary>
        /// <param name="asError">Shows an icon based on whether an error or not.</param>
        /// <param name="style">Buttons shown by the dialog</param>
        /// <param name="message">Message text</param>
        /// <param name="title">Title bar text</param>
        /// <param name="args">The parameters to the format message</param>
        /// <returns>True when the first button has been pressed</returns>
        public static bool? ShowFormat(string title, bool asError,
                                         MessageDialogStyle style = MessageDialogStyle.Ok,
                                         string message = "", params object[] args)
        {
            // The owner here comes only from the constructor's lookup. string.Format throws when
            // placeholders and args don't match, for example "{1}" with one arg.
            var dlg = new MessageDialog();
            dlg.DialogMessage.Text = string.Format(message, args);
            dlg.Title = title;
            SetButtons(dlg, style, asError);

            return dlg.ShowDialog();
        }

        /// <summary>
        /// Show a formatted message dialog, adding an owner window
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="asError">whether is shows an icon of an error type</param>
        /// <param name="style">Buttons shown by the dialog</param>
        /// <param name="owner">the owner window</param>
        /// <param name="message">format text</param>
        /// <param name="args">the format parameters</param>
        public static bool? ShowFormat(string title, bool asError, 
                                       MessageDialogStyle style = MessageDialogStyle.Ok, 
                                       Window owner = null, string message = "", params object[] args)
        {
            var dlg = new MessageDialog();
            dlg.SetOwner(owner);
            dlg.DialogMessage.Text = string.Format(message, args);
            dlg.Title = title;
            SetButtons(dlg, style, asError);

            return dlg.ShowDialog();
        }

        /// <summary>
        /// Displays a message dialog with an error image based on the
        /// exception error chain. 
        /// </summary>
        public static void ShowGenericExceptionDialog(Exception ex)
        {
            var message = ex.GetExceptionChain(false);

            // This binds to the overload without an owner. The chain is passed as a format
            // argument, so braces inside it are not parsed as placeholders.
            ShowFormat("Operation Failed", true, MessageDialogStyle.Ok,
                       "Operation Failed: {0}", message);
        }
        
        /// <summary>
        /// Sets the button labels, the Cancel visibility and the icon. asError always selects the
        /// warning icon. A style not listed leaves the XAML defaults: an "OK" button, Cancel
        /// collapsed, no image.
        /// </summary>
        private static void SetButtons(MessageDialog This, MessageDialogStyle styleParam, bool asError)
        {
            switch (styleParam)
            {
                case MessageDialogStyle.Ok:
                    
                    // --- Only the OK button is shown.
                    This.OkButton.Content = "OK";
                    This.CancelButton.Visibility = Visibility.Collapsed;
                    This.DialogImage.Source = asError ? _imgWarningSource : _imgInfoSource;
                    break;

                case MessageDialogStyle.OkCancel:
                    
                    // --- Create an additional Cancel button.
                    This.OkButton.Content = "OK";
                    This.CancelButton.Content = "Cancel";
                    This.CancelButton.Visibility = Visibility.Visible;

                    This.DialogImage.Source = asError ? _imgWarningSource : _imgInfoSource;

                    break;

                case MessageDialogStyle.YesNo:

                    // --- Create an additional No button.
                    This.OkButton.Content = "Yes";
                    This.CancelButton.Content = "No";
                    This.CancelButton.Visibility = Visibility.Visible;
                    // With no error, YesNo and ContinueCancel use the third image, while Ok and
                    // OkCancel use the info image.
                    This.DialogImage.Source = asError ? _imgWarningSource : _imgWarningrsource;
                    break;

                case MessageDialogStyle.ContinueCancel:
                   
                    // --- Create an additional Cancel button.
                    This.OkButton.Content = "Continue";
                    This.CancelButton.Content = "Cancel";
                    This.CancelButton.Visibility = Visibility.Visible;
                    This.DialogImage.Source = asError ? _imgWarningSource : _imgWarningrsource;

                    break;
            }
        }

        /// <summary>
        /// Handle key strokes to allow ESC to cancel and CTRL+S to proceed
        /// </summary>
        void FlexibleMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.S:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        // Marked handled so the key press stops routing once the dialog has acted
                        // on it.
                        e.Handled = true;
                        this.OkButton_Click(OkButton, null);
                    }
                    break;
            }
                

            // Esc goes down the Cancel path: the dialog closes without a DialogResult, so
            // ShowDialog returns false.
            if (e.Key == Key.Escape)
                this.OkButton_Click(CancelButton, null);
        }

        /// <summary>
        /// Close method called from both OK and Cancel buttons.
        /// </summary>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The keyboard path passes a null e, so this handler must not read it. Both buttons
            // share this handler, and only OkButton sets a result.
            if (sender.Equals(this.OkButton))
            {
                // Setting DialogResult throws on a window opened with Show(). The modal check plus
                // the catch reduce the non-modal path to a plain Close.
                try
                {
                    // http://stackoverflow.com/questions/2703870/difference-between-show-and-showdialog
                    // -- Controls if the dialog was shown as Modal or not. Modal is what we want here if so 
                    if (ComponentDispatcher.IsThreadModal)
                        this.DialogResult = true;
                }
                catch
                {
                }
            }

            this.Close();
        }

        /// <summary>
        /// These expose named XAML parts, so a dialog built with new can get extra content or
        /// message settings before it is shown.
        /// </summary>
        public ContentControl CustomContentContainer
        {
            get { return CustomContent; }
        }

        public TextBox DialogMessageTextBox
        {
            get { return DialogMessage; }
        }

        /// <summary>
        /// Switches the dialog image to the info icon after the dialog was set up.
        /// </summary>
        public void SetAsInfo()
        {
            // Replaces the icon SetButtons chose, so it must be called after SetButtons.
            this.DialogImage.Source = _imgInfoSource;
        }
    }
}

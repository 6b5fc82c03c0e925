/*
 * Edits a Contact in place in a modal window whose DataContext is the contact itself. Saving only
 * closes the dialog with a true result, so the caller decides what to do with the edited object.
 */
namespace Alrora.Integrator.ManagementUi
{
    using System.Windows;
    using System.Windows.Input;
    using Alrora.Core;
    using Alrora.Integrator.Entity;

    /// <summary>
    ///     Interaction logic for ContactDialog.xaml
    /// </summary>
    public partial class ContactDialog : Window
    {
        private readonly Contact m_Contact;
        private RelayCommand m_SaveCommand;

        public ContactDialog()
        {
            InitializeComponent();
        }

        public ContactDialog(Contact contact) : this()
        {
            DataContext = m_Contact = contact;
        }

        public ICommand SaveCommand
        {
            get
            {
                // The command is created on first access and then reused. It is enabled only while
                // both LastName and EmailAddress hold non-whitespace text.
                return m_SaveCommand ??
                       (m_SaveCommand =
                        new RelayCommand(
                            p =>
                            {
                                // Setting DialogResult on a window shown with ShowDialog closes it
                                // and returns true to the caller.
                                DialogResult = true;
                            },
                            p => !string.IsNullOrWhiteSpace(m_Contact.LastName)
                                  && !string.IsNullOrWhiteSpace(m_Contact.EmailAddress)));
            }
        }
    }
}

/*
 * Backs a WPF window that lists the user-visible install options and shows the command line for
 * the current settings, binding to its own properties.
 */
using System.Linq;
using System.Windows;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Provisioning;
using Alrora.Queue;

namespace InstallWizardControl
{
    /// <summary>
    /// Interaction logic for CommandInfo.xaml
    /// </summary>
    public partial class CommandInfo : Window
    {
        private readonly Alrora.InstallWizard.InstallWizardOptions m_InstallWizardOptions;

        public CommandInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is the window itself, so XAML bindings read CommandOptions and
        /// CurrentCommandString. The command line is captured once here and does not follow later
        /// changes.
        /// </summary>
        public CommandInfo(Alrora.InstallWizard.InstallWizardOptions installWizardOptions)
        :this()
        {
            m_InstallWizardOptions = installWizardOptions;
            CurrentCommandString = installWizardOptions.GetCurrentCommandLine();
            DataContext = this;
        }

        /// <summary>
        /// Relies on the options constructor; after the parameterless one the field is null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Alrora.InstallWizard.CommandLineOption> CommandOptions
        {
            get {return m_InstallWizardOptions.CommandLineOptions.Where(o => o.ShowToUser);}
        }

        public string CurrentCommandString { get; private set; }
    }
}

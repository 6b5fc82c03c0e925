/*
 * Collects a group count, a repository, an application server and an optional channel file for
 * adding groups, plus the AddChannelsOnly flag passed in by the caller. The constructor sets
 * defaults before the XAML loads, and the window is its own DataContext, so bindings read these
 * properties and the change notifications their setters raise. Save closes with DialogResult true;
 * Cancel closes without setting it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share.Entity;
using Microsoft.Win32;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for AddDummyGroupsDialog.xaml
    /// </summary>
    public partial class AddDummyGroupsDialog
    {
        private Repository m_SelectedRepository;
        private ApplicationServer m_SelectedApplicationServer;
        private RelayCommand m_SelectChannelFile;
        private string m_ChannelFile;

        public AddDummyGroupsDialog(bool addChannelsOnly, ServerVm serverVm, Repository repository, ApplicationServer applicationServer)
        {
            AddChannelsOnly = addChannelsOnly;
            ServerVm = serverVm;
            // Defaults to one group.
            NumGroups = 1;
            // A null repository falls back to the first repository of type Queue; with no such
            // repository, SelectedRepository stays null.
            SelectedRepository = repository ?? serverVm.Repositories.FirstOrDefault(r => r.RepositoryType == RepositoryType.Queue);
            // A null server falls back to the first application server, or null when the list is
            // empty.
            SelectedApplicationServer = applicationServer ?? serverVm.ApplicationServers.FirstOrDefault();
            
            // The defaults are already in place when the XAML loads, and DataContext is set to the
            // window right after.
            InitializeComponent();

            DataContext = this;
            // Focus is queued through the dispatcher, so the edit box is focused after loading
            // completes rather than inside the Loaded handler.
            Loaded += (o, e) => Dispatcher.BeginInvoke((System.Action)(() => NumGroupsEditBox.Focus()));
        }

        /// <summary>
        /// Plain auto-property: changes made in code raise no notification, so bound controls won't
        /// refresh from them.
        /// </summary>
        public int NumGroups { get; set; }

        public bool AddChannelsOnly { get; private set; }

        public ServerVm ServerVm { get; private set; }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public Repository SelectedRepository
        {
            get { return m_SelectedRepository; }
            set
            {
                // Notifies only on an actual change, so re-selecting the same repository raises
                // nothing.
                if (m_SelectedRepository != value)
                {
                    m_SelectedRepository = value;
                    RaisePropertyChanged("SelectedRepository");
                }
            }
        }

        public ApplicationServer SelectedApplicationServer
        {
            get { return m_SelectedApplicationServer; }
            set
            {
                if (m_SelectedApplicationServer != value)
                {
                    m_SelectedApplicationServer = value;
                    RaisePropertyChanged("SelectedApplicationServer");
                }
            }
        }

        public ICommand SelectChannelFile
        {
            // Created once on first access and always executable.
            get { return m_SelectChannelFile ?? (m_SelectChannelFile = new RelayCommand(p => SelectFile(), p => true)); }
        }

        private void SelectFile()
        {
            try
            {
                var fileDialog = new OpenFileDialog
                {
                    CheckFileExists = true,
                    Filter = "Channel File (*.eldetor)|*.eldetor",
                    Title = "Select a channel file containing channels to add to each dummy group",
                    Multiselect = false
                };

                var result = fileDialog.ShowDialog();
                // Cancelling the file dialog, which gives false or null, leaves ChannelFile
                // unchanged.
                if (result != true)
                    return;

                ChannelFile = fileDialog.FileName;
            }
            catch (System.Exception ex)
            {
                // A failure while showing the dialog is reported to the user and does not
                // propagate out of the command.
                DisplayErrorDialog(ex);
            }
        }

        public string ChannelFile
        {
            get { return m_ChannelFile; }
            set
            {
                if (m_ChannelFile != value)
                {
                    m_ChannelFile = value;
                    RaisePropertyChanged("ChannelFile");
                }
            }
        }
    }
}

/*
 * Shows an About window for a server, deriving the client and server version strings from the
 * server's diagnostic text. The constructor that takes a ServerVm fetches that text once, stores
 * it in DiagnosticInfo and then calls ExtractVersions, which fills ClientVersion and
 * ServerVersion; each setter raises a change notification only when the value actually changes.
 * Two lazily built commands either start the shell on a web address or write the embedded license
 * text to a temporary file and open it, reporting any failure through an error dialog.
 */
using Alrora.Core;
using Alrora.Share.Logger;
using System;
using System.Windows.Input;
using Alrora.Share;
using Alrora.Client.Properties;
using System.IO;
using System.Diagnostics;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml.
    /// </summary>
    public partial class AboutDialog : WindowBase
    {
        #region Constructors

        public AboutDialog()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DataContext to the window itself lets the XAML bind directly to DiagnosticInfo,
        /// ClientVersion and ServerVersion declared below.
        /// </summary>
        public AboutDialog(ServerVm serverVm)
            : this()
        {
            m_ServerVm = serverVm;
            DataContext = this;

            DiagnosticInfo = m_ServerVm.GetServerDiagnosticsInfo(false);
            ExtractVersions();
        }

        #endregion // Constructors

        #region Properties \ Fields

        /// <summary>
        /// Get the server view model.
        /// </summary>
        public ServerVm ServerVm
        {
            get { return m_ServerVm; }
        }

        /// <summary>
        /// Gets \ sets the Diagnostic text.
        /// </summary>
        public string DiagnosticInfo
        {
            get { return m_DiagnosticInfo; }
            set
            {
                if (m_DiagnosticInfo != value)
                {
                    m_DiagnosticInfo = value;
                    RaisePropertyChanged(nameof(DiagnosticInfo));
                }
            }
        }

        void ExtractVersions()
        {
            try
            {
                // The text is split on '\n' only, so any '\r' stays on each piece and is removed
                // by the Trim calls below.
                var diagnostics = DiagnosticInfo.Split('\n');

                // At least four lines are needed because the server version is read from the
                // fourth; with fewer, both versions keep their previous (initially null) values
                // and nothing is logged.
                if (diagnostics.Length > 3)
                {
                    // For a first line "Client Version: 5.1\r" the prefix is removed
                    // case-insensitively and Trim drops the spaces and '\r', giving "5.1".
                    ClientVersion = diagnostics[0].Replace("Client Version:", "", StringComparison.CurrentCultureIgnoreCase).Trim();
                    ServerVersion = diagnostics[3].Replace("Alrora Server Version: ", "", StringComparison.CurrentCultureIgnoreCase).Trim();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the NullReferenceException that Split raises if
                // DiagnosticInfo is null, is logged and both versions are shown as "?".
                Logger.ErrorFormat(5446, "Failed to extract version information from the diagnostic text: {0}", ex.GetExceptionChain(false));
                ClientVersion = ServerVersion = "?";
            }
        }

        public string ClientVersion
        {
            get { return m_ClientVersion; }
            set
            {
                if (m_ClientVersion != value)
                {
                    m_ClientVersion = value;
                    RaisePropertyChanged(nameof(ClientVersion));
                }
            }
        }
        
        public string ServerVersion
        {
            get { return m_ServerVersion; }
            set
            {
                if (m_ServerVersion != value)
                {
                    m_ServerVersion = value;
                    RaisePropertyChanged(nameof(ServerVersion));
                }
            }
        }
        #endregion // Properties \ Fields

        #region Properties \ Comamnds

        /// <summary>
        /// Gets the command used to go online and browse the product website.
        /// </summary>
        public ICommand GoOnlineCommand
        {
            get
            {
                // The command is built on first access and cached in the field, so every binding
                // shares one instance; its can-execute always returns true.
                return m_GoOnlineCommand ?? (m_GoOnlineCommand = new RelayCommand(
                    p =>
                    {
                        Process.Start("http://www.vendor.example");
                    },
                    p =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// Gets the command used to display the BSD licenses.
        /// </summary>
        public ICommand DisplayBSDLicensesCommand
        {
            get
            {
                // Built once and cached like GoOnlineCommand; it is always enabled.
                return m_DisplayBSDLicensesCommand ?? (m_DisplayBSDLicensesCommand = new RelayCommand(
                    p =>
                    {
                        ShowBsdLicenses();
                    },
                    p =>
                    {
                        return true;
                    }));
            }
        }

        void ShowBsdLicenses()
        {
            try
            {
                // A random file name under the temp folder gives each call its own .txt file, and
                // the extension lets the shell choose the program used to open it.
                string filename = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
                File.WriteAllText(filename, Properties.Resources.licenses);

                Process.Start(filename);
            }
            catch (Exception ex)
            {
                // Errors from writing the file or starting the process are shown to the user
                // instead of escaping the command.
                DisplayErrorDialog(ex);
            }
        }

        #endregion // Properties \ Comamnds

        #region Member Variables

        readonly ServerVm m_ServerVm;
        private string m_DiagnosticInfo;
        private string m_ClientVersion;
        private string m_ServerVersion;
        private RelayCommand m_GoOnlineCommand;
        private RelayCommand m_DisplayBSDLicensesCommand;

        #endregion // Member Variables

        #region Static members 

        /// <summary>
        /// One logger, named "AboutDialog", is shared by all instances of the dialog.
        /// </summary>
        static readonly ILogger Logger = LogManager.GetLogger("AboutDialog");

        #endregion // Static members 
    }
}

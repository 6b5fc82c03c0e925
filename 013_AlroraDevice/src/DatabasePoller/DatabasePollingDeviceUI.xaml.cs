using System;
using System.IO;
using System.Diagnostics;
using Alrora.Core;
using Alrora.Share;
using System.Text;
using ActiproSoftware.Text.Implementation;

namespace Alrora.Device.DatabasePoller {
    /// <summary>Displays configuration options for a Database Polling Device.</summary>
    public partial class DatabasePollingDeviceUI : UserControlBase, IEmbeddedHelpFile {
        private readonly DatabasePollingDeviceViewModel _vm;
        
        /// <summary>Constructor</summary>
        public DatabasePollingDeviceUI ( DatabasePollingDeviceConfiguration config, IDeviceUIParams deviceUIParams ) {
            InitializeComponent ();
            // The view model must exist before the editors are set up, because the editors'
            // documents are bound through this DataContext.
            DataContext = _vm = new DatabasePollingDeviceViewModel ( config, deviceUIParams );
            SetupPollSqlEditor ();
        }

        /// <summary>
        /// Loads one syntax definition from the resources and assigns the same language instance to
        /// both editors.
        /// </summary>
        private void SetupPollSqlEditor () {
            try {
                var loader = new SyntaxLanguageDefinitionSerializer ();
                var stream = new MemoryStream ( Encoding.UTF8.GetBytes( Properties.Resources.esh ) );
                var syntax = loader.LoadFromStream ( stream );
                QueryEditor.Document.Language = PostProcessEditor.Document.Language = syntax;
            } catch { }
        }

        #region IEmbeddedHelpFile Members

        /// <summary>Gets the embedded help file as a stream. Returns null if no file is available.</summary>
        public virtual Stream GetHelpFile () {
            // There is no embedded help, so the help viewer falls back to FileName.
            return null;
        }

        /// <summary>Gets a valid file name of the help file. This can be a file or a Uri.</summary>
        public virtual string FileName {
            get { return "http://help.vendor.example/devices/databasepolling/"; }
        }

        /// <summary>Gets a topic which will be selected when the help page opens.</summary>
        public string Keyword {
            get { return string.Empty; }
        }

        /// <summary>Gets or sets the root Alrora folder.</summary>
        public string CachePath {
            get { return _cache; }
            set { _cache = value; }
        }
        private string _cache;

        #endregion

        private void Cron_Click (object sender, System.Windows.RoutedEventArgs e) {
            Process.Start(@"http://www.cronmaker.com/");
        }
    }
}

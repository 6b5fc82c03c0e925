/*
 * Lets the user edit a PostgreSQL (Npgsql) connection in a WPF control whose bindings point at its
 * own properties. Each property maps to one connection-string key held by the IProviderViewHost
 * passed to Initialize. Getters read the host on every access and cache the result in a field.
 * Setters compare with that cache, raise a change notification and push the new value back to the
 * host. The password is synced by hand through PasswordBox events, and Initialize must run before
 * Refresh or any setter because both use the host without a null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Core.GenericDatabaseConnection
{
    /// <summary>
    /// Interaction logic for NpgsqlView.xaml
    /// </summary>
    public partial class NpgsqlView :  UserControlBase,
        IProviderStandardView
    {
        #region Class Object Memebers

        private IProviderViewHost host = null;
        private string server = null;
        private string database = null;
        /// <summary>
        /// This default only matters if the Port setter runs before any get; once a host is
        /// attached, each get replaces it with the host's value.
        /// </summary>
        private string port = "5432";
        private string user = null;
        private bool integratedSecurity = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public NpgsqlView()
        {
            this.InitializeComponent();
            // Makes the control its own binding source, so the XAML bindings resolve against the
            // properties below.
            this.DataContext = this;
        }

        #endregion

        #region IProviderStandardView Members

        /// <summary>
        /// IProviderStandardView Initialize
        /// </summary>
        /// <param name="host">IProviderViewHost host</param>
        public void Initialize(IProviderViewHost host)
        {
            this.host = host;
            // The box is filled before the handler is attached, so this first assignment is not
            // echoed back to the host. PasswordBox.Password is not a dependency property, which is
            // why an event handler is used instead of a binding.
            this.PasswordBox.Password = host.GetBuilderValue("Password");
            this.PasswordBox.PasswordChanged += new RoutedEventHandler(delegate
            {
                host.SetBuilderValue("Password", PasswordBox.Password);
            });

            // An empty property name tells bindings that every property changed, so they re-read
            // the getters, which now query the host instead of returning empty.
            this.RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// IProviderStandardView Refresh
        /// </summary>
        public void Refresh()
        {
            this.RaisePropertyChanged(string.Empty);
            string password = host.GetBuilderValue("Password");
            // Assigning Password raises PasswordChanged, which would write the same value straight
            // back to the host; returning early on equal values avoids that.
            if (password == this.PasswordBox.Password) return;
            this.PasswordBox.Password = password;
        }

        /// <summary>
        /// Gets the server name.
        /// </summary>
        public string Server
        {
            get
            {
                // Before Initialize the view shows empty fields rather than reading from a null
                // host.
                if (host == null) return string.Empty;
                this.server = host.GetBuilderValue("Server");
                return this.server;
            }
            set
            {
                // Compares with the value cached by the last get, so the notification and the host
                // write happen only on a real change; the host must already be set.
                if (this.server != value)
                {
                    this.server = value;
                    this.RaisePropertyChanged("Server");
                    host.SetBuilderValue("Server", value);
                }
            }
        }

        /// <summary>
        /// Gets the database name.
        /// </summary>
        public string Database
        {
            get
            {
                if (host == null) return string.Empty;
                this.database = host.GetBuilderValue("Database");
                return this.database;
            }
            set
            {
                if (this.database != value)
                {
                    this.database = value;
                    this.RaisePropertyChanged("Database");
                    host.SetBuilderValue("Database", value);
                }
            }
        }

        /// <summary>
        /// Port
        /// </summary>
        public string Port
        {
            get
            {
                if (host == null) return string.Empty;
                this.port = host.GetBuilderValue("Port");
                return this.port;
            }
            set
            {
                if (this.port != value)
                {
                    this.port = value;
                    this.RaisePropertyChanged("Port");
                    host.SetBuilderValue("Port", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string User
        {
            get
            {
                if (host == null) return string.Empty;
                this.user = host.GetBuilderValue("User ID");
                return this.user;
            }
            set
            {
                if (this.user != value)
                {
                    this.user = value;
                    this.RaisePropertyChanged("User");
                    host.SetBuilderValue("User ID", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the integrated security.
        /// </summary>
        public bool IntegratedSecurity
        {
            get
            {
                if (host == null) return false;
                // TryParse accepts "True" or "false" in any letter case and yields false for
                // anything else, so a missing, empty or "yes" value reads as unchecked.
                bool.TryParse(host.GetBuilderValue("Integrated Security"),
                    out this.integratedSecurity);
                return this.integratedSecurity;
            }
            set
            {
                if (this.integratedSecurity != value)
                {
                    this.integratedSecurity = value;
                    this.RaisePropertyChanged("IntegratedSecurity");
                    // Stored as bool.ToString(), which gives "True" or "False", and the getter
                    // parses that back.
                    host.SetBuilderValue("Integrated Security",
                        value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public string ProviderName
        {
            get { return "Npgsql"; }
        }

        /// <summary>
        /// Gets the user interface.
        /// </summary>
        public FrameworkElement Ui
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the connection-string help URI.
        /// </summary>
        public string HelpUri
        {
            get { return "https://www.connectionstrings.com/postgresql/"; }
        }

        #endregion
    }
}

/*
 * Lets the user edit a SQL Server connection in a WPF control bound to its own properties. Each
 * property maps to a connection-string key in the IProviderViewHost given to Initialize: server
 * maps to "Data Source" and the database to "Initial Catalog". Getters re-read the host each time
 * and cache the value in a field, and setters compare with that cache before notifying bindings
 * and writing back. The password is synced through PasswordBox events, and Initialize has to come
 * before Refresh or any setter.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Core.GenericDatabaseConnection
{
    /// <summary>
    /// Interaction logic for SqlServerView.xaml
    /// </summary>
    public partial class SqlServerView : UserControlBase,
        IProviderStandardView
    {

        #region Class Object Memebers
       
        private IProviderViewHost host = null;
        private string server = null;
        private string database = null;
        private string user = null;
        private bool integratedSecurity = false; 
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SqlServerView()
        {
            this.InitializeComponent();
            // The control is its own DataContext, so bindings target the properties below.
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
            // The box is filled before the PasswordChanged handler is attached, so this load is
            // not sent back to the host.
            this.PasswordBox.Password = host.GetBuilderValue("Password");
            this.PasswordBox.PasswordChanged += new RoutedEventHandler(delegate
            {
                host.SetBuilderValue("Password", PasswordBox.Password);
            });

            // An empty property name signals that all properties changed, so bindings pull fresh
            // values from the host.
            this.RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// IProviderStandardView Refresh
        /// </summary>
        public void Refresh()
        {
            this.RaisePropertyChanged(string.Empty);
            string password = host.GetBuilderValue("Password");
            // Skipping equal values stops the PasswordChanged handler from writing an unchanged
            // password back.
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
                // Returns empty until a host exists, so bindings evaluated before Initialize do
                // not fail.
                if (host == null) return string.Empty;
                this.server = host.GetBuilderValue("Data Source");
                return this.server;
            }
            set
            {
                // Only a value different from the last one read causes a notification and a host
                // write; the host must be set by this point.
                if (this.server != value)
                {
                    this.server = value;
                    this.RaisePropertyChanged("Server");
                    host.SetBuilderValue("Data Source", value);
                }
            }
        }

        /// <summary>
        /// Gets the database name.
        /// </summary>
        public string InitialCatalog
        {
            get
            {
                if (host == null) return string.Empty;
                // The database value is kept in the database field but is exposed as
                // InitialCatalog and stored under the "Initial Catalog" key.
                this.database = host.GetBuilderValue("Initial Catalog");
                return this.database;
            }
            set
            {
                if (this.database != value)
                {
                    this.database = value;
                    // The raised name must match the property name InitialCatalog, not the field
                    // name, for the binding to update.
                    this.RaisePropertyChanged("InitialCatalog");
                    host.SetBuilderValue("Initial Catalog", value);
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
                this.user = host.GetBuilderValue("User Id");
                return this.user;
            }
            set
            {
                if (this.user != value)
                {
                    this.user = value;
                    this.RaisePropertyChanged("User");
                    host.SetBuilderValue("User Id", value);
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
                // If the stored text is not a boolean, TryParse yields false. For example "True"
                // reads as checked, while "" or "SSPI" reads as unchecked.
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
                    // Written as "True" or "False", which the getter can parse back.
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
            get { return "System.Data.SqlClient"; }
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
            get { return "https://www.connectionstrings.com/sql-server/"; }
        }

        #endregion
    }
}

/*
 * Dialog for editing the elevated connection parameters of a server's configuration database. On
 * construction it loads the current parameters asynchronously from the ServerVm and decrypts the
 * stored password into the password box. On update it tests the entered credentials for the admin
 * role and asks whether to continue if that fails. It then stores them as the administrator
 * account in the enterprise settings configuration, saves that configuration and pushes the
 * parameters back to the ServerVm.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Provisioning;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alrora.Client
{
	/// <summary>
	/// Interaction logic for SetElevatedCredentialDialog.xaml
	/// </summary>
	public partial class SetElevatedCredentialDialog : WindowBase
	{
		private readonly ServerVm m_ServerVm;
		private String m_DatabaseName;
		private String m_Server;
		private String m_User;
		private Boolean m_UseImpersonation;
		private RelayCommand m_UpdateCredentialsCommand;

		public SetElevatedCredentialDialog()
		{
			InitializeComponent();
			DataContext = this;
			Loaded += (o, e) =>
			{
				// Background priority defers the focus call until after the window has finished
				// loading and laying out.
				Dispatcher.BeginInvoke(new Action(() =>
				{
					UserTextBox.Focus();
				}), DispatcherPriority.Background);
			};
		}

		public SetElevatedCredentialDialog(ServerVm server)
			: this()
		{
			m_ServerVm= server;
			SetInitialValues();
		}

		/// <summary>
		/// Runs as async void, so it finishes after the constructor returns, and its exceptions are
		/// caught here rather than reaching the caller.
		/// </summary>
		private async void SetInitialValues()
		{
			try
			{
				var connectionParameters = await m_ServerVm.GetConfigDatabaseElevatedConnectionParametersAsync();

				// Fields are filled only if Server is still blank, so a server name typed before
				// the fetch completes is not overwritten.
				if(String.IsNullOrWhiteSpace(Server))
				{
					DatabaseName = connectionParameters.InitialCatalog;
					Server = connectionParameters.DatabaseServerHost;
					User = connectionParameters.UserName;
					DatabaseServerPassword.Password = Encryption.SymmetricDecryptData(connectionParameters.Password);
				}
			}
			catch(Exception exception)
			{
				// A failure is only logged, leaving the fields empty for manual entry.
				m_ServerVm.Logger.WarnFormat(5550, "Failed to retrieve configuration database connection parameters: {0}", exception.GetExceptionChain());
			}
		}

		public ServerVm ServerVm
		{
			get { return m_ServerVm; }
		}

		public String DatabaseName
		{
			get { return m_DatabaseName; }
			set
			{
				if(m_DatabaseName != value)
				{
					m_DatabaseName = value;
					RaisePropertyChanged("DatabaseName");
				}
			}
		}

		public String Server
		{
			get { return m_Server; }
			set
			{
				if(m_Server != value)
				{
					m_Server = value;
					RaisePropertyChanged("Server");
				}
			}
		}

		public String User
		{
			get{ return m_User; }
			set
			{
				if(m_User != value)
				{
					m_User = value;
					RaisePropertyChanged("User");

					if(!String.IsNullOrWhiteSpace(User))
					{
						// A user name containing a backslash, such as "DOMAIN\name", turns
						// UseImpersonation on, while a plain name such as "sa" turns it off.
						UseImpersonation = User.IndexOfAny(new Char[]{'\\'}) >= 0;
					}
					else
					{
						UseImpersonation = false;
					}
				}
			}
		}

		public Boolean UseImpersonation
		{
			get { return m_UseImpersonation; }
			set
			{
				if(m_UseImpersonation != value)
				{
					m_UseImpersonation = value;
					RaisePropertyChanged("UseImpersonation");
				}
			}
		}

		public System.Windows.Input.ICommand UpdateCredentialsCommand
		{
			get
			{
				return m_UpdateCredentialsCommand
					??
					(
						m_UpdateCredentialsCommand = new RelayCommand
						(
							p =>
							{
								UpdateCredentials();
							},
							p =>
							{
								// As written, the result depends only on User being non-empty.
								return !String.IsNullOrEmpty(User) && (UseImpersonation || !String.IsNullOrEmpty(User));
							}
						)
					);
			}
		}

		public DatabaseConnectionParameters Credentails
		{
			get
			{
				// A new object is built on each read, and it encrypts the current password box
				// text.
				return new DatabaseConnectionParameters()
				{
					InitialCatalog = DatabaseName,
					DatabaseServerHost = Server,
					UserName = User,
					Password = Encryption.SymmetricEncryptData(DatabaseServerPassword.Password)
				};
			}
		}

		private async Task UpdateCredentials()
		{
			try
			{
				var connectionParameters = Credentails;
				DatabaseAccountInfo databaseAccountInfo = null;

				try
				{
					// If the test throws, a Yes/No dialog decides, and only an explicit Yes (true)
					// continues to the save.
					await ServerVm.Proxy.TestDatabaseConnectionWithAdminRoleAsync(connectionParameters);
				}
				catch (Exception exception)
				{
					var result= MessageDialog.ShowFormat("Connection Failed", true, MessageDialogStyle.YesNo, "The connection to '{0}' was not successful. Continue saving?\n{1}", connectionParameters.InitialCatalog, exception.Message);
					if(result != true)
					{
						return;
					}
				}

				databaseAccountInfo= new DatabaseAccountInfo()
				{
					DataSource = connectionParameters.DatabaseServerHost,
					InitialCatalog = connectionParameters.InitialCatalog,
					Account = connectionParameters.UserName,
					Password = connectionParameters.Password
				};

				var enterpriseSettingsConfiguration= await ServerVm.Proxy.GetConfigurationAsync(EnterpriseSettings.EnterpriseSettingsKey, "ELDETOR");

				var configuration= enterpriseSettingsConfiguration;
				var seConfiguration= new Alrora.DataLayer.Configuration<EnterpriseSettings>(enterpriseSettingsConfiguration);
				// Replaces the settings item, keeping the existing GlobalDatabaseUserAccount and
				// setting the administrator account to the entered credentials.
				seConfiguration.Item = new Alrora.Share.Provisioning.EnterpriseSettings()
				{
					GlobalDatabaseUserAccount = seConfiguration.Item.GlobalDatabaseUserAccount,
					GlobalDatabaseAdministratorUserAccount = databaseAccountInfo
				};

				// Saves configuration, which is the same object that was passed into the wrapper
				// above.
				await ServerVm.Proxy.SaveConfigurationAsync(configuration);

				// The ServerVm is updated and the dialog closes only after the save succeeds. On
				// any error the dialog stays open and shows the error.
				ServerVm.SetConfigDatabaseElevatedConnectionParameters(connectionParameters);

				Close();
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		private void Cancel_Click(Object sender, RoutedEventArgs e)
		{
			// Closes without testing or saving anything.
			Close();
		}
	}
}

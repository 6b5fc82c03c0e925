/*
 * Manages the WCF client connection to the hub server and reports its state to the main window
 * view model. EstablishConnectionAsync builds a channel through CreateProxy, then probes it with
 * NoOpAsync in a retry loop, updating the view model's loading text and flags after each attempt.
 * CreateProxy tears down any earlier factory and subscribes the new channel so that a fault
 * rebuilds the proxy and a successful open saves the connection settings. CloseConnection shuts
 * the factory down and cancels any retry delay still pending.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Integrator.Common;
using Alrora.Share.ServiceInterface;
using NLog;
using Alrora.Core;

namespace Alrora.Integrator.ManagementUi
{
	public class ConnectionManager: NotifyBase
	{
		#region private readonly fields
		private readonly MainWindowVm m_MainWindowVm;
		#endregion

		#region private volatile fields
		/// <summary>
		/// Set under the lock at the start of a connection attempt. It is cleared on success, on
		/// giving up at the limit, on credential rejection and on a cancelled wait.
		/// </summary>
		private bool m_IsConnectionEstablishing;
		private readonly object m_LockEstablishConnection = new object();
		#endregion

		#region private fields
		/// <summary>
		/// CloseConnection cancels this to cut short a pending retry delay, then replaces it so
		/// later waits get a fresh token.
		/// </summary>
		private CancellationTokenSource m_CancellationTokenSource = new CancellationTokenSource();
		private ClientConnectionState m_ConnectionState = ClientConnectionState.Disconnected;
		#endregion

		#region constructors
		public ConnectionManager(MainWindowVm mainWindowVm)
		{
			m_MainWindowVm = mainWindowVm;
		}
		
		#endregion

		#region private properties
		private ChannelFactory<IHub> Connection { get; set; }
		#endregion

		#region properties
		public IHub Hub { get; set; }

		#endregion

		#region private methods
		
		
		private void CreateProxy()
		{
			try
			{
				// Abort any existing channels
				if (Connection != null)
				{
					Connection.Abort();
					Connection = null;
				}
			}
			catch
			{
				//Just fail here. We need to create a new channel anyway.
				m_MainWindowVm.Logger.Info("Failed to abort/close an existing WCF channel.");
			}

			// The client expects the server to present the DNS identity given below, so the name
			// in that identity must match the server's.
			NetTcpBinding netTcpBinding = WcfHelpers.CreateNetTcpBinding(SecurityMode.TransportWithMessageCredential, MessageCredentialType.Windows);

			EndpointIdentity serverIdentity1 = EndpointIdentity.CreateDnsIdentity("AlroraV14");

			EndpointAddress endpointAddress = new EndpointAddress(new Uri(m_MainWindowVm.HubConnection.HubUri), serverIdentity1);

			ChannelFactory<IHub> channelFactory = new ChannelFactory<IHub>(netTcpBinding, endpointAddress);
			if (channelFactory == null) throw new Exception("Failed to initialize WCF channel factory.");

			channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
			// Explicit Windows credentials are set only when a password exists. Otherwise the
			// factory keeps its default client credential.
			if (m_MainWindowVm.HubConnection.Password != null)
			 {
				 if (channelFactory.Credentials != null)
					 channelFactory.Credentials.Windows.ClientCredential = new System.Net.NetworkCredential(m_MainWindowVm.HubConnection.DefaultUser, m_MainWindowVm.HubConnection.Password);
			 }

			channelFactory.Open();
			// The channel is not opened here, so its Opened event fires when the first call opens
			// it, usually the NoOpAsync probe.
			Hub = channelFactory.CreateChannel();
			Connection = channelFactory;
			
			ICommunicationObject co = Hub as ICommunicationObject;
			co.Opened += (o, e) => { 
				m_MainWindowVm.SaveHubConnection(); 
			};
			// A faulted channel immediately gets a replacement, which overwrites Hub and
			// Connection.
			co.Faulted += (o, e) => { 
				CreateProxy(); 
			};
		}

		#endregion

		#region public methods
		
		public async Task EstablishConnectionAsync(int connectionAttempts = 100)
		{
			// Only the check-and-set is locked. A second caller returns at once while an attempt
			// is running or once the state is Connected.
			lock (m_LockEstablishConnection)
				if (m_IsConnectionEstablishing || ConnectionState == ClientConnectionState.Connected)
					return;
				else
					m_IsConnectionEstablishing = true;

			ConnectionState = ClientConnectionState.Initializing;

			CreateProxy();

			// Try to connect for up to 5 minutes before giving up.
			for (int i = 1; i <= connectionAttempts; i++)
			{
				int waitMs = 0;
				// Each failed attempt waits 5 s, so attempt 60 is reached after 59 waits of about
				// 295 s. With the default of 100 attempts, this cap ends the loop first.
				if(i >= 60) // Attempt not > 5 minutes
				{
					m_MainWindowVm.LoadingText = string.Format("Unable to establish a connection to {0} for 5 minutes. Please double-check connectivity with the Alrora server and restart.", m_MainWindowVm.HubConnection.HubUri);
					ConnectionState = ClientConnectionState.Disconnected;
					m_IsConnectionEstablishing = false;
					break;
				}
				try
				{
					if (m_MainWindowVm.IsAppClosing)
						break;

					// A no-op call serves as the connectivity probe. The first call that succeeds
					// marks the client connected.
					await Hub.NoOpAsync();
					ConnectionState = ClientConnectionState.Connected;
					m_MainWindowVm.TargetConnectionNotFound = false;
					m_MainWindowVm.IsLoading = false;
					if (m_MainWindowVm.WaitOnSecurityCredentials)
						m_MainWindowVm.WaitOnSecurityCredentials = false;
					m_IsConnectionEstablishing = false;
					break;
				}
				catch (Exception ex)
				{
					m_MainWindowVm.TargetConnectionNotFound = false;
					FaultException faultEx = ex as FaultException;
					// A plain FaultException counts as access denied only when its message matches
					// this exact text.
					bool accessDenied = faultEx != null && faultEx.Message == "[FaultException] Access Denied";
					m_MainWindowVm.IsLoading = true;
					waitMs = 5000;

					// A missing endpoint also sets a flag, which is reset to false at the start of
					// each catch.
					if (ex is EndpointNotFoundException)
					{
						m_MainWindowVm.LoadingText = string.Format("Attempt {0}: No Alrora server found at {1}, retrying in 5s...", i, m_MainWindowVm.HubConnection.HubUri);
						m_MainWindowVm.TargetConnectionNotFound = true;
					}
					else if (ex is CommunicationObjectFaultedException)
					{
						// The channel has been aborted. No additional steps need to be taken by the client. Please try again.
						m_MainWindowVm.LoadingText = string.Format("Attempt {0}: Existing connection has failed, re-establishing...", i);
						waitMs = 5000;
					}
					else if (ex is SecurityNegotiationException || ex is SecurityAccessDeniedException || accessDenied)
					{
						m_MainWindowVm.LoadingText = string.Format("{0}: User '{1}' and domain '{2}' were rejected by '{3}' for the given password.", DateTime.Now.ToString("h:mm:ss"), m_MainWindowVm.HubConnection.DefaultUser, m_MainWindowVm.HubConnection.Domain, m_MainWindowVm.HubConnection.HubUri);
						m_MainWindowVm.WaitOnSecurityCredentials = true;
						m_IsConnectionEstablishing = false;
						break;
					}
					else
					{
						m_MainWindowVm.LoadingText = string.Format("Attempt {0}: Unknown error, retrying in 5s...: {1}", i, ex.GetExceptionChain(false));
					}

					// Create a new proxy to host, just incase things have faulted during the connection process.
					CreateProxy();
				}

				if (waitMs > 0)
				{
					try
					{
						// If CloseConnection cancels the token, the delay throws and the loop ends
						// instead of retrying.
						await Task.Delay(waitMs, m_CancellationTokenSource.Token);
					}
					catch
					{
						m_IsConnectionEstablishing = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Tries a graceful close within 1 s and falls back to Abort only on a timeout. Other
		/// exceptions from Close are not caught here.
		/// </summary>
		public void CloseConnection()
		{
			if (Connection == null)
				return;

			try
			{
				Connection.Close(TimeSpan.FromSeconds(1));
				ConnectionState = ClientConnectionState.Disconnected;
			}
			catch (TimeoutException)
			{
				Connection.Abort();
				ConnectionState = ClientConnectionState.Disconnected;
			}

			try
			{
				m_CancellationTokenSource.Cancel();
			}
			catch { }
			finally
			{
				m_CancellationTokenSource = new CancellationTokenSource();
			}

			Connection = null;
		}
		#endregion

		public ClientConnectionState ConnectionState
		{
			get { return m_ConnectionState; }
			set
			{
				// Setting the same value raises nothing. IsConnected depends on this state, so it
				// is notified along with it.
				if (m_ConnectionState != value)
				{
					m_ConnectionState = value;
					RaisePropertyChanged("ConnectionState");
					RaisePropertyChanged("IsConnected");
				}
			}
		}

		public bool IsConnected { get { return ConnectionState == ClientConnectionState.Connected; } }

		/// <summary>
		/// No change notification is raised for this property, so bound views only see its value
		/// when they read it again.
		/// </summary>
		public bool IsReEstablishing { get { return m_IsConnectionEstablishing; } }
    }

	
}

/*
 * Manages the duplex WCF link from the management UI to the one server entry held by a ServerVm.
 * CreateProxy builds and opens a channel factory with Windows message credentials and swaps it
 * into Connection. EstablishConnectionAsync runs a retry loop that registers with the server,
 * updates ConnectionState and writes progress text into the ServerVm. CloseConnection closes the
 * factory and cancels the token source so a pending retry delay ends. Server callbacks reach the
 * ServerVm through the single ClientCallback wired up in the constructor.
 */
#region Usings

using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.ServiceInterface;

#endregion

namespace Alrora.Client
{
    public class ConnectionManager : ViewModelBase
    {
        /// <summary>
        /// One callback instance is passed to every factory CreateProxy builds, so the handler
        /// subscribed in the constructor keeps working across reconnects.
        /// </summary>
        private readonly ClientCallback m_Callback = new ClientCallback();
        private readonly ServerVm m_ServerVm;
        /// <summary>
        /// Guards only the check-and-set of m_IsConnectionEstablishing, so two concurrent callers
        /// cannot both start the retry loop; the flag is cleared later outside the lock.
        /// </summary>
        private readonly object m_LockEstablishConnection = new object();
        private ConnectionState m_ConnectionState = ConnectionState.Disconnected;
        /// <summary>
        /// Cancelled by CloseConnection to interrupt the Task.Delay between attempts, then replaced
        /// so later connects get an uncancelled token.
        /// </summary>
        private CancellationTokenSource m_CancellationTokenSource = new CancellationTokenSource();
        private bool m_IsConnectionEstablishing;

        public ConnectionManager(ServerVm serverVm)
        {
            m_ServerVm = serverVm;
            // Operational status pushed by the server is forwarded straight to the ServerVm.
            m_Callback.OnOperationalStatusReceived += serverVm.OnOperationalStatusReceived;
        }

        /// <summary>
        /// Returns whether we have a healthy connection to the server
        /// </summary>
        public bool IsConnected { get { return ConnectionState == ConnectionState.Connected; } }

        /// <summary>
        /// Returns whether we are in a connection re-establishment state
        /// </summary>
        public bool IsReEstablishing { get { return m_IsConnectionEstablishing; } }

        public ChannelFactory<IChannelServiceClient> Connection { get; private set; }
        public IChannelServiceClient ServiceMethods { get; private set; }

        public ConnectionState ConnectionState
        {
            get { return m_ConnectionState; }
            set
            {
                // Only real changes notify, and IsConnected is raised too because it is derived
                // from this state.
                if (m_ConnectionState != value)
                {
                    m_ConnectionState = value;
                    RaisePropertyChanged("ConnectionState");
                    RaisePropertyChanged("IsConnected");
                }
            }
        }

        /// <summary>
        /// If Open throws, Connection and ServiceMethods keep their old values, because the
        /// previous factory is aborted only after the new one is open.
        /// </summary>
        private void CreateProxy(SecurityMode securityMode, MessageCredentialType messageCredentialType,
            EndpointAddress endpointAddress = null)
        {
            var binding = WcfHelpers.CreateNetTcpBinding(securityMode, messageCredentialType);
            
            if (endpointAddress == null)
            {
                endpointAddress = m_ServerVm.ServerEntity.EndpointAddress;
            }

            var factory = new DuplexChannelFactory<IChannelServiceClient>(m_Callback, binding, endpointAddress);

            if (factory == null)
                throw new Exception("Failed to initialize WCF channel factory.");

            factory.Endpoint.Behaviors.Add(new HeaderProviderBehavior(m_ServerVm));

            // The server certificate is accepted if it is trusted directly or through a chain.
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;

            // Windows credentials are set only when a password is stored; otherwise the factory
            // keeps its default credentials.
            if (m_ServerVm.ServerEntity.Password != null && factory.Credentials != null)
            {
                factory.Credentials.Windows.ClientCredential = new NetworkCredential(m_ServerVm.ServerEntity.DefaultUser,
                    m_ServerVm.ServerEntity.Password);
            }

            factory.Open();

            ServiceMethods = factory.CreateChannel();

            // A failed abort is logged and ignored so the new factory still replaces the old one.
            try
            {
                if (Connection != null)
                {
                    Connection.Abort();
                }
            }
            catch
            {
                m_ServerVm.Logger.Info("Failed to abort/close an existing WCF channel.");
            }
            Connection = factory;
        }

        /// <summary>
        /// Returns at once if a connect is already running or the state is Connected. The loop ends
        /// when attempt 60 is reached, whatever connectionAttempts is: with the default of 100, 59
        /// registrations fail, then attempt 60 sets Disconnected and gives up; with
        /// connectionAttempts 10, the loop simply ends after ten tries.
        /// </summary>
        public async Task EstablishConnectionAsync(EndpointAddress endpointAddress = null, int connectionAttempts = 100)
        {
            lock (m_LockEstablishConnection)
            {
                if (m_IsConnectionEstablishing || ConnectionState == ConnectionState.Connected)
                    return;

                m_IsConnectionEstablishing = true;
            }

            ConnectionState = ConnectionState.Initializing;

            if (endpointAddress == null)
            {
                endpointAddress = m_ServerVm.ServerEntity.EndpointAddress;
            }

            // A fresh proxy is built for every connect call, even if an earlier factory exists.
            CreateProxy(SecurityMode.TransportWithMessageCredential, MessageCredentialType.Windows, endpointAddress);

            var connectionAttempt = 0;
            while (connectionAttempt < connectionAttempts)
            {
                connectionAttempt++;
                if (connectionAttempt >= 60)
                {
                    m_ServerVm.LoadingText =
                        String.Format(
                            "Unable to establish a connection to {0}:{1} for 5 minutes. Please double-check connectivity with the Alrora server and restart.",
                            endpointAddress.Uri.Host,
                            endpointAddress.Uri.Port);

                    ConnectionState = ConnectionState.Disconnected;
                    m_IsConnectionEstablishing = false;
                    return;
                }

                int wait;

                try
                {
                    if (m_ServerVm.MainWindowVm.IsAppClosing)
                    {
                        break;
                    }

                    // Sends the cached stats version, or 0 when no cache exists.
                    await ServiceMethods.RegisterAsync(new ClientRegisterRequest(m_ServerVm.StatsCache == null ? 0 : m_ServerVm.StatsCache.Version,
                        ClientTypes.ManagementUI));

                    ConnectionState = ConnectionState.Connected;

                    // A success after a credential rejection clears the wait flag and saves the
                    // server entry, so the accepted credentials are stored.
                    if (m_ServerVm.WaitOnSecurityCredentials)
                    {
                        m_ServerVm.WaitOnSecurityCredentials = false;
                        m_ServerVm.MainWindowVm.ServersUiVm.SaveServer(m_ServerVm);
                    }

                    m_IsConnectionEstablishing = false;
                    return;
                }
                catch (Exception exc)
                {
                    m_ServerVm.IsLoading = true;

                    var faultException = exc as FaultException;
                    // Access denial is also recognised from a FaultException carrying this exact
                    // message text.
                    bool accessDenied = faultException != null && faultException.Message == ("[FaultException] Access Denied");
                    
                    const int minWait = 5000; // 5 seconds
                    
                    // Every failure waits 5000 ms before the next attempt unless a branch below
                    // changes it.
                    wait = minWait;

                    if (exc is EndpointNotFoundException)
                    {
                        m_ServerVm.LoadingText =
                            String.Format(
                                "Attempt {0}: No Alrora server found at {1}:{2}, retrying in 5s...",
                                connectionAttempt,
                                endpointAddress.Uri.Host,
                                endpointAddress.Uri.Port);

                        // Re-reads the address from ServerEntity, so an edited address is used on
                        // the next attempt, replacing any endpoint the caller passed.
                        endpointAddress = m_ServerVm.ServerEntity.EndpointAddress;
                    }
                    else if (exc is CommunicationObjectFaultedException)
                    {
                        m_ServerVm.LoadingText = String.Format("Attempt {0}: Existing connection has failed, re-establishing...",
                            connectionAttempt);
                        // A faulted channel is retried after 1 second instead of 5.
                        wait = 1000;
                    }
                    else if (exc is SecurityNegotiationException || exc is SecurityAccessDeniedException || accessDenied)
                    {
                        m_ServerVm.LoadingText =
                            String.Format("{0}: User '{1}' and domain '{2}' were rejected by '{3}' for the given password.",
                            DateTime.Now.ToString("h:mm:ss"),
                            m_ServerVm.ServerEntity.DefaultUser,
                            m_ServerVm.ServerEntity.Domain,
                            endpointAddress.Uri.Host);

                        // A credential rejection stops retrying and flags the ServerVm to wait for
                        // new credentials; the break skips the CreateProxy below.
                        m_ServerVm.WaitOnSecurityCredentials = true;
                        m_IsConnectionEstablishing = false;
                        break;
                    }
                    else
                    {
                        m_ServerVm.LoadingText = String.Format("Attempt {0}: Unknown error, retrying in 5s...: {1}",
                            connectionAttempt, exc.GetExceptionChain());
                    }

                    // A failed channel is not reused, so each failure that does not end the loop
                    // gets a new factory before the wait.
                    CreateProxy(SecurityMode.TransportWithMessageCredential, MessageCredentialType.Windows, endpointAddress);
                }

                if (wait > 0)
                {
                    try
                    {
                        // Cancellation from CloseConnection makes the delay throw, ending the
                        // loop.
                        await Task.Delay(wait, m_CancellationTokenSource.Token);
                    }
                    catch
                    {
                        //app closing
                        m_IsConnectionEstablishing = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tries a graceful close within 1 second and falls back to Abort on timeout or
        /// communication errors; any other exception escapes before the state changes.
        /// </summary>
        public void CloseConnection()
        {
            if (Connection == null) 
                return;

            try
            {
                Connection.Close(TimeSpan.FromSeconds(1));

            }
            catch (TimeoutException)
            {
                Connection.Abort();
            }
            catch (CommunicationException)
            {
                Connection.Abort();
            }
            ConnectionState = ConnectionState.Disconnected;

            try
            {
                // Cancelling wakes a retry loop waiting in Task.Delay; the finally always installs
                // a new source.
                m_CancellationTokenSource.Cancel();
            }
            catch { }
            finally
            {
                m_CancellationTokenSource = new CancellationTokenSource();
            }

            // Cleared so the next CreateProxy does not abort a factory that is already closed.
            Connection = null;
        }
    }
}

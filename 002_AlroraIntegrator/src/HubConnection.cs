/*
 * Keeps one duplex WCF channel open to the hub's remote agent registration service and sends
 * status pushes, queued messages, definition requests and channel requests over it. Each public
 * call first runs VerifyConnection. Under a one-slot semaphore, it reopens the channel when the
 * channel is missing or was flagged by a Faulted or Closing event. It then registers the agent
 * after each reopen, or when a status response asked for it. Failures close and null the channel
 * and its factory, so a later call builds a fresh connection. A nested validator checks the server
 * certificate, and how strictly depends on the configured hub security type.
 */
namespace Alrora.Integrator
{
    using System;
    using System.Diagnostics;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Security;
    using System.Threading;
    using System.Threading.Tasks;

    using Common;
    using Common.ServiceInterface;
    using Configuration;
    using Alrora.Share.ServiceInterface;
    using Core;
    using NLog;

    public class HubConnection
    {
        /// <summary>
        /// Time of the last successful status push, read under the connection lock. It stays at the
        /// DateTime default until the first push succeeds.
        /// </summary>
        public DateTime LastStatusDateTimeUtc
        {
            get
            {
                lock (this.m_connectionLock)
                {
                    return this.m_lastStatusDateTimeUtc;
                }
            }
        }

        /// <summary>
        /// Set by the channel's Faulted and Closing handlers and cleared once a new channel has
        /// been created. While it is true, the next VerifyConnection reopens the channel.
        /// </summary>
        private bool m_mustReconnect;

        /// <summary>
        /// Set when a status response carries MustReRegister. VerifyConnection clears it and
        /// registers again, even if it did not reopen the channel.
        /// </summary>
        private bool m_mustReRegister;

        /// <summary>
        /// The object the hub calls back into. It is handed to every new DuplexClient, and if it is
        /// also an endpoint behavior it is added to that client's endpoint.
        /// </summary>
        public IRemoteAgent Callback
        {
            get
            {
                return this.m_callback;
            }

            private set
            {
                this.m_callback = value;
            }
        }

        private readonly EndpointAddress m_remoteAgentRegistrationServiceEndpoint;

        /// <summary>
        /// One-slot gate, so only one VerifyConnection at a time can open the channel or register.
        /// Callers that wait usually find nothing left to do.
        /// </summary>
        private readonly SemaphoreSlim m_registrationSemaphoreSlim = new SemaphoreSlim(1, 1);

        private readonly string m_version;

        /// <summary>
        /// Guards closing and nulling the channel fields and updating the status timestamp. It is
        /// separate from the semaphore because CloseConnection also runs from catch blocks outside
        /// it.
        /// </summary>
        private readonly object m_connectionLock = new object();

        private DuplexClient m_connectionToDataCenter;

        private IRemoteAgentRegistration m_clientRegistration;

        private DateTime m_lastStatusDateTimeUtc;

        private readonly RemoteAgentConfiguration m_configuration;

        private IRemoteAgent m_callback;

        public HubConnection(IRemoteAgent callback, RemoteAgentConfiguration configuration)
        {
            this.m_configuration = configuration;
            // Appends the registration service path to the configured hub address. OpenConnection
            // reuses only the Uri and adds an identity when needed.
            this.m_remoteAgentRegistrationServiceEndpoint =
                new EndpointAddress(
                    $"{configuration.HubUri}/AlroraV14/RemoteAgentRegistrationService.svc");
            // Sent with every registration, so the hub sees the version of the running executable.
            this.m_version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            this.Callback = callback;
        }

        public async Task<PushStatusResponse> PushStatusAsync(PushStatusRequest request)
        {
            try
            {
                await this.VerifyConnection();

                var response = await this.m_clientRegistration.PushStatusAsync(request);
                Logger.Trace("PushStatus succeeded");

                // The timestamp moves only after the hub has answered, so a failed push keeps the
                // previous time. The re-register flag is only set here, so a later response
                // without MustReRegister does not cancel a pending request.
                lock (this.m_connectionLock)
                {
                    this.m_lastStatusDateTimeUtc = DateTime.UtcNow;

                    if (response.MustReRegister)
                    {
                        this.m_mustReRegister = true;
                    }
                }

                return response;
            }
            catch
            {
                // Any exception, not only a protocol error, drops the channel and its factory. The
                // next VerifyConnection therefore reopens and registers, and the exception still
                // reaches the caller.
                this.CloseConnection();
                throw;
            }
        }

        public async Task<QueueMessageResponse> QueueMessageAsync(ExternalMessage message)
        {
            try
            {
                await this.VerifyConnection();

                return await this.m_clientRegistration.QueueMessageToDataCenterAsync(
                    new QueueMessageRequest(message, this.m_configuration.InstallationKey));
            }
            catch (ProtocolException)
            {
                // Only a ProtocolException tears the connection down here. Other errors leave the
                // channel in place, unless it faulted, in which case the Faulted handler has
                // already marked it for reopening.
                this.CloseConnection();
                throw;
            }
        }


        public async Task<GetRemoteAgentDefinitionResponse> GetRemoteAgentDefinitionAsync(
            GetRemoteAgentDefinitionRequest request)
        {
            try
            {
                await this.VerifyConnection();

                return await this.m_clientRegistration.GetRemoteAgentDefinitionAsync(request);
            }
            catch (ProtocolException)
            {
                // As in QueueMessageAsync, only a ProtocolException closes the connection.
                this.CloseConnection();
                throw;
            }
        }


        public async Task<GetChannelFromDataCenterResponse> GetChannelFromDataCenterAsync(
            GetChannelFromDataCenterRequest request)
        {
            try
            {
                await this.VerifyConnection();

                return await this.m_clientRegistration.GetChannelFromDataCenterAsync(request);
            }
            catch (ProtocolException)
            {
                // As in QueueMessageAsync, only a ProtocolException closes the connection.
                this.CloseConnection();
                throw;
            }
        }

        /// <summary>
        /// Does not force a new channel. It reopens only when the client is missing or flagged, and
        /// otherwise registers only if a re-registration is pending.
        /// </summary>
        public async Task Reconnect()
        {
            await this.VerifyConnection();
        }

        /// <summary>
        /// Opens the connection if needed and registers the agent against the hub when required.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        public async Task VerifyConnection()
        {
            // Records whether WaitAsync completed, so the finally block releases the semaphore
            // only when this call actually holds it.
            bool acquiredLock = false;
            bool reconnected = false;

            try
            {
                await this.m_registrationSemaphoreSlim.WaitAsync();
                acquiredLock = true;

                // On the first call the client is null, so the channel is opened and reconnected
                // is set, and registration follows. A later call on a healthy channel with no
                // pending flag returns at the next check without any network traffic.
                if (this.m_clientRegistration == null || this.m_mustReconnect)
                {
                    this.OpenConnection();
                    reconnected = true;
                }

                // OpenConnection throws rather than leaving the client null. In practice this
                // check returns when the channel was already healthy and no re-registration was
                // requested.
                if (this.m_clientRegistration == null || (!reconnected && !this.m_mustReRegister))
                {
                    return;
                }

                // Cleared before the call, so a failed registration leaves the flag cleared. Every
                // later reopen registers again anyway.
                this.m_mustReRegister = false;

                // Sends the installation and hub identifiers along with the machine name, version
                // and local time. The thumbprint is read through Value, so the configuration must
                // hold one by this point.
                await
                    this.m_clientRegistration.RegisterRemoteAgentAsync(
                        new RegisterRequest(
                            this.m_configuration.InstallationKey,
                            this.m_configuration.InstallationThumbprint.Value,
                            this.m_configuration.HubKey,
                            this.m_configuration.SiteName,
                            Environment.MachineName,
                            this.m_version,
                            DateTimeOffset.Now));

                Logger.Debug("Registration succeeded");
            }
            finally
            {
                if (acquiredLock)
                {
                    this.m_registrationSemaphoreSlim.Release();
                }
            }
        }

        public void CloseConnection()
        {
            // Closing the client raises its Closing event, which sets m_mustReconnect.
            lock (this.m_connectionLock)
            {
                if (this.m_clientRegistration != null)
                {
                    // A one-second timeout keeps shutdown short. Errors are swallowed because the
                    // channel may already be faulted, and the field is nulled either way.
                    try
                    {
                        ((ICommunicationObject)this.m_clientRegistration).Close(TimeSpan.FromSeconds(1));
                    }
                    catch
                    {
                        // Ignore
                    }

                    this.m_clientRegistration = null;
                }

                if (this.m_connectionToDataCenter != null)
                {
                    try
                    {
                        // Closing the duplex client's factory ends the underlying connection.
                        // Failures are only logged at debug level, and the field is cleared
                        // regardless.
                        this.m_connectionToDataCenter.ChannelFactory.Close(TimeSpan.FromSeconds(1));
                    }
                    catch (Exception exception)
                    {
                        Logger.Debug("Error closing ChannelFactory {0}", exception.GetExceptionChain(false));
                    }

                    this.m_connectionToDataCenter = null;
                }
            }
        }

        private static readonly Logger Logger = LogManager.GetLogger("HubConnection");

        private void OpenConnection()
        {
            EndpointAddress endpointAddress = null;
            try
            {
                // Closes any previous channel and factory first, including one left by an open
                // that failed partway, so this method never holds two factories.
                this.CloseConnection();
                if (m_configuration.HubSecurityType == HubSecurityType.AcceptUntrustedServerCertificate)
                {
                    // With this DNS identity, WCF expects the server certificate to carry this
                    // name instead of the hub host name. It is used only when untrusted server
                    // certificates are accepted.
                    EndpointIdentity endpointIdentity = EndpointIdentity.CreateDnsIdentity("RemoteAgentUntrustedServerCertificate");
                    endpointAddress = new EndpointAddress(m_remoteAgentRegistrationServiceEndpoint.Uri, endpointIdentity);
                }
                else
                {
                    endpointAddress = new EndpointAddress(m_remoteAgentRegistrationServiceEndpoint.Uri);
                }

                // Transport security with no client credential. The hub is identified by its
                // certificate, and the agent identifies itself later through its RegisterRequest.
                var binding = WcfHelpers.CreateNetTcpBinding(SecurityMode.Transport, MessageCredentialType.None);
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                // Matches the one-second close timeouts used in CloseConnection.
                binding.CloseTimeout = TimeSpan.FromSeconds(1);

                this.m_connectionToDataCenter = new DuplexClient(this.Callback, binding, endpointAddress);
                // The callback (the Integrator) is also the error handler of the hub's calls back to it.
                if (this.Callback is IEndpointBehavior callbackBehavior)
                    this.m_connectionToDataCenter.Endpoint.Behaviors.Add(callbackBehavior);

                ChannelFactory<IRemoteAgentRegistration> channelFactory = this.m_connectionToDataCenter.ChannelFactory;
                channelFactory.Credentials.ServiceCertificate.Authentication.RevocationMode = X509RevocationMode.Online;
                // Custom mode hands certificate checks to the nested Validator, which reads the
                // security type again each time it validates.
                channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
                channelFactory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new Validator(this.m_configuration);

                this.m_connectionToDataCenter.Open();
                m_clientRegistration = this.m_connectionToDataCenter.ChannelFactory.CreateChannel();

                // We are just created so it's not faulted.
                this.m_mustReconnect = false;

                // The flag was reset after CloseConnection, whose close of the old channel raised
                // Closing and set it. From here on, a Faulted or Closing event on the new channel
                // marks it for reopening.
                var communicationObject = (ICommunicationObject)m_clientRegistration;
                communicationObject.Faulted += this.OnClientRegistrationFaulted;
                communicationObject.Closing += this.OnClientRegistrationClosing;

            }
            catch (Exception exception)
            {
                // Logs the target endpoint with the full exception chain, then rethrows so that
                // VerifyConnection and the public call fail.
                Logger.Error(
                    "Error connecting to hub to hub {0}. {1}",
                    endpointAddress,
                    exception.GetExceptionChain(false));

                throw;
            }
        }

        /// <summary>
        /// Both handlers only raise the flag. The actual reopen waits for the next
        /// VerifyConnection.
        /// </summary>
        private void OnClientRegistrationClosing(object sender, EventArgs e)
        {
            this.m_mustReconnect = true;
        }

        private void OnClientRegistrationFaulted(object sender, EventArgs e)
        {
            this.m_mustReconnect = true;
        }

        /// <summary>
        /// DuplexClientBase is abstract, so this empty subclass exists only to create one with the
        /// callback, binding and address.
        /// </summary>
        private sealed class DuplexClient : DuplexClientBase<IRemoteAgentRegistration>
        {
            public DuplexClient(object callback, Binding binding, EndpointAddress remoteAddress)
                : base(callback, binding, remoteAddress)
            {
            }
        }

        private sealed class Validator : X509CertificateValidator
        {
            private readonly RemoteAgentConfiguration m_remoteAgentConfiguration;

            public Validator(RemoteAgentConfiguration hubConfiguration)
            {
                this.m_remoteAgentConfiguration = hubConfiguration;
            }

            /// <summary>
            /// Chain validation runs only for the Default security type, and any other type accepts
            /// the certificate here. A failed check is logged as a warning and rethrown, which
            /// makes opening the channel fail.
            /// </summary>
            public override void Validate(X509Certificate2 certificate)
            {
                try
                {
                    if (m_remoteAgentConfiguration.HubSecurityType != HubSecurityType.Default)
                    {
                        return;
                    }

                    X509CertificateValidator.ChainTrust.Validate(certificate);
                }
                catch (Exception exception)
                {
                    Logger.Warn(
                        "Couldn't validate Alrora service certificated: {0}",
                        exception.Message);
                    throw;
                }
            }
        }
    }
}

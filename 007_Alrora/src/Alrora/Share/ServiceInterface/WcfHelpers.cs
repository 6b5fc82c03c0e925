/*
 * Builds and hosts WCF services, and reads caller details from inside a running operation.
 * InitializeWcfService drives the setup. It picks a binding from the URI scheme using the binding
 * factories, applies the fault-detail and audit behaviours, attaches credentials according to the
 * credential type, and then opens the host. Every binding shares the same unlimited size quotas
 * and the same timeouts. The remaining helpers work from the current OperationContext: GetIdentity
 * and GetUserFromContext resolve who is calling, GetCallerUri resolves where the call came from,
 * and GetCertificateSerial searches the local machine certificate store.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Topshelf;
using X509FindType = System.Security.Cryptography.X509Certificates.X509FindType;

namespace Alrora.Share.ServiceInterface
{
    public static class WcfHelpers
    {
        /// <summary>
        /// Builds a TCP binding with size and reader quotas raised to Int32.MaxValue, so no message
        /// or array limit applies. Receive and send time out after 30 minutes, while open and close
        /// time out after one minute. StrongWildcard makes endpoint matching ignore the host name.
        /// </summary>
        public static NetTcpBinding CreateNetTcpBinding(SecurityMode securityMode, MessageCredentialType messageCredentialType)
        {
            var binding = new NetTcpBinding
            {
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferPoolSize = Int32.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                Security = new NetTcpSecurity {Mode = securityMode, Message = { ClientCredentialType = messageCredentialType}},
            };
            // When clients authenticate with a certificate at the message level, the transport
            // credential is turned off so clients are not asked for a second, transport-level
            // credential.
            if (messageCredentialType == MessageCredentialType.Certificate)
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            return binding;
        }

        /// <summary>
        /// Same settings as CreateNetTcpBinding, but the binding is created as a
        /// CompressedNetTcpBinding and returned through its NetTcpBinding base type.
        /// </summary>
        public static NetTcpBinding CreateCompressedNetTcpBinding(SecurityMode securityMode, MessageCredentialType messageCredentialType)
        {
            var binding = new CompressedNetTcpBinding
            {
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferPoolSize = Int32.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                Security = new NetTcpSecurity { Mode = securityMode, Message = { ClientCredentialType = messageCredentialType } },
            };
            if (messageCredentialType == MessageCredentialType.Certificate)
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            return binding;
        }

        /// <summary>
        /// HTTP counterpart of CreateNetTcpBinding. InitializeWcfService uses it for https URIs.
        /// </summary>
        public static WSHttpBinding CreateWsHttpBinding(SecurityMode securityMode, MessageCredentialType messageCredentialType)
        {
            var binding = new WSHttpBinding
            {
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferPoolSize = Int32.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                Security = new WSHttpSecurity { Mode = securityMode, Message = { ClientCredentialType = messageCredentialType } },
            };
            if (messageCredentialType == MessageCredentialType.Certificate)
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;            
            return binding;
        }

        /// <summary>
        /// Builds a named-pipe binding with the same quotas and timeouts as the other bindings.
        /// Transport security and protection level are both set to None, so messages are neither
        /// signed nor encrypted.
        /// </summary>
        public static NetNamedPipeBinding CreateNamedPipeBinding()
        {
            return new NetNamedPipeBinding()
                   {
                    MaxReceivedMessageSize = Int32.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    ReceiveTimeout = new TimeSpan(0, 30, 0),
                    OpenTimeout = new TimeSpan(0, 1, 0),
                    SendTimeout = new TimeSpan(0, 30, 0),
                    CloseTimeout = new TimeSpan(0, 1, 0),
                    ReaderQuotas =
                    {
                        MaxArrayLength = Int32.MaxValue,
                        MaxBytesPerRead = Int32.MaxValue,
                        MaxDepth = Int32.MaxValue,
                        MaxNameTableCharCount = Int32.MaxValue,
                        MaxStringContentLength = Int32.MaxValue
                    },
                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                    Security =
                                {
                                    Mode=NetNamedPipeSecurityMode.None,
                                    Transport = { ProtectionLevel = System.Net.Security.ProtectionLevel.None }
                                }
                   };
        }

        /// <summary>
        /// Makes faults omit exception details. If the host already has a ServiceDebugBehavior it
        /// is reused, because adding a second behaviour of the same type to the collection would
        /// fail.
        /// </summary>
        public static void TurnOnExceptionHandling(ServiceHost host)
        {
            var serviceDebugBehavior = host.Description.Behaviors.Find<ServiceDebugBehavior>();

            if (serviceDebugBehavior == null)
                host.Description.Behaviors.Add(new ServiceDebugBehavior {IncludeExceptionDetailInFaults = false});
            else 
                serviceDebugBehavior.IncludeExceptionDetailInFaults = false;
        }

        /// <summary>
        /// Makes the host write audit entries for failed authorization and failed message
        /// authentication to the Application event log. SuppressAuditFailure keeps a call going
        /// even if writing the audit entry itself fails. An existing ServiceSecurityAuditBehavior
        /// is updated in place rather than added again.
        /// </summary>
        public static void TurnOnSecurityAuditing(ServiceHost host)
        {

            var serviceAuditBehavior = host.Description.Behaviors.Find<ServiceSecurityAuditBehavior>();

            if (serviceAuditBehavior == null)
                host.Description.Behaviors.Add(new ServiceSecurityAuditBehavior
                {
                    AuditLogLocation = AuditLogLocation.Application,
                    SuppressAuditFailure = true,
                    ServiceAuthorizationAuditLevel = AuditLevel.Failure,
                    MessageAuthenticationAuditLevel = AuditLevel.Failure
                });
            else
            {
                serviceAuditBehavior.AuditLogLocation = AuditLogLocation.Application;
                serviceAuditBehavior.SuppressAuditFailure = true;
                serviceAuditBehavior.ServiceAuthorizationAuditLevel = AuditLevel.Failure;
                serviceAuditBehavior.MessageAuthenticationAuditLevel = AuditLevel.Failure;
            }       
        }

        public static string GetCallerUri(OperationContext context)
        {
            try
            {
                if (context.IncomingMessageProperties.ContainsKey(RemoteEndpointMessageProperty.Name))
                {
                    var endpoint = context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]as RemoteEndpointMessageProperty;

                    if(endpoint != null)
                        return String.Format("{0}:{1}", endpoint.Address, endpoint.Port);
                }

                var uri = OperationContext.Current.Channel.RemoteAddress.Uri;
                return String.Format("{0}:{1}", uri.Host, uri.Port);
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Creates, configures and opens a ServiceHost for a single contract. Every behaviour and
        /// endpoint is added before Open, because the host description cannot be changed once the
        /// host is open. The certificateName parameter is only read when the credential type is
        /// Certificate.
        /// </summary>
        public static ServiceHost InitializeWcfService(string name, Uri uri, object service, Type interfaceType, 
            SecurityMode securityMode, MessageCredentialType messageCredentialType, 
            ServiceAuthorizationManager serviceAuthorizationManager, bool useCompression, bool addMexEndpoint=false, string certificateName = null)
        {
            var host = new ServiceHost(service, uri);
            if (addMexEndpoint)
            {
                // Reuses an existing metadata behaviour if there is one. The second Find decides
                // whether the behaviour must be added, which avoids a duplicate entry.
                var metadataBehavior = host.Description.Behaviors.Find<ServiceMetadataBehavior>() ?? new ServiceMetadataBehavior();
                metadataBehavior.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                if (host.Description.Behaviors.Find<ServiceMetadataBehavior>() == null)
                    host.Description.Behaviors.Add(metadataBehavior);
                var mexBinding = uri.Scheme == "https" ? MetadataExchangeBindings.CreateMexHttpsBinding() : uri.Scheme == "net.pipe" ? MetadataExchangeBindings.CreateMexNamedPipeBinding() : MetadataExchangeBindings.CreateMexTcpBinding();
                host.AddServiceEndpoint("IMetadataExchange", mexBinding, "mex");
            }           

            switch (uri.Scheme)
            {
                case "https":
                    host.AddServiceEndpoint(interfaceType, CreateWsHttpBinding(securityMode, messageCredentialType), uri);
                    break;
                case "net.tcp":
                    // The useCompression flag only has an effect for the net.tcp scheme.
                    host.AddServiceEndpoint(interfaceType, useCompression ? CreateCompressedNetTcpBinding(securityMode, messageCredentialType) : CreateNetTcpBinding(securityMode, messageCredentialType), uri);
                    break;
                case "net.pipe":
                    // Named pipes ignore securityMode and messageCredentialType, because
                    // CreateNamedPipeBinding takes neither.
                    host.AddServiceEndpoint(interfaceType, CreateNamedPipeBinding(), uri);
                    break;
                default:
                    // Any other scheme, such as plain http, throws here before the host is opened.
                    throw new Exception(String.Format("Unkown uri type: {0} in {1}", uri.Scheme, uri));
            }

            TurnOnExceptionHandling(host);
            TurnOnSecurityAuditing(host);

            if (messageCredentialType == MessageCredentialType.Windows)
            {
                // Windows credentials still load a service certificate. It is taken from the
                // LocalMachine\My store and found by a fixed issuer distinguished name.
                host.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByIssuerDistinguishedName, "CN=AlroraV14");

                // Windows credentials require an authorization manager. The check runs after the
                // certificate lookup, so a missing certificate fails before this check is reached.
                if(serviceAuthorizationManager == null)
                    throw new Exception("A service authentication manager must be provided");

                host.Authorization.ServiceAuthorizationManager = serviceAuthorizationManager;
                // With UseWindowsGroups, role checks on the thread principal are resolved against
                // the caller's Windows group membership.
                host.Authorization.PrincipalPermissionMode = PrincipalPermissionMode.UseWindowsGroups;
            }

            if (messageCredentialType == MessageCredentialType.Certificate)
            {
                // A null certificateName falls back to the fixed default. For example, "Node1"
                // becomes "CN=Node1". The value is matched against the certificate's issuer, not
                // its subject.
                var subject = String.Format("CN={0}", certificateName==null ? "AlroraV14":certificateName );
                host.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My,X509FindType.FindByIssuerDistinguishedName, subject);
            }

            host.Open();
            return host;
        }

        public static IIdentity GetIdentity()
        {
            // Resolves the caller identity in three steps. It tries the security context of the
            // current operation, then ServiceSecurityContext.Current, and finally the Windows
            // identity of the current process.
            var ctx = (OperationContext.Current);

            if ( ctx != null && ctx.ServiceSecurityContext != null && ctx.ServiceSecurityContext.PrimaryIdentity != null)
                return (ctx.ServiceSecurityContext.PrimaryIdentity);            

            // failing that, try security context
            var securityContext = ServiceSecurityContext.Current;
            if (securityContext != null && securityContext.PrimaryIdentity!=null)
                return (securityContext.PrimaryIdentity);

            // Falls back to the anonymous Windows identity only when GetCurrent returns null.
            return WindowsIdentity.GetCurrent() ?? (WindowsIdentity.GetAnonymous());
        }

        /// <summary>
        /// Returns the serial number of the first LocalMachine\My certificate whose issuer is
        /// "CN=&lt;machine name&gt;" and whose friendly name matches exactly. If none matches, it
        /// returns an empty string.
        /// </summary>
        public static string GetCertificateSerial(string friendlyName)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);

            try
            {
                store.Open(OpenFlags.ReadOnly);
                var subject = String.Format("CN={0}", Environment.MachineName);
                // Passing false for validOnly means expired or untrusted certificates are also
                // considered.
                foreach (var certificate in store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, subject, false))
                {
                    if (certificate.FriendlyName == friendlyName)
                        return certificate.SerialNumber;
                }

            }
            finally
            {
                // The store is closed on every path, including the early return from inside the
                // loop.
                store.Close();
            }

            return String.Empty;
        }

        public static string GetUserFromContext()
        {
            // Throws if the resolved identity is null, since Name is read from it directly.
            return GetIdentity().Name;
        }

        /// <summary>
        /// Builds an OperationContext around an unsecured TCP client channel to a fixed loopback
        /// address, so code that needs a context can run outside a real service call. T must be a
        /// service contract interface for ChannelFactory&lt;T&gt; to accept it.
        /// </summary>
        public static OperationContext CreateFakeOperationContext<T>()
        {
            var binding = CreateNetTcpBinding(SecurityMode.None, MessageCredentialType.None);
            var serviceEndpoint = new EndpointAddress("net.tcp://127.0.0.1:12000/Fake.svc");
            var channelFactory = new ChannelFactory<T>(binding, serviceEndpoint);
            if (channelFactory == null)
                throw new Exception("Failed to initialize WCF channel factory.");
            T channel = channelFactory.CreateChannel();
            // Casting through object is needed because T is unconstrained and cannot be cast to
            // IClientChannel directly. The WCF proxy returned by CreateChannel implements that
            // interface.
            return new OperationContext((IClientChannel)(object)channel);
        }
    }
}

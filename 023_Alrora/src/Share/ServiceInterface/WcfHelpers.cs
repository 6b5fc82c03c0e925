/*
 * Builds and configures WCF hosting pieces: it creates TCP, HTTP and named-pipe bindings with
 * maximal size quotas and fixed timeouts, then uses them to open a ServiceHost whose endpoint type
 * is chosen by the URI scheme. InitializeWcfService ties the pieces together in a fixed order:
 * optional metadata endpoint, main endpoint, fault and audit behaviors, credentials, then Open.
 * The remaining helpers read the caller's address and identity from the current operation, look up
 * a certificate serial in the local machine store, and fabricate an OperationContext for code that
 * needs one outside a real call.
 */
namespace Alrora.Share.ServiceInterface
{
    using System;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.MsmqIntegration;
    using Alrora.Core;
    using System.Linq;

    /// <summary>
    /// Adds nothing to the base class, so a host given this manager gets the access checks of the
    /// plain ServiceAuthorizationManager.
    /// </summary>
    public class DummyWcfSecurityManager : ServiceAuthorizationManager
    {
        public DummyWcfSecurityManager()
        {
        }
    }


    /// <summary>
    /// Automatically compresses network traffic.
    /// </summary>
    public class CompressedNetTcpBinding : NetTcpBinding
    {
        /// <summary>
        /// Takes the elements NetTcpBinding would normally build, switches its binary encoder to
        /// GZip compression, and returns a copy of the collection.
        /// </summary>
        public override BindingElementCollection CreateBindingElements()
        {
            var binding = base.CreateBindingElements();
            // Single throws if the stack holds no binary encoder or more than one, so the binding
            // fails loudly rather than silently sending uncompressed traffic.
            var be = binding.Single((a) => a is BinaryMessageEncodingBindingElement);
            ((BinaryMessageEncodingBindingElement)be).CompressionFormat = CompressionFormat.GZip;
            var result = new BindingElementCollection();
            foreach (var el in binding)
            {
                result.Add(el);
            }
            // The caller receives a clone, so later edits to the returned collection do not reach
            // the elements configured here.
            return result.Clone();
        }
    }
    public static class WcfHelpers
    {
        /// <summary>
        /// Every quota is raised to int.MaxValue, so message size and reader limits never reject
        /// input; sends and receives may take up to 30 minutes, and opening or closing up to one
        /// minute.
        /// </summary>
        public static NetTcpBinding CreateNetTcpBinding(SecurityMode securityMode, MessageCredentialType messageCredentialType)
        {
            var binding = new NetTcpBinding
            {
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue
                },
                Security = new NetTcpSecurity
                {
                    Mode = securityMode,
                    Message = { ClientCredentialType = messageCredentialType },
                },
            };
            // With certificate message credentials the client is identified at message level, so
            // the transport layer asks the client for no credential.
            if (messageCredentialType == MessageCredentialType.Certificate)
            {
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            }

            return binding;
        }

        /// <summary>
        /// Same settings as CreateNetTcpBinding, but built on CompressedNetTcpBinding, so its
        /// encoder uses GZip; client and service must both use this binding to agree on the
        /// encoding.
        /// </summary>
        public static NetTcpBinding CreateCompressedNetTcpBinding(SecurityMode securityMode, MessageCredentialType messageCredentialType)
        {
            var binding = new CompressedNetTcpBinding
            {
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue
                },
                Security = new NetTcpSecurity
                {
                    Mode = securityMode,
                    Message = { ClientCredentialType = messageCredentialType },
                },
            };
            if (messageCredentialType == MessageCredentialType.Certificate)
            {
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            }

            return binding;
        }

        /// <summary>
        /// HTTP counterpart of the TCP factories, with the same quotas, timeouts and certificate
        /// rule applied to WSHttpBinding.
        /// </summary>
        public static WSHttpBinding CreateWsHttpBinding(SecurityMode securityMode, MessageCredentialType messageCredentialType)
        {
            var binding = new WSHttpBinding
            {
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue
                },
                Security = new WSHttpSecurity
                {
                    Mode = securityMode,
                    Message = { ClientCredentialType = messageCredentialType },
                },
            };
            if (messageCredentialType == MessageCredentialType.Certificate)
            {
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }

            return binding;
        }

        /// <summary>
        /// Named pipes here run with security mode None and protection level None, so messages are
        /// neither signed nor encrypted; no credential parameters are taken.
        /// </summary>
        public static NetNamedPipeBinding CreateNamedPipeBinding()
        {
            var binding = new NetNamedPipeBinding
            {
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 30, 0),
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 30, 0),
                CloseTimeout = new TimeSpan(0, 1, 0),
                ReaderQuotas =
                {
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue
                },
                Security = { Mode = NetNamedPipeSecurityMode.None, },
            };
            binding.Security.Transport.ProtectionLevel = ProtectionLevel.None;

            return binding;
        }

        /// <summary>
        /// Whether or not a debug behavior already exists, the end state is the same: faults sent
        /// to clients do not include exception details.
        /// </summary>
        public static void TurnOnExceptionHandling(ServiceHost host)
        {
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                host.Description.Behaviors.Add(new ServiceDebugBehavior() { IncludeExceptionDetailInFaults = false });
            }
            else
            {
                debug.IncludeExceptionDetailInFaults = false;
            }
        }

        /// <summary>
        /// Updates an existing audit behavior in place rather than adding a second one. Only failed
        /// authorization and authentication are written to the Application log, and
        /// SuppressAuditFailure keeps a failed log write from failing the call.
        /// </summary>
        public static void TurnOnSecurityAuditing(ServiceHost host)
        {
             var securityAudit = host.Description.Behaviors.Find<ServiceSecurityAuditBehavior>(); 
            if (securityAudit == null)
            {
                host.Description.Behaviors.Add(new ServiceSecurityAuditBehavior
                {
                    AuditLogLocation = AuditLogLocation.Application,
                    SuppressAuditFailure = true,
                    ServiceAuthorizationAuditLevel = AuditLevel.Failure,
                    MessageAuthenticationAuditLevel = AuditLevel.Failure
                });
            }
            else
            {
                securityAudit.AuditLogLocation= AuditLogLocation.Application;
                securityAudit.SuppressAuditFailure = true;
                securityAudit.ServiceAuthorizationAuditLevel = AuditLevel.Failure;
                securityAudit.MessageAuthenticationAuditLevel = AuditLevel.Failure;
            }
           
        }

        public static string GetCallerUri(OperationContext context)
        {
            try
            {
                if (context.IncomingMessageProperties.ContainsKey(RemoteEndpointMessageProperty.Name))
                {
                    var remoteProperty = context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                    if (remoteProperty != null)
                    {
                        return string.Format("[{0}:{1}]", remoteProperty.Address, remoteProperty.Port);
                    }
                }

                var remote = OperationContext.Current.Channel.RemoteAddress.Uri;
                return string.Format("[{0}:{1}]", remote.Host, remote.Port);
            }
            catch
            {
                // Any failure, including a null context or no current operation, yields an empty
                // string instead of an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an opened host that the caller owns and must close. The HTTP scheme is matched
        /// only as "http", and any scheme other than http, net.tcp or net.pipe throws before
        /// credentials are set or the host is opened.
        /// </summary>
        public static ServiceHost InitializeWcfService(string name, Uri uri, object service, Type interfaceType, SecurityMode securityMode, MessageCredentialType messageCredentialType, ServiceAuthorizationManager serviceAuthorizationManager, bool useCompression, bool addMexEndpoint = false, string certificateName = null)
        {
            var serviceHost = new ServiceHost(service, uri);
            if (addMexEndpoint)
            {
                // Reuses the host's existing metadata behavior if there is one, so only one such
                // behavior is ever registered.
                var smb = serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>() ?? new ServiceMetadataBehavior();
                smb.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                if (serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>() == null)
                    serviceHost.Description.Behaviors.Add(smb);
                var mexBinding = uri.Scheme == "http" ? MetadataExchangeBindings.CreateMexHttpBinding() : uri.Scheme == "net.pipe" ? MetadataExchangeBindings.CreateMexNamedPipeBinding() : MetadataExchangeBindings.CreateMexTcpBinding();
                serviceHost.AddServiceEndpoint("IMetadataExchange", mexBinding, "mex");
            }

            switch (uri.Scheme)
            {
                case "http":
                    serviceHost.AddServiceEndpoint(interfaceType, CreateWsHttpBinding(securityMode, messageCredentialType), uri);
                    break;
                case "net.tcp":
                    {
                        // Compression is honoured only for net.tcp; the HTTP and pipe endpoints
                        // ignore useCompression.
                        var binding = useCompression ? CreateCompressedNetTcpBinding(securityMode, messageCredentialType) : CreateNetTcpBinding(securityMode, messageCredentialType);
                        serviceHost.AddServiceEndpoint(interfaceType, binding, uri);
                    }
                    break;
                case "net.pipe":
                    serviceHost.AddServiceEndpoint(interfaceType, CreateNamedPipeBinding(), uri);
                    break;
                default:
                    throw new Exception($"Invalid uri shceme '{uri.Scheme}' in uri: '{uri}'");
            }
            TurnOnExceptionHandling(serviceHost);
            TurnOnSecurityAuditing(serviceHost);
            // Only Windows and Certificate message credentials get a service certificate; other
            // credential types leave the host's credentials and authorization untouched.
            switch (messageCredentialType)
            {
                case MessageCredentialType.Windows:
                    // The certificate is found by its issuer name in the local machine's personal
                    // store, not by subject or thumbprint.
                    serviceHost.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByIssuerDistinguishedName, "CN=AlroraV14");
                    // A manager is mandatory only for Windows credentials, and the check runs
                    // after the endpoints are added, so a missing manager throws before the host
                    // is opened.
                    if (serviceAuthorizationManager == null)
                        throw new Exception("Service authorization manager cannot be null.");
                    serviceHost.Authorization.ServiceAuthorizationManager = serviceAuthorizationManager;
                    // Role checks on this host are then resolved against the caller's Windows
                    // groups.
                    serviceHost.Authorization.PrincipalPermissionMode = PrincipalPermissionMode.UseWindowsGroups;
                    break;
                case MessageCredentialType.Certificate:
                    // With no certificateName the issuer searched for defaults to CN=Alrora.Net;
                    // passing "Svc" searches for CN=Svc.
                    var ccn = string.Format("CN={0}", certificateName ?? "Alrora.Net");
                    serviceHost.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByIssuerDistinguishedName, ccn);
                    break;
            }
            // Open is last because a ServiceHost's description, behaviors and credentials cannot
            // be changed once it is open.
            serviceHost.Open();

            return serviceHost;
        }

        /// <summary>
        /// Falls back in order: identity of the current operation, then the thread's
        /// ServiceSecurityContext, then the process's Windows identity, and finally an anonymous
        /// Windows identity.
        /// </summary>
        public static IIdentity GetIdentity()
        {
            if (OperationContext.Current != null && OperationContext.Current.ServiceSecurityContext != null && OperationContext.Current.ServiceSecurityContext.PrimaryIdentity != null)
            {
                return OperationContext.Current.ServiceSecurityContext.PrimaryIdentity;
            }

            if (ServiceSecurityContext.Current != null && ServiceSecurityContext.Current.PrimaryIdentity != null)
            {
                return ServiceSecurityContext.Current.PrimaryIdentity;
            }

            return WindowsIdentity.GetCurrent() ?? WindowsIdentity.GetAnonymous();
        }

        /// <summary>
        /// Searches the local machine personal store for certificates whose issuer is CN= plus this
        /// machine's name, including invalid or expired ones since validOnly is false. The serial
        /// of the first whose friendly name matches exactly is returned; if none does, the result
        /// is an empty string.
        /// </summary>
        public static string GetCertificateSerial(string friendlyName)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var tempName = string.Format("CN={0}", Environment.MachineName);
                foreach (var cert in store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, tempName, false))
                {
                    if (cert.FriendlyName == friendlyName)
                    {
                        return cert.SerialNumber;
                    }
                }
            }
            finally
            {
                // The store is closed even when opening it or the search throws.
                store.Close();
            }

            return string.Empty;

        }

        /// <summary>
        /// Uses the fallback chain in GetIdentity, so outside a service call this gives the
        /// process's Windows account name.
        /// </summary>
        public static string GetUserFromContext()
        {
            return GetIdentity().Name;
        }

        /// <summary>
        /// Builds an unsecured TCP channel to a fixed address and wraps it in an OperationContext,
        /// giving code that reads OperationContext something to work with outside a real call.
        /// CreateChannel does not connect, so nothing is sent while building it.
        /// </summary>
        public static OperationContext CreateFakeOperationContext<T>()
        {
            var nb = CreateNetTcpBinding(SecurityMode.None, MessageCredentialType.None);
            
            var endPointAddress = new EndpointAddress(new Uri("net.tcp://www.fake.com"));
            var channelFactory = new ChannelFactory<T>(nb, endPointAddress);

            if (channelFactory == null)
                throw new Exception("Non può essere nullo!");

            var serviceProxy = channelFactory.CreateChannel();


            // The cast works because WCF channel proxies also implement IContextChannel; T must be
            // a service contract interface, or the factory rejects it.
            return new OperationContext((IContextChannel)serviceProxy);
        }
    }
}

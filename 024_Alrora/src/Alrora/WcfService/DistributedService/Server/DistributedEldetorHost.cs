/*
 * Hosts a WCF net.tcp endpoint on the loopback address, port 8081, that serves one
 * EldetorServerService instance under the IRemoteAlrora contract. SetupRemoteAlroraService builds
 * the instance and URI and hands them to SetupServiceHost, which binds with certificate message
 * credentials, loads the server certificate and opens the host. Stop aborts whatever host
 * _serviceHost holds.
 */
using System;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;

namespace Alrora.WcfService.DistributedService.Server
{
    public partial class DistributedEldetorHost : IStartable
    {
        /// <summary>
        /// Null until SetupServiceHost runs, which the null-conditional in Stop allows for.
        /// </summary>
        private System.ServiceModel.ServiceHost _serviceHost;
        /// <summary>
        /// Must be non-null when SetupServiceHost runs; otherwise the resulting exception is caught
        /// there and only printed.
        /// </summary>
        private InstallConfiguration _eldetorConfig;
        private EldetorServerService _eldetorAlroraServer;

        private static readonly ILogger Log = LogManager.GetLogger( "DistributedEldetorHost" );

        public void Start()
        {
            StartEldetorHost();
        }

        public void Stop()
        {
            // Abort ends the host at once without waiting for calls in progress; any exception is
            // swallowed so Stop never throws.
            try
            {
                _serviceHost?.Abort();
            }
            catch
            {
            }
        }

        private void SetupRemoteAlroraService()
        {
            // Alrora Server To Alrora Server
            _eldetorAlroraServer = new EldetorServerService();

            var builder = new UriBuilder( "net.tcp", "127.0.0.1", 8081, "AlroraServer/" );

            SetupServiceHost(
                builder.Uri,
                typeof(IRemoteAlrora),
                _eldetorAlroraServer );
        }

        public EldetorServerService Service => _eldetorAlroraServer;

        private void SetupServiceHost( Uri uri, Type contract, object implementation )
        {
            try
            {
                // With an object instead of a type, WCF serves every call from this single
                // instance.
                _serviceHost = new System.ServiceModel.ServiceHost( implementation, new[] { uri } );
                var serviceEndpoint = _serviceHost.AddServiceEndpoint( contract,
                            WcfHelpers.CreateNetTcpBinding( SecurityMode.TransportWithMessageCredential,
                                MessageCredentialType.Certificate ), uri );

                {
                    WcfHelpers.TurnOnExceptionHandling(_serviceHost);

                    // Takes the LocalMachine\My certificate whose issuer is CN=<name>; if none
                    // matches, SetCertificate throws.
                    _serviceHost.Credentials.ServiceCertificate.SetCertificate(
                        StoreLocation.LocalMachine,
                        StoreName.My,
                        X509FindType.FindByIssuerDistinguishedName,
                        $"CN={_eldetorConfig.MasterCertificateFriendlyName}" );

                    _serviceHost.Credentials.ClientCertificate.Authentication
                        .RevocationMode = X509RevocationMode.NoCheck;
                    _serviceHost.Credentials.ClientCertificate.Authentication
                        .CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
                }

                // All credential settings come first because an opened host's description can no
                // longer change.
                _serviceHost.Open();
                Console.WriteLine( "Started Server at uri {0}", uri );
            }
            catch ( Exception ex )
            {
                // Errors go only to the console; callers are not told.
                Console.WriteLine( "Error starting the server at uri {0} {1}", uri, ex );
            }
        }

        private class AcceptAllCertificateValidator : X509NTAuthChainTrustValidator
        {
            // to disable validation of peer certificate we just override the Validate method
            // which does nothing
            public override void Validate( X509Certificate2 certificate )
            {
            }
        }
    }
}

using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Alrora.Core.Internal
{
    public static class CertificateHelper
    {
        /// <summary>
        /// Determines whether a given certificate name is self signed.
        /// </summary>
        /// <param name="certName">Name of the certificate</param>
        public static bool IsCertificateSelfSigned(string certName)
        {
            // Returns true only when X509NTAuthChainTrustValidator rejects the certificate's chain.
            // A certificate it accepts is chain-trusted and gives false; any other exception gives
            // false too, including the one raised when no certificate matches.
            try
            {
                var selfSignedValidator = new X509NTAuthChainTrustValidator();
                selfSignedValidator.Validate(GetCertificate(certName));
                return false;
            }
            catch (SecurityTokenValidationException)
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an X509 certificate if it exists in the local machine store
        /// </summary>
        /// <param name="certName">Name of the certificate</param>
        public static X509Certificate2 GetCertificate(string certName)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                // FindBySubjectName matches part of the subject, and validOnly is false, so
                // expired or untrusted certificates are included.
                var certs = store.Certificates.Find(X509FindType.FindBySubjectName, certName, false);

                // The first match wins, or null if there is none.
                return certs.Cast<X509Certificate2>().FirstOrDefault();
            }
            finally
            {
                // The store is closed even when Find throws.
                store.Close();
            }
        }
    }
}

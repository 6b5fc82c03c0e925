using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Alrora.Core
{
    public static class Certificate
    {
        /// <summary>
        /// Makes a self-signed certificate for the subject (e.g. "CN=Alrora") valid between the
        /// two times, with a new 2048-bit RSA key usable for TLS server and client authentication,
        /// and returns it with its private key as PFX bytes protected by the password.
        /// </summary>
        public static byte[] CreateSelfSignCertificatePfx(string distinguishedName, DateTime startTime, DateTime endTime, string password = null)
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest(new X500DistinguishedName(distinguishedName), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                    new OidCollection { new Oid("1.3.6.1.5.5.7.3.1"), new Oid("1.3.6.1.5.5.7.3.2") }, false));

                using (var certificate = request.CreateSelfSigned(new DateTimeOffset(startTime), new DateTimeOffset(endTime)))
                {
                    return certificate.Export(X509ContentType.Pfx, password);
                }
            }
        }
    }
}

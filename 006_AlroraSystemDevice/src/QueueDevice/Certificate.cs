using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// Makes the queue's self-signed SSL certificate.
    /// </summary>
    public static class Certificate
    {
        /// <summary>
        /// A self-signed RSA (2048 bit, SHA-256) certificate for the subject, valid between the two dates,
        /// with its private key, as PFX bytes protected by the password.
        /// </summary>
        public static byte[] CreateSelfSignCertificatePfx(string subjectName, DateTime startDate, DateTime endDate, string password)
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest(subjectName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (var certificate = request.CreateSelfSigned(startDate, endDate))
                    return certificate.Export(X509ContentType.Pfx, password);
            }
        }
    }
}

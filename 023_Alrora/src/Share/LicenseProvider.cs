/*
 * Exposes a LicenseInfo given at construction through ILicenseInfoProvider, returning the same
 * instance on every read.
 */
using System.Security.Cryptography;
using Alrora.License;

namespace Alrora.Share
{
    public class LicenseProvider : ILicenseInfoProvider
    {
        private readonly LicenseInfo _licenseInfo;

        public LicenseProvider(LicenseInfo licenseInfo)
        {
            _licenseInfo = licenseInfo;
        }

        public LicenseInfo LicenseInfo
        {
            get {
                return _licenseInfo;
            }
        }
    }
}

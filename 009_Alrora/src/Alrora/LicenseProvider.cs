/*
 * Holds the license info passed to the constructor and returns that same reference through a
 * read-only property for ILicenseInfoProvider callers.
 */
using Alrora.Share;
using Alrora.License;

namespace Alrora
{
    public class LicenseProvider : ILicenseInfoProvider
    {
        private readonly Alrora.License.LicenseInfo _licenseInfo;

        /// <summary>
        /// The argument is stored without a check, so passing null makes LicenseInfo return null.
        /// </summary>
        public LicenseProvider(Alrora.License.LicenseInfo licenseInfo)
        {
            _licenseInfo = licenseInfo;
        }

        public Alrora.License.LicenseInfo LicenseInfo
        {
            get { return _licenseInfo; }
        }
    }
}

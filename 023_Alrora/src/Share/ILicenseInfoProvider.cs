/*
 * Exposes the current license information to code that depends on licensing.
 */
using Alrora.License;

namespace Alrora.Share
{
    public interface ILicenseInfoProvider
    {
        LicenseInfo LicenseInfo { get; }
    }
}

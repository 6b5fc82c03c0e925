/*
 * License kinds, stored as 16-bit values to match the Int16 that LicenseValidator writes and
 * reads.
 */
namespace Alrora.License
{
	public enum LicenseType : short
	{
		None,
		Empty,
		Hardware,
		User,
		Trial
	};
}

/*
 * ExistingSqlServer is 0, so it is the default value.
 */
namespace Alrora.Share
{
	public enum AlroraDatabaseType
	{
		ExistingSqlServer,
		LocalDB
	}
}

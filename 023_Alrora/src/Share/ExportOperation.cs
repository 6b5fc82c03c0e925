/*
 * Overwrite is 0 and is therefore the default when unset.
 */
namespace Alrora.Share
{
	public enum ExportOperation
	{
		Overwrite,
		Append
	}
}

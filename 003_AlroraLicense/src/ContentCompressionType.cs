/*
 * Names the two compression options for content, None or GZip.
 */
namespace Alrora.License
{
	public enum ContentCompressionType
	{
		None,
		GZip
	}
}

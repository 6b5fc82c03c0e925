/*
 * Names the two encodings content can take, Text or Binary.
 */
namespace Alrora.License
{
	public enum ContentEncodingType
	{
		Text,
		Binary
	}
}

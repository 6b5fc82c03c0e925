/*
 * Names how much content is encrypted: nothing, credentials, or all.
 */
namespace Alrora.License
{
	public enum ContentEncryptionType
	{
		None,
		Credentials,
		All
	}
}

/*
 * Distinguishes informational entries from errors; Informational is the default value 0.
 */
namespace Alrora.RemoteAgent.Common
{
	public enum Severity
	{
		Informational,
		Error
	}
}

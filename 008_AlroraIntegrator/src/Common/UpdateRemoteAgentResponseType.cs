/*
 * Result of an agent update; UpdateSuccessful is 0, the default value.
 */
namespace Alrora.Integrator.Common
{
	public enum UpdateRemoteAgentResponseType
	{
		UpdateSuccessful,
		UpdateFailedRowversionMismatch
	}
}

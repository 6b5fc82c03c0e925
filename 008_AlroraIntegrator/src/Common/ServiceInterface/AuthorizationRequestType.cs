/*
 * Authorization action; None is 0, the value of an unset field.
 */
namespace Alrora.Integrator.Common.ServiceInterface
{
	public enum AuthorizationRequestType
	{
		None,
		Authorize,
		Deauthorize
	}
}

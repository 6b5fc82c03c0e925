/*
 * Empty reply type; it holds no data and declares no data contract.
 */
namespace Alrora.Integrator.Common
{
	public class UpdateChannelConfigurationResponse
	{
		public UpdateChannelConfigurationResponse()
		{
		}
	}
}

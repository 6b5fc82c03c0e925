/*
 * Member-less response that, unlike the request, has no DataContract attribute.
 */
namespace Alrora.RemoteAgent.Common
{
    public class UpdateChannelConfigurationResponse
    {
        public UpdateChannelConfigurationResponse() { }
    }
}

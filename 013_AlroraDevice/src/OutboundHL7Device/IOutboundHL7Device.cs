/*
 * Async queries for an outbound HL7 device's local endpoints and log location.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alrora.Device.OutboundHL7Device
{
	public interface IOutboundHL7Device
	{
		Task<List<string>> GetLocalEndpointsAsync();
		Task<string> GetHl7LogLocationAsync();
	}
}

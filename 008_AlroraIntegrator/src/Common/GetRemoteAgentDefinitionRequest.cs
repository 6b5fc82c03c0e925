/*
 * Empty data contract; the call itself is the request, with no parameters.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class GetRemoteAgentDefinitionRequest
	{
		/// <summary>
		/// Explicit constructor.
		/// </summary>
		public GetRemoteAgentDefinitionRequest()
		{
		}
	}
}

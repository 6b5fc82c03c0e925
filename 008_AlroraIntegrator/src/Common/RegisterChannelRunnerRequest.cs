/*
 * Empty data contract; the registration call itself carries the meaning.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class RegisterChannelRunnerRequest
	{
		/// <summary>
		/// Explicit constructor.
		/// </summary>
		public RegisterChannelRunnerRequest()
		{
		}
	}
}

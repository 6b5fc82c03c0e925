using System.ServiceModel;
using System.Threading.Tasks;

namespace Alrora.Integrator.Common
{
	/// <summary>
	/// Used to callback the client to provide statistics.
	/// </summary>
	[ServiceContract]
	public interface IClientCallback
	{
		[OperationContract]
		Task UpdateStatisticsAsync(RemoteAgentStatistics request);
	}
}

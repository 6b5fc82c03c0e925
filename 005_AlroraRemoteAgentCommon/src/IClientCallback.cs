/*
 * Declares a WCF contract with one operation pushing RemoteAgentStatistics to a client.
 */
using System.ServiceModel;
using System.Threading.Tasks;


namespace Alrora.RemoteAgent.Common
{
    [ServiceContract]
    public interface IClientCallback
    {
        [OperationContract]
        Task UpdateStatisticsAsync(RemoteAgentStatistics request);
    }
}

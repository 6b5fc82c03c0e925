using System.ServiceModel;
using System.Threading.Tasks;

namespace Alrora.Share
{
    /// <summary>
    /// class Conexxion callback interface for Run and Configure service
    /// </summary>
    [ServiceContract]
    public interface IClientCallback
    {
        /// <summary>
        /// Update statistic try send query on statistic to master for device table
        /// </summary>
        [OperationContract]
        Task UpdateStatisticsAsync(UpdateStatisticsRequest request);
    }
}

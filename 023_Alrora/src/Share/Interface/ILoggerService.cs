/*
 * WCF service contract with two task-returning operations: one takes a LogRequest, the other takes
 * no arguments.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Alrora.Share.Logger;

namespace Alrora.Share.Interface
{
    [ServiceContract]
    public interface ILoggerService
    {
        [OperationContract]
        Task LogAsync(LogRequest request);
        [OperationContract]
        Task PingAsync();
    }
}

using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Alrora.WcfService
{
    /// <summary>
    /// Answers whether this server runs the channels (holds the cluster lock).
    /// </summary>
    [ServiceContract]
    public interface IHealthCheck
    {
        [OperationContract]
        [WebGet]
        Stream Check();
    }
}

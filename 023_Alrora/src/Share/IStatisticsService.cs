/*
 * WCF contract returning an operational status; callers pass a long version value.
 */
using System.ServiceModel;

namespace Alrora.Share
{
    [ServiceContract]
    public interface IStatisticsService
    {
        [OperationContract]
        OperationalStatus GetOperationalStatus(long version);
    }
}

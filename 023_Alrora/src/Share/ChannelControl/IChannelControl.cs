/*
 * WCF duplex contract through which a client connects to or disconnects from a channel group by id
 * and receives calls on IChannelControlCallback.
 */
using System.ServiceModel;

namespace Alrora.Share.ChannelControl
{
    [ServiceContract(CallbackContract = typeof(IChannelControlCallback))]
    public interface IChannelControl
    {
        [OperationContract]
        void Connect(int channelGroupId);

        [OperationContract]
        void Disconnect(int channelGroupId);
    }
}

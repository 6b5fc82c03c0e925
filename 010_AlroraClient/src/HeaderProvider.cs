/*
 * Adds an "InstanceKey" header to each outgoing WCF request on endpoints carrying
 * HeaderProviderBehavior, but only while the server entity's InstanceKeyString is not blank.
 * Replies pass through unchanged.
 */
namespace Alrora.Client
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;
    using Alrora.Share;

    public class HeaderProvider : IClientMessageInspector
    {
        #region Instance Variables
        private readonly ServerVm m_ServerVm;
        #endregion

        #region Contructors and Destructors
        public HeaderProvider(ServerVm serverVm)
        {
            m_ServerVm = serverVm;
        }
        #endregion
        #region IClientMessageInspector Members

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // With a blank key the request is sent unmodified; returning null gives
            // AfterReceiveReply no correlation state.
            if (string.IsNullOrWhiteSpace(m_ServerVm.ServerEntity.InstanceKeyString))
                return null;
            // The request is replaced by a copy made from a buffer allowed up to int.MaxValue
            // bytes, and the header is added to that copy.
            var buffer = request.CreateBufferedCopy(int.MaxValue);
            request = buffer.CreateMessage();
            var proxyHeader = new ProxyHeader { InstanceKey = m_ServerVm.ServerEntity.InstanceKey };
            // The header is named "InstanceKey" in the "ELDETOR" namespace and carries the server's
            // InstanceKey wrapped in a ProxyHeader.
            var messageHeader = MessageHeader.CreateHeader("InstanceKey", "ELDETOR", proxyHeader);
            request.Headers.Add(messageHeader);
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
        #endregion
    }
}

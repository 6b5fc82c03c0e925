namespace Alrora.Client.ServiceProviders
{
    using System;
    using Alrora.Core;
    using Alrora.Share;

    /// <summary>
    /// Sends e-mail from the client the way the server does: the mail is queued as a raw message in
    /// the destination queue device, through the server that device belongs to.
    /// </summary>
    public class EmailProvider : IEmailService
    {
        public void QueueEmailMessage(Guid destinationQueueDeviceKey, SerializeableMailMessage message)
        {
            var proxyHost = (ServerMethodsProvider)Initializer.GetInstance<IProxyHost>();
            var server = proxyHost.GetDeviceVm(destinationQueueDeviceKey).Channel.Server;

            var queueMessage = MessageContext.CreateFrom(null, message);
            queueMessage.MessageType = "com.dalnolor.mail";
            queueMessage.Keywords = message.GetMailMessage().Subject;
            queueMessage.QueueTypeCode = "RawQueue";
            server.Proxy.QueueMessageAsync(destinationQueueDeviceKey, queueMessage).Wait();
        }
    }
}

/*
 * Queues an email by wrapping a serializable mail message into a queue message and handing it to
 * the repository proxy found for the destination key.
 */
using System;
using Alrora.Core;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share;

internal sealed class QueueEmailService : IEmailService
{
    public void QueueEmailMessage(Guid destinationQueueKey, SerializeableMailMessage message)
    {
        RepositoryProxy repositoryProxy = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(destinationQueueKey);
        System.Net.Mail.MailMessage mailMessage = message.GetMailMessage();
        Message queueMessage = MessageContext.CreateFrom(null, message);
        queueMessage.MessageType = "com.dalnolor.mail";
        // The MailMessage is built only to read its subject, which becomes the queue message's
        // keywords.
        queueMessage.Keywords = mailMessage.Subject;
        queueMessage.QueueTypeCode = "RawQueue";
        repositoryProxy.QueueMessage(queueMessage, destinationQueueKey);
    }
}

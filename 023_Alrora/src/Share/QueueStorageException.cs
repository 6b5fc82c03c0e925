using System;

namespace Alrora.Share
{
    /// <summary>
    /// Posting a message failed because its queue could not store it; the sender keeps the message.
    /// </summary>
    [Serializable]
    public class QueueStorageException : Exception
    {
        public QueueStorageException(string message)
            : base(message)
        {
        }

        public QueueStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

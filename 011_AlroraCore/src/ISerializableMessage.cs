namespace Alrora.Core
{
    /// <summary>
    /// Marks a queued message type that can travel between client and server (the queue's message
    /// entity implements it).
    /// </summary>
    public interface ISerializableMessage
    {
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Share.Threading
{
    /// <summary>
    /// A non-reentrant lock that can be taken synchronously, with a timeout or asynchronously, and
    /// released from any thread.
    /// </summary>
    public sealed class SimpleHybridLock : IDisposable
    {
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);

        public void Enter()
        {
            m_semaphore.Wait();
        }

        public void Enter(CancellationToken token)
        {
            m_semaphore.Wait(token);
        }

        public bool TryEnter(int millisecondsTimeout)
        {
            return m_semaphore.Wait(millisecondsTimeout);
        }

        public Task EnterAsync(CancellationToken token)
        {
            return m_semaphore.WaitAsync(token);
        }

        public void Leave()
        {
            m_semaphore.Release();
        }

        public void Dispose()
        {
            m_semaphore.Dispose();
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Share.Threading
{
    /// <summary>
    /// A lock that can be waited for with a timeout or asynchronously and released from any thread
    /// (so it may be held across awaits).
    /// </summary>
    public sealed class AsyncLock : IDisposable
    {
        private readonly SemaphoreSlim m_Semaphore = new SemaphoreSlim(1, 1);

        public bool TryEnter(int millisecondsTimeout)
        {
            return m_Semaphore.Wait(millisecondsTimeout);
        }

        public Task<bool> TryEnterAsync(int millisecondsTimeout)
        {
            return m_Semaphore.WaitAsync(millisecondsTimeout);
        }

        public void Leave()
        {
            m_Semaphore.Release();
        }

        public void Dispose()
        {
            m_Semaphore.Dispose();
        }
    }
}

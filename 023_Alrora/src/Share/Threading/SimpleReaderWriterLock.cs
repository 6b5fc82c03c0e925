using System;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Share.Threading
{
    public sealed class SimpleReaderWriterLock : IDisposable
    {

        private readonly SemaphoreSlim m_readerLock;
        private readonly int m_maxReaders;
        private readonly SimpleHybridLock m_writeLocker = new SimpleHybridLock();

        public SimpleReaderWriterLock(int maxReaders = 10)
        {
            m_maxReaders = maxReaders;
            // Initial and maximum count are both maxReaders, so at most that many readers hold the
            // lock at once.
            m_readerLock = new SemaphoreSlim(maxReaders, maxReaders);
        }

        public void EnterWriteLock()
        {
            EnterWriteLock(
                new CancellationToken());
        }

        public void EnterWriteLock(CancellationToken token)
        {
            // Serializes writers first, so two writers never each hold part of the reader slots
            // and wait on each other forever.
            m_writeLocker.Enter(token);
            //We don't know how many threads will be using readers
            //Wait until all readers are out of the way before allowing the writer lock to pass
            int i = 0;
            try
            {
                // Draining all m_maxReaders slots means no reader holds a slot once the loop
                // finishes; e.g. with 10 slots the writer waits 10 times.
                for (; i < m_maxReaders; ++i)
                    m_readerLock.Wait(token);
            }
            catch (Exception)
            {
                // Gives back only the slots taken before the failure, so a cancelled writer leaves
                // the reader count as it found it.
                if (i > 0)
                    m_readerLock.Release(i);
                m_writeLocker.Leave();
                throw;
            }
        }

        public async Task EnterWriteLockAsync()
        {
            await EnterWriteLockAsync(CancellationToken.None);
        }

        public async Task EnterWriteLockAsync(CancellationToken token)
        {
            await m_writeLocker.EnterAsync(token);
            //We don't know how many threads will be using readers
            //Wait until all readers are out of the way before allowing the writer lock to pass
            int i = 0;
            try
            {
                for (; i < m_maxReaders; ++i)
                    await m_readerLock.WaitAsync(token);
            }
            catch (Exception)
            {
                if (i > 0)
                    m_readerLock.Release(i);
                m_writeLocker.Leave();
                throw;
            }
        }

        public void ExitWriteLock()
        {
            //Release all readers that are waiting
            m_readerLock.Release(m_maxReaders);
            m_writeLocker.Leave();
        }

        public void EnterReadLock()
        {
            EnterReadLock(
                new CancellationToken());
        }

        public void EnterReadLock(CancellationToken token)
        {
            m_readerLock.Wait(token);
        }

        public async Task EnterReadLockAsync()
        {
            await m_readerLock.WaitAsync(CancellationToken.None);
        }

        public async Task EnterReadLockAsync(CancellationToken token)
        {
            await m_readerLock.WaitAsync(token);
        }

        public void ExitReadLock()
        {
            // Must pair with exactly one successful EnterReadLock; an extra release throws
            // SemaphoreFullException.
            m_readerLock.Release();
        }

        public int CurrentCount { get { return m_readerLock.CurrentCount; } }

        public void Dispose()
        {
            m_readerLock.Dispose();
            m_writeLocker.Dispose();
        }
    }
}

/*
 * A bounded first-in, first-out queue shared between threads, guarded by one private lock object
 * that also serves as the monitor for waiting. Blocking Enqueue and Dequeue wait on that monitor
 * until there is room or an item. A producer wakes waiters when the count goes from zero to one. A
 * consumer wakes waiters when the count drops to one below the limit. Clear wakes every waiter,
 * and enumeration and CopyTo work on copies taken under the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Alrora.Share
{
    public class BlockingQueue<T> : ICollection
    {
        private readonly object syncLock = new object();
        private readonly Queue<T> queue;
        /// <summary>
        /// Count at which Enqueue waits and TryEnqueue refuses; the parameterless constructor
        /// passes int.MaxValue, so in practice that queue never blocks producers.
        /// </summary>
        private readonly int sizeBeforeEnqueueBlocking;
        
        public BlockingQueue(): this(int.MaxValue)
        {
        }

        public BlockingQueue(int sizeBeforeEnqueueBlocking)
        {
            this.queue = new Queue<T>();
            this.sizeBeforeEnqueueBlocking = sizeBeforeEnqueueBlocking;
        }
        
        public void Enqueue(T item)
        {
            this.Enqueue(item, -1);
        }
        
        public bool Enqueue(T item, int millisecondsTimeout)
        {
            lock (this.syncLock)
            {
                // The check is a loop because PulseAll wakes every producer and another may fill
                // the freed slot first; a timeout of -1 waits without limit, and a timeout returns
                // false without adding the item.
                while (this.queue.Count == this.sizeBeforeEnqueueBlocking)
                {
                    try
                    {
                        if (!Monitor.Wait(this.syncLock, millisecondsTimeout))
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        // If the wait throws, for example on a thread interrupt, all waiters are
                        // pulsed so a signal this thread may have taken is not lost, then the
                        // exception is rethrown.
                        Monitor.PulseAll(this.syncLock);
                        throw;
                    }
                }

                this.queue.Enqueue(item);
                // Consumers can only be waiting while the queue is empty, so a pulse is needed
                // only when this item made the count 1.
                if (this.queue.Count == 1)
                {
                    Monitor.PulseAll(syncLock);
                }
            }

            return true;
        }
        
        /// <summary>
        /// Never waits: returns false straight away when the queue is at its limit.
        /// </summary>
        public bool TryEnqueue(T item)
        {
            lock(this.syncLock)
            {
                if (this.queue.Count == this.sizeBeforeEnqueueBlocking)
                {
                    return false;
                }

                this.queue.Enqueue(item);
                if (this.queue.Count == 1)
                {
                    Monitor.PulseAll(syncLock);
                }
            }

            return true;
        }
        
        public void Dequeue(out T item)
        {
            this.Dequeue(out item, -1);
        }
        
        public bool Dequeue(out T item, int millisecondsTimeout)
        {
            // Set before taking the lock so a timed-out call hands back default(T).
            item = default(T);
            lock (this.syncLock)
            {
                while (this.queue.Count == 0)
                {
                    try
                    {
                        if (!Monitor.Wait(this.syncLock, millisecondsTimeout))
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        Monitor.PulseAll(syncLock);
                        throw;
                    }
                }

                item = this.queue.Dequeue();
                // Producers can only be waiting if the queue was full; with limit 3, a dequeue
                // from 3 items leaves 2, which equals 3 - 1, so they are woken.
                if (this.queue.Count == (this.sizeBeforeEnqueueBlocking - 1))
                {
                    Monitor.PulseAll(syncLock);
                }
            }

            return true;
        }

        public bool TryDequeue(out T item)
        {
            lock(this.syncLock)
            {
                if (this.queue.Count == 0)
                {
                    item = default(T);
                    return false;
                }

                item = this.queue.Dequeue();
                if (this.queue.Count == (this.sizeBeforeEnqueueBlocking - 1))
                {
                    Monitor.PulseAll(syncLock);
                }
            }

            return true;
        }

        public bool TryPeek(out T item)
        {
            lock(this.syncLock)
            {
                if (this.queue.Count == 0)
                {
                    item = default(T);
                    return false;
                }

                item = this.queue.Peek();
            }

            return true;
        }

        public void Clear()
        {
            lock (this.syncLock)
            {
                this.queue.Clear();
                // Wakes blocked producers since there is room again; woken consumers recheck the
                // empty queue and go back to waiting.
                Monitor.PulseAll(this.syncLock);
            }
        }

        #region ICollection Members

        public bool IsSynchronized
        {
            // Reported as true because every member that touches the queue locks on the object
            // SyncRoot returns.
            get { return true; }
        }

        public int Count
        {
            get
            {
                lock (this.syncLock)
                {
                    return this.queue.Count;
                }
            }
        }

        public void CopyTo(T[] array, int index)
        {
            lock (this.syncLock)
            {
                this.queue.CopyTo(array, index);
            }
        }

        public void CopyTo(Array array, int index)
        {
            lock (this.syncLock)
            {
                // The items are first copied into a typed array so Array.CopyTo can place them
                // into an array of any element type.
                var localTargetArray = new T[this.queue.Count];
                this.queue.CopyTo(localTargetArray, 0);
                localTargetArray.CopyTo(array, index);
            }
        }

        public object SyncRoot
        {
            get { return this.syncLock; }
        }

        #endregion



        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            lock (this.syncLock)
            {
                // Enumerates a snapshot, so the lock is released on return and later changes do
                // not affect the enumerator.
                return this.queue.ToArray().GetEnumerator();
            }
        }
        #endregion
    }
}

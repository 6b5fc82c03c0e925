/*
 * Keeps only the newest items up to Limit: each Enqueue appends to a concurrent queue, then drops
 * the oldest items, and ToList returns them oldest first.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Share
{
    public class FixedSizedQueue<T>
    {
        private ConcurrentQueue<T> q = new ConcurrentQueue<T>();
        private int _limit;

        public int Limit
        {
            get { return _limit; }
            set { _limit = value; }
        }

        /// <summary>
        /// Enqueues the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void Enqueue(T obj)
        {
            q.Enqueue(obj);
            // Limit starts at zero, so until it is set, each enqueued item is dropped at once.
            while (q.Count > Limit)
            {
                T outObj;
                if (!q.TryDequeue(out outObj)) return;
            }
        }

        public List<T> ToList()
        {
            return q.ToList();
        }
    }
}

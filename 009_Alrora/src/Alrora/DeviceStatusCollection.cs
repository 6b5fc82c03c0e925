/*
 * Queues device status items by device key so that each device waits in the queue at most once,
 * with later changes merged into the entry already waiting. A dictionary maps each key to its
 * linked-list node; the node stays in the map after Dequeue and is appended again on the next
 * changed status, while MarkedForEnQueue records whether it is currently in the list. The
 * collection takes no locks itself.
 */
using System.Collections.Generic;
using System.Linq;
using Alrora.Share;

namespace Alrora
{
    public class DeviceStatusCollection : IEnumerable<DeviceStatusItem>, System.Collections.ICollection
    {
        readonly LinkedList<Entry> m_linkedList = new LinkedList<Entry>();
        readonly Dictionary<System.Guid, LinkedListNode<Entry>> m_deviceStatusItemMap = new Dictionary<System.Guid, LinkedListNode<Entry>>();

        private class Entry
        {
            public Entry(DeviceStatusItem item)
            {
                Item = item;
            }
            public DeviceStatusItem Item
            {
                get;
                private set;
            }

            public bool MarkedForEnQueue
            {
                get;
                set;
            }
        }

        public IEnumerator<DeviceStatusItem> GetEnumerator()
        {
            return m_linkedList.Select(entry => entry.Item).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        ///  Enqueue the queue list , if the item status has been changed 
        public void Enqueue(DeviceStatusItem item)
        {
            
            LinkedListNode<Entry> node;
            // An equal status changes nothing; a different one is copied into the stored item, so
            // a queued device keeps its place: enqueueing key 1, key 2, then a new status for key
            // 1 leaves order 1, 2 with Count 2.
            if (m_deviceStatusItemMap.TryGetValue(item.DeviceKey, out node))
            {
                var current = node.Value.Item;
                if (current.Equals(item))
                {
                    return;
                }
                else
                {
                    current.CopyFrom(item);
                }
            }
            else
            {
                node = new LinkedListNode<Entry>(new Entry(item));
                m_deviceStatusItemMap.Add(item.DeviceKey, node);
            }

            // Appends only when the node is not already linked, since LinkedList refuses a node
            // that still belongs to a list.
            if (!node.Value.MarkedForEnQueue)
            {
                node.Value.MarkedForEnQueue = true;
                m_linkedList.AddLast(node);
            }

        }

        public DeviceStatusItem Dequeue()
        {
            // On an empty queue First is null and RemoveFirst throws InvalidOperationException, so
            // Count should be checked before calling.
            var first = m_linkedList.First;
            m_linkedList.RemoveFirst();
            // Clearing the flag lets the next changed status for this device append the same node
            // again.
            first.Value.MarkedForEnQueue = false;
           
            return first.Value.Item;
        }

        #region ICollection Members

        void System.Collections.ICollection.CopyTo(System.Array array, int index)
        {
            if (array == null) throw new System.ArgumentNullException("array");
            if (index < 0 || index > array.Length) throw new System.ArgumentOutOfRangeException("index", string.Format("The value specified is invalid. Verify count is not less than zero. Count: {0}", index));
            if ((array.Length - index) < Count) throw new System.ArgumentException("The destination array is not long enough to copy all the items in the collection. Check array index and length.");
            // Items are copied in queue order, oldest first.
            foreach (var x in this.m_linkedList)
            {
                array.SetValue(x.Item, index++);
            }
        }


        public int Count
        {
            get { return m_linkedList.Count; }
        }

        object m_syncRoot;
        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                if (m_syncRoot == null)
                {
                    // CompareExchange makes every caller receive the same object even if several
                    // create one at the same time.
                    System.Threading.Interlocked.CompareExchange<object>(ref m_syncRoot, new object(), null);
                }
                return m_syncRoot;
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        #endregion
    }



}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alrora.Core
{
    /// <summary>
    /// Circular array that does not reallocate anything at any time
    /// </summary>
    /// <remarks>Not a generically available version.</remarks>
    public class CircularArray<T> : IEnumerable<T>
    {
        readonly T[] _list;
        /// <summary>
        /// Slot the next Add writes to; once the array is full it is also the oldest item's slot.
        /// </summary>
        int _newestIndex;

        int _itemCount;

        /// <summary>
        /// Items in the array.
        /// </summary>
        public int Count { get { return _itemCount; } }

        /// <summary>
        /// Allows access by relative index, where index 0 is the oldest item.
        /// </summary>
        public T this[int index]
        {
            get 
            {
                if (index >= _itemCount || index < 0)
                    throw new ArgumentOutOfRangeException("index", index, "Must be less than Count");
                // Not full: _newestIndex equals Count, so this reduces to index. Full, capacity 3
                // after adding a..e: _newestIndex is 2, so index 0 maps to slot 2, which holds c,
                // the oldest.
                return _list[(_newestIndex + index) % _itemCount];
            }
        }

        /// <summary>
        /// Set the collection to zero.
        /// </summary>
        public void Reset()
        {
            _newestIndex = 0;
            _itemCount = 0;
        }

        /// <summary>
        /// Add iten into the circular array.
        /// </summary>
        public void Add(T item)
        {
            _list[_newestIndex] = item;
            _newestIndex = (_newestIndex + 1) % _list.Length;

            // Count stops at capacity; from then on each Add overwrites the oldest item.
            if (_itemCount < _list.Length)
                _itemCount++;
        }

        /// <summary>
        /// Maximum capacity without reallocation
        /// </summary>
        public CircularArray(int capacity)
        {
            // Capacity must be at least 1; with 0, Add throws because the modulo divides by zero.
            _list = new T[capacity];
        }

        /// <summary>
        /// Debug routine
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(_list.GetLength(0) * 80);

            for (var i = 0; i < _itemCount; i++)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(i);
                sb.Append('{');
                sb.Append(this[i]);
                sb.Append("} ");
            }

            return sb.ToString();
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        internal class ForwardEnumerator<C> : IEnumerator<C>
        {
            readonly CircularArray<C> _array;
            int ptr = -1;

            public ForwardEnumerator(CircularArray<C> array)
            {
                _array = array;
            }

            public bool MoveNext()
            {
                // Count is read on every step, so adding during enumeration changes what later
                // positions return.
                return ++ptr < _array._itemCount;
            }

            public void Reset()
            {
                ptr = -1;
            }

            public object Current { get { return _array[ptr]; } }
            C IEnumerator<C>.Current { get { return _array[ptr]; } }

            public void Dispose()
            {
            }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new ForwardEnumerator<T>(this);
        }
    }
}

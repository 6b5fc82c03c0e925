namespace Alrora.Core
{
    /// <summary>
    /// A growable array with a fill length: callers write straight into Array from Length on and
    /// then move Length forward.
    /// </summary>
    public class Buffer<T>
    {
        private T[] array = new T[0];

        public T[] Array
        {
            get { return array; }
        }

        /// <summary>Number of items in use</summary>
        public int Length { get; set; }

        /// <summary>Free items after Length</summary>
        public int SpaceAvailable
        {
            get { return array.Length - Length; }
        }

        /// <summary>Grows the array, keeping its content, so that at least count items are free</summary>
        public void EnsureSpaceAvailable(int count)
        {
            if (SpaceAvailable >= count)
                return;
            T[] bigger = new T[Length + count];
            System.Array.Copy(array, bigger, Length);
            array = bigger;
        }

        public void Append(T[] data)
        {
            Append(data, 0, data.Length);
        }

        public void Append(T[] data, int offset, int count)
        {
            EnsureSpaceAvailable(count);
            System.Array.Copy(data, offset, array, Length, count);
            Length += count;
        }
    }
}

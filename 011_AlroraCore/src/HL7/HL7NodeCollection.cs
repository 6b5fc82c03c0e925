using System.Collections;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Positional list of HL7 nodes: the item at a position carries that position as its index
    /// (fields count from 0, the segment name; the other levels from 1). Asking for a position past
    /// the end with create fills the gap with empty nodes.
    /// </summary>
    public abstract class HL7NodeCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> items = new List<T>();
        private readonly int firstIndex;

        protected HL7NodeCollection(int firstIndex)
        {
            this.firstIndex = firstIndex;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int position]
        {
            get { return items[position]; }
        }

        public void Add(T item)
        {
            Attach(item, items.Count + firstIndex);
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        protected abstract void Attach(T item, int index);

        protected abstract T NewItem();

        protected abstract HL7Segment Segment { get; }

        /// <summary>Returns the node with the given index, creating it (and any before it) when create is set</summary>
        protected T GetOrCreateNode(int index, bool create, bool change)
        {
            int position = index - firstIndex;
            if (position < 0)
                return null;
            if (position < items.Count)
                return items[position];
            if (!create)
                return null;
            while (items.Count <= position)
                Add(NewItem());
            if (change && Segment != null)
                Segment.IsDirty = true;
            return items[position];
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>The fields of a segment; field 0 holds the segment name</summary>
    public class HL7FieldCollection : HL7NodeCollection<HL7Field>
    {
        private readonly HL7Segment segment;

        public HL7FieldCollection(HL7Segment segment) : base(0)
        {
            this.segment = segment;
        }

        protected override HL7Segment Segment => segment;

        protected override void Attach(HL7Field item, int index)
        {
            item.Segment = segment;
            item.Index = index;
        }

        protected override HL7Field NewItem() => new HL7Field();

        public HL7Field GetOrCreate(int index, bool create)
        {
            return GetOrCreateNode(index, create, true);
        }

        internal HL7Field GetOrCreate(int index, bool create, bool change)
        {
            return GetOrCreateNode(index, create, change);
        }
    }

    /// <summary>The repeats of a field</summary>
    public class HL7RepeatCollection : HL7NodeCollection<HL7Repeat>
    {
        private readonly HL7Field field;

        public HL7RepeatCollection(HL7Field field) : base(1)
        {
            this.field = field;
        }

        protected override HL7Segment Segment => field.Segment;

        protected override void Attach(HL7Repeat item, int index)
        {
            item.Field = field;
            item.Index = index;
        }

        protected override HL7Repeat NewItem() => new HL7Repeat();

        internal HL7Repeat GetOrCreate(int index, bool create, bool change)
        {
            return GetOrCreateNode(index, create, change);
        }
    }

    /// <summary>The components of a repeat</summary>
    public class HL7ComponentCollection : HL7NodeCollection<HL7Component>
    {
        private readonly HL7Repeat repeat;

        public HL7ComponentCollection(HL7Repeat repeat) : base(1)
        {
            this.repeat = repeat;
        }

        protected override HL7Segment Segment => repeat.GetSegment();

        protected override void Attach(HL7Component item, int index)
        {
            item.Repeat = repeat;
            item.Index = index;
        }

        protected override HL7Component NewItem() => new HL7Component();

        internal HL7Component GetOrCreate(int index, bool create, bool change)
        {
            return GetOrCreateNode(index, create, change);
        }
    }

    /// <summary>The subcomponents of a component</summary>
    public class HL7SubcomponentCollection : HL7NodeCollection<HL7Subcomponent>
    {
        private readonly HL7Component component;

        public HL7SubcomponentCollection(HL7Component component) : base(1)
        {
            this.component = component;
        }

        protected override HL7Segment Segment => component.GetSegment();

        protected override void Attach(HL7Subcomponent item, int index)
        {
            item.Component = component;
            item.Index = index;
        }

        protected override HL7Subcomponent NewItem() => new HL7Subcomponent();

        public HL7Subcomponent GetOrCreate(int index, bool create)
        {
            return GetOrCreateNode(index, create, true);
        }

        internal HL7Subcomponent GetOrCreate(int index, bool create, bool change)
        {
            return GetOrCreateNode(index, create, change);
        }
    }
}

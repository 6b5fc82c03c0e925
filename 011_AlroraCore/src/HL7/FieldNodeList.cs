/*
 * Gives typed access to the repeats of one segment field. The list stores only its Parent segment
 * and Field number and reads everything back through the segment, handing each repeat out as a new
 * T carrying Parent, Field and a Repeat number that starts at 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    #region FieldNodeList (for fields with repeats)

    public class FieldNodeList<T> : HL7Node, IEnumerable<T> where T : HL7Node, new()
    {
        public FieldNodeList(HL7Segment seg, int field)
            : base()
        {
            Parent = seg;
            Field = field;
        }

        public override void Set(string value)
        {
            // A null value becomes an empty string before the whole field is written to the parent
            // segment.
            Parent.Set(value ?? string.Empty, Field);
        }

        public override string ToString()
        {
            return Parent.Get(Field);
        }

        /// <summary>
        /// Adds another repeat and returns a typed DataFacet for manipulating it.
        /// </summary>
        public T Add()
        {
            // GetOrCreate ensures the field exists to hold the repeat; rep.Index is read after the
            // Add, so the wrapper uses the index the repeat has in the list.
            var field = Parent.GetOrCreate(Field);
            var rep = new HL7Repeat();
            field.Repeats.Add(rep);   // add an empty repeat - now we can get a data facet for it
            var newwrapper = new T { Parent = Parent, Field = Field, Repeat = rep.Index };
            return newwrapper;
        }

        /// <summary>
        /// Strongly typed version of the First() accessor in LINQ
        /// </summary>
        public T First
        {
            get
            {
                return this[1];
            }
        }

        public T this[int index]
        {
            get
            {
                // A new wrapper per call, with no check against Count.
                return new T { Parent = Parent, Field = Field, Repeat = index };
            }
        }

        public int Count
        {
            get
            {
                HL7Field fld = Parent.GetOrCreate(Field, false);
                // A null field, returned with the false argument, counts as zero repeats.
                return fld == null ? 0 : fld.Repeats.Count;
            }
        }

        #region Enumerator classes
        public struct Enumerator : IEnumerator<T>
        {
            private readonly int _repeats;
            private readonly HL7Node _node;
            private int _rep;

            public Enumerator(HL7Node node, int count)
            {
                _node = node;
                _repeats = count;
                _rep = 0;
            }

            public bool MoveNext()
            {
                // Pre-increment puts the first step on repeat 1; for Count 3 it returns true at 1,
                // 2, 3 and false at 4.
                return ++_rep <= _repeats;
            }

            public void Reset()
            {
                _rep = 0;
            }

            public T Current
            {
                get
                {
                    return new T { Parent = _node.Parent, Field = _node.Field, Repeat = _rep };
                }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public void Dispose()
            {
                // nothing

            }
        }
        #endregion

        #region IEnumerator

        public IEnumerator<T> GetEnumerator()
        {
            // Count is captured here, so repeats added mid-loop are not visited.
            return new Enumerator(this, Count);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    #endregion
}

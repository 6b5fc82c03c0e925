using System;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Addresses one position in a segment through a field, repeat, component and subcomponent path
    /// and reads and writes the value there.
    /// </summary>
    public class HL7Node
    {
        internal HL7Path _path;
        public HL7Path Path
        {
            get 
            {
                // The segment repeat is read from the segment each time, so the path follows the
                // segment if its repeat changes.
                _path.SegmentRepeat = this.Segment.Repeat;
                return _path;
            }
        }

        private HL7Segment _segment;
        internal HL7Segment Segment
        {
            get { return _segment; }
            set 
            { 
                _segment = value;
                _path.Segment = _segment.SegmentName;
            }
        }

        private HL7Node _parent;
        internal HL7Node Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal int Ordinal
        {
            set
            {
                if (this.Parent == null)
                {
                    // A top-level node that is not enumerable is fixed to repeat 1; an enumerable
                    // one keeps repeat 0.
                    var countAboveRepeat = (this as System.Collections.IEnumerable) == null ? 1 : 0;
                    _path.Field = value;
                    _path.Repeat = countAboveRepeat;
                    return;
                }

                this.Segment = this.Parent.Segment;
                this.Level = this.Parent.Level;
                this.Level += 1;
                // A child copies its parent's path and sets only the part for its own level:
                // component at level 1, subcomponent deeper.
                _path = this.Parent._path;
                if (this.Level == 1)
                    _path.Component = value;
                else
                    _path.Subcomponent = value;

                // A value node directly under a field has no subcomponent yet, so it points at the
                // first one.
                if (this._path.Subcomponent == 0 && this is HL7ValueNode)
                {
                    _path.Subcomponent = 1;
                }
            }

        }
        private int level;
        internal int Level
        {
            get { return level; }
            set { level = value; }
        }

        public virtual void Set(string value)
        {
            // Null is stored as an empty string.
            this.Segment.SetInternalValue(_path.Field, _path.Repeat, _path.Component, _path.Subcomponent, value ?? string.Empty);
        }

        public void Set(HL7Node node)
        {
            Set(node.ToString());
        }


        public T Convert<T>(HL7Node node) where T : HL7Node, new()
        {
            return new T { _parent = node._parent, Segment = node.Segment, _path = this._path };
        }

        public override string ToString()
        {
            return this.Segment.GetInternalValue(_path.Field, _path.Repeat, _path.Component, _path.Subcomponent);
        }

        public string Describe()
        {
            var val = this.ToString();
            if (!string.IsNullOrEmpty(val))
                return string.Format("{0}='{1}'", Path, val);
            return string.Format("{0}=null", Path);
        }
    }
}

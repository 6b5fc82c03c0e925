using System;
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Addresses one position in a segment through a field, repeat, component and subcomponent path
    /// and reads and writes the value there.
    /// </summary>
    /// <remarks>
    /// A node hangs either directly under a segment (it is then a field, its position the field
    /// number) or under another node (a component, or a subcomponent one level deeper). The typed
    /// segments and data types link their nodes under several names; each pair below sets the
    /// same parent and position, in any order, and the path is worked out when it is read.
    /// </remarks>
    public class HL7Node
    {
        private HL7Segment _segment;
        private HL7Node _parent;
        private int _position;
        private int _repeat;
        // Set on the node that stands for a whole segment (see the conversion below).
        private bool _isSegmentNode;

        public HL7Node()
        {
        }

        /// <summary>A field of a segment at the given position</summary>
        public HL7Node(int position, HL7Segment segment)
        {
            _position = position;
            _segment = segment;
        }

        /// <summary>
        /// A segment given where a parent node is expected stands for the segment itself, so nodes
        /// under it are its fields.
        /// </summary>
        public static implicit operator HL7Node(HL7Segment segment)
        {
            return new HL7Node { _segment = segment, _isSegmentNode = true };
        }

        internal HL7Path _path
        {
            get
            {
                if (_parent == null || _parent._isSegmentNode)
                {
                    // A top-level node that is not enumerable is fixed to repeat 1; an enumerable
                    // one keeps repeat 0 (the whole field).
                    int countAboveRepeat = (this as System.Collections.IEnumerable) == null ? 1 : 0;
                    var segment = this.Segment;
                    return new HL7Path(segment == null ? "" : segment.SegmentName, 1, _position, _repeat > 0 ? _repeat : countAboveRepeat, 0, 0);
                }

                // A child copies its parent's path and sets only the part for its own level:
                // component at level 1, subcomponent deeper.
                HL7Path path = _parent._path;
                if (this.Level == 1)
                    path.Component = _position;
                else
                    path.Subcomponent = _position;

                // A value node directly under a field has no subcomponent yet, so it points at the
                // first one.
                if (path.Subcomponent == 0 && this is HL7ValueNode)
                    path.Subcomponent = 1;
                return path;
            }
        }

        public HL7Path Path
        {
            get 
            {
                // The segment repeat is read from the segment each time, so the path follows the
                // segment if its repeat changes.
                HL7Path path = _path;
                path.SegmentRepeat = this.Segment.Repeat;
                return path;
            }
        }

        internal HL7Segment Segment
        {
            get { return _segment ?? (_parent == null ? null : _parent.Segment); }
            set { _segment = value; }
        }

        internal HL7Node Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal int Ordinal
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>0 for a field, 1 for a component, 2 and more for a subcomponent</summary>
        internal int Level
        {
            get { return _parent == null || _parent._isSegmentNode ? 0 : _parent.Level + 1; }
        }

        /// <summary>The repeat of a field; 0 leaves the default (1, or the whole field for a list)</summary>
        internal int Repeat
        {
            get { return _repeat; }
            set { _repeat = value; }
        }

        #region Names the typed segments and data types link a node by

        internal HL7Segment ParentSegment { get { return Segment; } set { Segment = value; } }
        internal HL7Segment segment { get { return Segment; } set { Segment = value; } }

        internal HL7Node SourceNode { get { return Parent; } set { Parent = value; } }
        internal HL7Node ParentNode { get { return Parent; } set { Parent = value; } }
        internal HL7Node parent { get { return Parent; } set { Parent = value; } }

        internal int Position { get { return _position; } set { _position = value; } }
        internal int StaticPosition { get { return _position; } set { _position = value; } }
        internal int SequenceNo { get { return _position; } set { _position = value; } }
        internal int Sequence { get { return _position; } set { _position = value; } }
        internal int FieldIndex { get { return _position; } set { _position = value; } }
        internal int fieldIndex { get { return _position; } set { _position = value; } }
        internal int FieldNumber { get { return _position; } set { _position = value; } }
        internal int Field { get { return _position; } set { _position = value; } }
        internal int Item { get { return _position; } set { _position = value; } }
        internal int index { get { return _position; } set { _position = value; } }

        #endregion

        #region Fields of the segment (used on the node standing for a segment)

        internal string Get(int field)
        {
            return this.Segment.GetValue(field, 0, 0, 0);
        }

        internal void Set(string value, int field)
        {
            this.Segment.SetValue(field, 0, 0, 0, value);
            this.Segment.IsDirty = true;
        }

        internal HL7Field GetOrCreate(int field, bool create = true)
        {
            return this.Segment.GetOrCreate(field, create);
        }

        #endregion

        public virtual void Set(string value)
        {
            // Null is stored as an empty string.
            HL7Path path = _path;
            this.Segment.SetValue(path.Field, path.Repeat, path.Component, path.Subcomponent, value ?? string.Empty);
            this.Segment.IsDirty = true;
        }

        public void Set(HL7Node node)
        {
            Set(node.ToString());
        }


        public T Convert<T>(HL7Node node) where T : HL7Node, new()
        {
            return new T { _parent = node._parent, _segment = node._segment, _position = this._position, _repeat = this._repeat };
        }

        public override string ToString()
        {
            HL7Path path = _path;
            return this.Segment.GetValue(path.Field, path.Repeat, path.Component, path.Subcomponent);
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

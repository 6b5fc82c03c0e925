/*
 * Provides typed leaf nodes that read and write a single subcomponent of a segment field.
 * HL7ValueNode works out its field, repeat, component and subcomponent from the node path on first
 * access. It then caches the HL7Subcomponent it finds or creates, and marks the segment dirty when
 * a write changes the value. DT and DTM add conversions to and from DateTimeOffset through
 * HL7DateTime.
 */
using System;

namespace Alrora.Core.HL7
{
    public class HL7ValueNode : HL7Node 
    {
        HL7Subcomponent valueNode;

        public HL7ValueNode()
        {
        }

        public HL7ValueNode(int position, HL7Segment segment)
            : base(position, segment)
        {
        }

        public string Value
        {
            get
            {
                // Reading does not create anything, so a missing field yields an empty string.
                InternalGetOrCreate();
                if (valueNode != null)
                    return valueNode.Value;
                return string.Empty;
            }
            set
            {
                // Writing creates the field and subcomponent if needed; the segment is marked
                // dirty only when the value actually changes.
                InternalGetOrCreate(true);
                if (valueNode.Value != value)
                {
                    valueNode.Value = value;
                    if (this.Segment != null)
                        this.Segment.IsDirty = true;
                }
            }
        }

        public override void Set(string value)
        {
            this.Value = value;
        }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Caches the subcomponent once it is found, so later calls skip the lookup. With create
        /// false, a missing field leaves valueNode null, and the next call tries again. A path
        /// component or subcomponent of 0 is read as 1.
        /// </summary>
        void InternalGetOrCreate(bool create=false)
        {
            if (valueNode != null)
                return;
                
            var segment = this.Segment.GetOrCreate(_path.Field, create);
            if (segment == null)
                return;
            
            this.valueNode = segment.GetOrCreate(_path.Repeat, _path.Component > 0 ? _path.Component : (byte)1, _path.Subcomponent > 0 ? _path.Subcomponent : (byte)1, create);
        }
    }

    public class DT : HL7ValueNode
    {
        public DT()
        {
        }

        public DT(int position, HL7Segment segment)
            : base(position, segment)
        {
        }

        /// <summary>
        /// When HL7DateTime cannot parse the value, dt is set to DateTimeOffset.MinValue and the
        /// result is false.
        /// </summary>
        public bool Get(out DateTimeOffset dt)
        {
            HL7DateTime hl7dt;
            if (HL7DateTime.TryParse(this.Value, out hl7dt))
            {
                dt = hl7dt.DateTimeOffset;
                return true;
            }
            dt = DateTimeOffset.MinValue;
            return false;
        }

        public void Set(DateTimeOffset dt, HL7DateTimeFormat format)
        {
            var hl7dt = new HL7DateTime(dt);
            this.Value = hl7dt.ToDTM(format, false);
        }
    }

    public class DTM : HL7ValueNode
    {
        public DTM()
        {
        }

        public DTM(int position, HL7Segment segment)
            : base(position, segment)
        {
        }

        public bool Get(out DateTimeOffset dt)
        {
            HL7DateTime hl7dt;
            if (HL7DateTime.TryParse(this.Value, out hl7dt))
            {
                dt = hl7dt.DateTimeOffset;
                return true;
            }
            dt = DateTimeOffset.MinValue;
            return false;
        }

        /// <summary>
        /// Unlike DT.Set, this lets the caller choose whether the time zone offset is written.
        /// </summary>
        public void Set(DateTimeOffset dt, HL7DateTimeFormat format, bool includeTimeZone)
        {
            var hl7dt = new HL7DateTime(dt);
            this.Value = hl7dt.ToDTM(format, includeTimeZone);
        }
    }
    public class FT : HL7ValueNode
    {
    }
    public class GTS : HL7ValueNode
    {
    }
    public class ID : HL7ValueNode 
    { 
        public ID()
        {
        }

        public ID(int position, HL7Segment segment)
            : base(position, segment)
        {
        }

    }
}

using System;
using System.Linq;
using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Represents an HL7 component, which can contain one or more subcomponents.
    /// </summary>
    public class HL7Component
    {
        private readonly HL7SubcomponentCollection subcomponents;
        private HL7Repeat repeat;
        private int index;
        
        /// <summary>
        /// Creates a new component.
        /// </summary>
        public HL7Component()
        {
            // The collection is given this component as its owner so its entries can reach the
            // owning message.
            this.subcomponents = new HL7SubcomponentCollection(this);
        }

        /// <summary>
        /// Gets the collection of subcomponents.
        /// </summary>
        public HL7SubcomponentCollection Subcomponents
        {
            get { return this.subcomponents; }
        }
        
        /// <summary>
        /// Gets the repeat that that this component belongs to.
        /// </summary>
        public HL7Repeat Repeat
        {
            get
            {
                return this.repeat;
            }
            internal set { this.repeat = value; }
        }

        /// <summary>
        /// Gets the index of this component in its collection.
        /// </summary>
        public int Index
        {
            get { return this.index; }
            internal set { this.index = value; }
        }

        /// <summary>
        /// Gets the segment that contains this component.
        /// </summary>
        /// <returns>The parent segment</returns>
        public HL7Segment GetSegment()
        {
            if (this.Repeat == null)
            {
                return null;
            }

            return this.Repeat.GetSegment();
        }

        /// <summary>
        /// Writes the encoded form of this component into the builder. A positive index writes only
        /// that subcomponent's raw value, unescaped; zero or less writes every subcomponent.
        /// </summary>
        internal void WriteDefault(StringBuilder sb, int subcomponentIndex)
        {
            if (subcomponentIndex > 0)
            {
                // Passing false looks the subcomponent up without adding one, so reading a missing
                // position leaves the component unchanged and appends nothing.
                HL7Subcomponent s = this.Subcomponents.GetOrCreate(subcomponentIndex, false);
                if (s != null)
                {
                    sb.Append(s.Value);
                }
            }
            else
            {
                // Always encodes with the default characters, not any set carried by the owning
                // message.
                EncodingCharacters enc = EncodingCharacters.Default;

                foreach (var s in this.Subcomponents)
                {
                    // Separators go before every subcomponent past index 1, which relies on
                    // indexes starting at 1.
                    if (s.Index > 1)
                    {
                        sb.Append(enc.Subcomponent);
                    }
                    sb.Append(s.EscapedValue);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this component is empty -
        /// meaning it has no subcomponents or only contains blank subcomponents.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // All returns true on an empty collection, so a component with no subcomponents
                // counts as empty.
                return this.Subcomponents.All(s => s.IsEmpty);
            }
        }

        /// <summary>
        /// Gets a string representing the entire component.
        /// </summary>
        /// <returns>A string containing the encoded component</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            this.WriteDefault(sb, 0);
            return sb.ToString();
        }

        /// <summary>
        /// Called after an edit so the owning message is flagged as changed. Does nothing while the
        /// component is not attached to a repeat, segment or message.
        /// </summary>
        internal void MessageChanged()
        {
            HL7Segment segment = this.GetSegment();

            if (segment != null)
            {
                if (segment.Message != null)
                {
                    segment.Message.IsDirty = true;
                }
            }
        }
    }
}

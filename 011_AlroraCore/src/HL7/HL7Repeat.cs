using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// One repeat of a field, holding its components.
    /// </summary>
    public class HL7Repeat
    {
        private readonly HL7ComponentCollection components;

        public HL7Repeat()
        {
            components = new HL7ComponentCollection(this);
        }

        public HL7ComponentCollection Components
        {
            get { return components; }
        }

        public HL7Field Field { get; internal set; }

        public int Index { get; internal set; }

        public HL7Segment GetSegment()
        {
            return Field?.Segment;
        }

        /// <summary>
        /// Writes one component (or one subcomponent of it), or with a component index of zero
        /// or less the whole repeat, in the default encoding.
        /// </summary>
        internal void WriteDefault(StringBuilder sb, int componentIndex, int subcomponentIndex)
        {
            if (componentIndex > 0)
            {
                HL7Component c = components.GetOrCreate(componentIndex, false, false);
                if (c != null)
                    c.WriteDefault(sb, subcomponentIndex);
                return;
            }
            EncodingCharacters enc = EncodingCharacters.Default;
            foreach (HL7Component c in components)
            {
                if (c.Index > 1)
                    sb.Append(enc.Component);
                c.WriteDefault(sb, 0);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteDefault(sb, 0, 0);
            return sb.ToString();
        }
    }
}

using System.Collections.Generic;
using System.Text;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// A field of a segment, holding its repeats. Repeat, component and subcomponent indexes are
    /// 1-based; an index of 0 addresses the whole field, repeat or component.
    /// </summary>
    public class HL7Field
    {
        private readonly HL7RepeatCollection repeats;

        public HL7Field()
        {
            repeats = new HL7RepeatCollection(this);
        }

        public HL7RepeatCollection Repeats
        {
            get { return repeats; }
        }

        public HL7Segment Segment { get; internal set; }

        public int Index { get; internal set; }

        public int Offset { get; set; }

        public string this[int repeat, int component, int subcomponent]
        {
            get { return ReadValue(repeat, component, subcomponent); }
        }

        public HL7Subcomponent GetOrCreate(int repeat, int component, int subcomponent, bool create)
        {
            return GetOrCreate(repeat, component, subcomponent, create, true);
        }

        public void SetValue(int repeat, int component, int subcomponent, string value)
        {
            WriteValue(repeat, component, subcomponent, value);
        }

        public IEnumerable<HL7Subcomponent> AllSubComponents()
        {
            foreach (HL7Repeat repeat in repeats)
                foreach (HL7Component component in repeat.Components)
                    foreach (HL7Subcomponent subcomponent in component.Subcomponents)
                        yield return subcomponent;
        }

        /// <summary>Reads the value at the given position in the default encoding</summary>
        internal string ReadValue(int repeat, int component, int subcomponent)
        {
            StringBuilder sb = new StringBuilder();
            if (repeat > 0)
            {
                HL7Repeat r = repeats.GetOrCreate(repeat, false, false);
                if (r != null)
                    r.WriteDefault(sb, component, subcomponent);
            }
            else
            {
                EncodingCharacters enc = EncodingCharacters.Default;
                foreach (HL7Repeat r in repeats)
                {
                    if (r.Index > 1)
                        sb.Append(enc.Repeat);
                    r.WriteDefault(sb, 0, 0);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sets the value at the given position. A whole field, repeat or component (index 0) is
        /// split with the default delimiters; a single subcomponent takes the value as it is.
        /// </summary>
        internal void WriteValue(int repeat, int component, int subcomponent, string value)
        {
            HL7Segment segment = Segment;
            EncodingCharacters enc = segment != null && segment.Message != null ? segment.Message.EncodingCharacters : EncodingCharacters.Default;
            EncodingCharacters def = EncodingCharacters.Default;
            if (value == null)
                value = string.Empty;
            if (repeat > 0 && component > 0 && subcomponent > 0)
            {
                GetOrCreate(repeat, component, subcomponent, true, true).SetValue(value, enc.EscapeValue(value), true);
                return;
            }
            string[] reps = repeat > 0 ? new[] { value } : value.Split(def.Repeat);
            if (repeat <= 0)
                repeats.Clear();
            for (int r = 0; r < reps.Length; r++)
            {
                int repIndex = repeat > 0 ? repeat : r + 1;
                HL7Repeat rep = repeats.GetOrCreate(repIndex, true, true);
                string[] comps = component > 0 ? new[] { reps[r] } : reps[r].Split(def.Component);
                if (component <= 0)
                    rep.Components.Clear();
                for (int c = 0; c < comps.Length; c++)
                {
                    int compIndex = component > 0 ? component : c + 1;
                    HL7Component comp = rep.Components.GetOrCreate(compIndex, true, true);
                    string[] subs = comps[c].Split(def.Subcomponent);
                    comp.Subcomponents.Clear();
                    for (int s = 0; s < subs.Length; s++)
                    {
                        string decoded = def.UnescapeValue(subs[s]);
                        comp.Subcomponents.GetOrCreate(s + 1, true, true).SetValue(decoded, enc.Equals(def) ? subs[s] : enc.EscapeValue(decoded), true);
                    }
                }
            }
            if (segment != null)
                segment.IsDirty = true;
        }

        /// <summary>Gets or creates the subcomponent at the given position (an index of 0 means 1)</summary>
        internal HL7Subcomponent GetOrCreate(int repeat, int component, int subcomponent, bool create, bool change)
        {
            HL7Repeat r = repeats.GetOrCreate(repeat > 0 ? repeat : 1, create, change);
            if (r == null)
                return null;
            HL7Component c = r.Components.GetOrCreate(component > 0 ? component : 1, create, change);
            if (c == null)
                return null;
            return c.Subcomponents.GetOrCreate(subcomponent > 0 ? subcomponent : 1, create, change);
        }

        public override string ToString()
        {
            return ReadValue(0, 0, 0);
        }
    }
}

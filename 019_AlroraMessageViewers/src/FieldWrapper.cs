/*
 * Wraps one HL7 field together with its position in the segment. It flattens every repeat,
 * component and subcomponent into a bindable list that keeps only the non-empty subcomponents. The
 * field's name is the segment name plus that position.
 */
#region Using Directives

using System.Collections.ObjectModel;
using Alrora.Core.HL7;

#endregion

namespace Alrora.MessageViewers
{
    public class FieldWrapper
    {
        private readonly HL7Field m_Field;
        private readonly int m_Index;
        private ObservableCollection<ComponentWrapper> m_Components;

        public FieldWrapper(HL7Field field, int index)
        {
            m_Field = field;
            m_Index = index;
            ParseField();
        }

        /// <summary>
        /// Called once from the constructor. It walks repeats, then components, then subcomponents,
        /// in order. Empty values are skipped, so the list may end up empty.
        /// </summary>
        private void ParseField()
        {
            foreach (var rpt in m_Field.Repeats)
            {
                foreach (var cmp in rpt.Components)
                {
                    foreach (var sub in cmp.Subcomponents)
                    {
                        if (sub.Value.Length > 0) Components.Add(new ComponentWrapper(sub));
                    }
                }
            }
        }

        public ObservableCollection<ComponentWrapper> Components
        {
            get { return m_Components ?? (m_Components = new ObservableCollection<ComponentWrapper>()); }
        }

        public string FieldName
        {
            get
            {
                // Keeps the segment path up to its first hyphen; for example, "PID-1" with index 5
                // gives "PID-5". If there is no hyphen, or it sits at position 0, the whole path
                // is kept.
                var hyphenIndex = m_Field.Segment.Path.HL7PathString.IndexOf('-');
                var segmentName = hyphenIndex > 0
                    ? m_Field.Segment.Path.HL7PathString.Substring(0, hyphenIndex)
                    : m_Field.Segment.Path.HL7PathString;
                return string.Format("{0}-{1}", segmentName, m_Index);
            }
        }

        public string FieldValue
        {
            get { return m_Field.Segment.Message[FieldName]; }
        }
    }
}

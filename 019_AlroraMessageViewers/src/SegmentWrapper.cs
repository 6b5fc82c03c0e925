/*
 * Wraps an HL7 segment. It lists the segment's non-empty fields as FieldWrappers numbered by
 * position, and exposes the segment's name and its text without that name.
 */
#region Using Directives

using System.Collections.ObjectModel;
using Alrora.Core.HL7;

#endregion

namespace Alrora.MessageViewers
{
    public class SegmentWrapper
    {
        private readonly HL7Segment m_Segment;
        private ObservableCollection<FieldWrapper> m_Fields;

        public SegmentWrapper(HL7Segment segment)
        {
            m_Segment = segment;

            var index = 0;
            foreach (var field in m_Segment.Fields)
            {
                // Field 0 is skipped but still counted, so kept fields are numbered from 1. An
                // empty field still advances the number.
                if (index == 0)
                {
                    index++;
                    continue;
                }

                var wrap = new FieldWrapper(field, index);
                if (wrap.FieldValue.Length > 0) Fields.Add(wrap);
                index++;
            }
        }

        public ObservableCollection<FieldWrapper> Fields
        {
            get { return m_Fields ?? (m_Fields = new ObservableCollection<FieldWrapper>()); }
        }

        public string SegmentName
        {
            get { return m_Segment.SegmentName; }
        }

        public string SegmentString
        {
            get
            {
                var s = m_Segment.ToString();
                // Drops the name prefix and the last character. For example, a 20-character string
                // with a 3-letter name gives Substring(3, 16).
                return s.Substring(SegmentName.Length, s.Length - (SegmentName.Length + 1));
            }
        }
    }
}

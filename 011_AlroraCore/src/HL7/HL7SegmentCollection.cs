using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// The segments of a message, in message order. Each segment's Repeat is its 1-based number
    /// among the segments with the same name.
    /// </summary>
    public class HL7SegmentCollection : IEnumerable<HL7Segment>
    {
        private readonly HL7Message message;
        private readonly List<HL7Segment> segments = new List<HL7Segment>();

        public HL7SegmentCollection(HL7Message message)
        {
            this.message = message;
        }

        public int Count
        {
            get { return segments.Count; }
        }

        public HL7Segment this[int index]
        {
            get { return segments[index]; }
        }

        public int IndexOf(HL7Segment segment)
        {
            return segments.IndexOf(segment);
        }

        /// <summary>Returns the segmentRepeat-th segment named segment, or null</summary>
        public HL7Segment Get(string segment, int segmentRepeat)
        {
            int count = 0;
            foreach (HL7Segment s in segments)
            {
                if (s.SegmentName == segment && ++count == segmentRepeat)
                    return s;
            }
            return null;
        }

        public List<HL7Segment> All(Func<HL7Segment, bool> predicate)
        {
            return segments.Where(predicate).ToList();
        }

        /// <summary>Number of segments with the given name</summary>
        public int GetCount(string segment)
        {
            return segments.Count(s => s.SegmentName == segment);
        }

        /// <summary>Number of repeats of the field the path points at (0 when the segment or field is missing)</summary>
        public int GetFieldRepeatCount(HL7Path path)
        {
            HL7Segment segment = Get(path.Segment, path.SegmentRepeat > 0 ? path.SegmentRepeat : 1);
            HL7Field field = segment?.GetOrCreate(path.Field, false);
            return field == null ? 0 : field.Repeats.Count;
        }

        public void Add(HL7Segment segment)
        {
            InternalAdd(segment, true);
        }

        public HL7Segment Append(HL7Segment segment)
        {
            InternalAdd(segment, true);
            return segment;
        }

        public HL7Segment Append(string segmentName)
        {
            return Append(segmentName, true);
        }

        public HL7Segment Append(string segmentName, bool change)
        {
            HL7Segment segment = new HL7Segment(segmentName);
            InternalAdd(segment, change);
            return segment;
        }

        public T Append<T>(T segment) where T : BaseSegment
        {
            InternalAdd(segment.Segment, true);
            return segment;
        }

        /// <summary>The first segment of the typed segment's name, wrapped as that type, or null</summary>
        public T FirstOrDefault<T>() where T : BaseSegment, new()
        {
            T typed = new T();
            HL7Segment segment = Get(typed.SegmentName, 1);
            if (segment == null)
                return null;
            typed.Segment = segment;
            return typed;
        }

        /// <summary>Every segment of the typed segment's name, each wrapped as that type</summary>
        public List<T> OfType<T>() where T : BaseSegment, new()
        {
            string name = new T().SegmentName;
            return segments.Where(s => s.SegmentName == name).Select(s => s.Cast<T>()).ToList();
        }

        /// <summary>Adds a segment to the end of the message; change marks the message dirty</summary>
        internal void InternalAdd(HL7Segment segment, bool change)
        {
            segment.Message = message;
            segment.BelongsToMessage = true;
            segment.Repeat = GetCount(segment.SegmentName) + 1;
            segments.Add(segment);
            if (change)
                message.IsDirty = true;
        }

        public bool Remove(HL7Segment segment)
        {
            bool removed = segments.Remove(segment);
            if (removed)
                Removed(segment);
            return removed;
        }

        /// <summary>Removes every segment matching the predicate and returns how many were removed</summary>
        public int Remove(Predicate<HL7Segment> match)
        {
            List<HL7Segment> removed = segments.Where(s => match(s)).ToList();
            foreach (HL7Segment segment in removed)
            {
                segments.Remove(segment);
                Removed(segment);
            }
            return removed.Count;
        }

        public void Clear()
        {
            segments.Clear();
        }

        private void Removed(HL7Segment segment)
        {
            segment.BelongsToMessage = false;
            segment.Message = null;
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (HL7Segment s in segments)
            {
                int n;
                counts.TryGetValue(s.SegmentName, out n);
                counts[s.SegmentName] = s.Repeat = n + 1;
            }
            message.IsDirty = true;
        }

        public IEnumerator<HL7Segment> GetEnumerator()
        {
            return segments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return segments.GetEnumerator();
        }
    }
}

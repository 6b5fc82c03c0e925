using System;
using System.Collections.Generic;
using Alrora.Core.HL7;

namespace Alrora.Core
{
    /// <summary>
    /// Resolves HL7 paths against another resolver (a message or parser), filling a repeat of -1
    /// ("the current one") from SegmentRepeat and FieldRepeat. Next moves the current repeats to
    /// the next field repeat, or else the next segment repeat, that the wildcard paths asked so far
    /// can reach, so an expression can be tried on each repeat in turn.
    /// </summary>
    public class HL7PathResolver : IPathResolver
    {
        private readonly List<HL7Path> m_WildcardPaths = new List<HL7Path>();

        public HL7PathResolver()
        {
            SegmentRepeat = 1;
            FieldRepeat = 1;
        }

        public IPathResolver Resolver { get; set; }

        public int SegmentRepeat { get; set; }

        public int FieldRepeat { get; set; }

        /// <summary>
        /// The value at the path, or null when it cannot be found.
        /// </summary>
        public string this[HL7Path path]
        {
            get
            {
                string value;
                return TryGet(path, out value) == SeekResult.Found ? value : null;
            }
        }

        public SeekResult TryGet(HL7Path path, out string val)
        {
            if (Resolver == null)
                throw new HL7PathResolverException("No resolver has been set to resolve the path " + path);

            if (path.SegmentRepeat == -1 || path.Repeat == -1)
            {
                if (!m_WildcardPaths.Contains(path)) m_WildcardPaths.Add(path);
                path = Resolve(path, SegmentRepeat, FieldRepeat);
            }
            return Resolver.TryGet(path, out val);
        }

        /// <summary>
        /// Back to the first repeats, forgetting the wildcard paths asked so far.
        /// </summary>
        public void Reset()
        {
            SegmentRepeat = 1;
            FieldRepeat = 1;
            m_WildcardPaths.Clear();
        }

        /// <summary>
        /// Moves to the next field repeat, else to the next segment repeat (first field repeat),
        /// that exists for one of the wildcard paths; false when there is none.
        /// </summary>
        public bool Next()
        {
            if (Resolver == null || m_WildcardPaths.Count == 0) return false;

            string value;
            foreach (var path in m_WildcardPaths)
            {
                if (path.Repeat != -1) continue;
                if (Resolver.TryGet(Resolve(path, SegmentRepeat, FieldRepeat + 1), out value) == SeekResult.Found)
                {
                    FieldRepeat++;
                    return true;
                }
            }

            foreach (var path in m_WildcardPaths)
            {
                if (path.SegmentRepeat != -1) continue;
                if (Resolver.TryGet(Resolve(path, SegmentRepeat + 1, 1), out value) != SeekResult.SegmentNotFound)
                {
                    SegmentRepeat++;
                    FieldRepeat = 1;
                    return true;
                }
            }
            return false;
        }

        private static HL7Path Resolve(HL7Path path, int segmentRepeat, int fieldRepeat)
        {
            return new HL7Path(path.Segment,
                path.SegmentRepeat == -1 ? segmentRepeat : path.SegmentRepeat,
                path.Field,
                path.Repeat == -1 ? fieldRepeat : path.Repeat,
                path.Component,
                path.Subcomponent);
        }
    }

    /// <summary>
    /// A path could not be resolved at all (for instance, no resolver was set).
    /// </summary>
    public class HL7PathResolverException : Exception
    {
        public HL7PathResolverException(string message) : base(message)
        {
        }
    }
}

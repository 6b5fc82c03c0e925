// Stand-in for Microsoft.Owin (PathString): an escaped request path.
using System;

namespace Microsoft.Owin
{
    public struct PathString
    {
        public static readonly PathString Empty = new PathString(string.Empty);

        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        /// <summary>True when this path is <paramref name="other"/> or lies below it; remaining gets the rest.</summary>
        public bool StartsWithSegments(PathString other, out PathString remaining)
        {
            var value = Value ?? string.Empty;
            var start = other.Value ?? string.Empty;
            if (value.StartsWith(start, StringComparison.OrdinalIgnoreCase) && (value.Length == start.Length || value[start.Length] == '/'))
            {
                remaining = new PathString(value.Substring(start.Length));
                return true;
            }
            remaining = Empty;
            return false;
        }

        public override string ToString() => Value ?? string.Empty;
    }
}

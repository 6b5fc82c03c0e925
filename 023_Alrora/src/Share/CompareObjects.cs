using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alrora.Share
{
    /// <summary>
    /// Compares two objects member by member (recursively, lists by position) and records each
    /// differing value as a ChangeTrackingDetail named by its member path.
    /// </summary>
    public class CompareObjects
    {
        public CompareObjects()
        {
            MaxDifferences = 1;
            ElementsToIgnore = new List<string>();
            Differences = new List<ChangeTrackingDetail>();
        }

        public int MaxDifferences { get; set; }

        public bool ComparePrivateProperties { get; set; }

        public bool ComparePrivateFields { get; set; }

        /// <summary>Member names left out of the comparison.</summary>
        public List<string> ElementsToIgnore { get; private set; }

        /// <summary>The differences found by the last Compare.</summary>
        public List<ChangeTrackingDetail> Differences { get; private set; }

        /// <summary>True when the objects are equal; otherwise Differences lists what differs.</summary>
        public bool Compare(object object1, object object2)
        {
            Differences = new List<ChangeTrackingDetail>();
            CompareValues(object1, object2, string.Empty, new HashSet<object>(ReferenceEqualityComparer.Instance));
            return Differences.Count == 0;
        }

        private void CompareValues(object a, object b, string path, HashSet<object> visited)
        {
            if (Differences.Count >= MaxDifferences || ReferenceEquals(a, b))
                return;
            if (a == null || b == null || a.GetType() != b.GetType())
            {
                Add(path, a, b);
                return;
            }
            var type = a.GetType();
            if (type.IsPrimitive || type.IsEnum || a is string || a is decimal || a is DateTime || a is Guid || a is TimeSpan || a is DateTimeOffset)
            {
                if (!a.Equals(b))
                    Add(path, a, b);
                return;
            }
            if (!visited.Add(a))
                return;
            if (a is IEnumerable)
            {
                var listA = ((IEnumerable)a).Cast<object>().ToList();
                var listB = ((IEnumerable)b).Cast<object>().ToList();
                for (var i = 0; i < Math.Max(listA.Count, listB.Count); i++)
                    CompareValues(i < listA.Count ? listA[i] : null, i < listB.Count ? listB[i] : null, path + "[" + i + "]", visited);
                return;
            }
            var flags = BindingFlags.Instance | BindingFlags.Public;
            foreach (var property in type.GetProperties(flags | (ComparePrivateProperties ? BindingFlags.NonPublic : 0)))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || ElementsToIgnore.Contains(property.Name))
                    continue;
                CompareValues(property.GetValue(a), property.GetValue(b), Join(path, property.Name), visited);
            }
            foreach (var field in type.GetFields(flags | (ComparePrivateFields ? BindingFlags.NonPublic : 0)))
            {
                if (ElementsToIgnore.Contains(field.Name))
                    continue;
                CompareValues(field.GetValue(a), field.GetValue(b), Join(path, field.Name), visited);
            }
        }

        private void Add(string path, object a, object b)
        {
            Differences.Add(new ChangeTrackingDetail
            {
                PropertyName = path,
                OriginalValue = a == null ? "(null)" : a.ToString(),
                NewValue = b == null ? "(null)" : b.ToString()
            });
        }

        private static string Join(string path, string name)
        {
            return string.IsNullOrEmpty(path) ? name : path + "." + name;
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}

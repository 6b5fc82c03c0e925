/*
 * Finds properties tagged with InvariantAttribute by reflection and copies their values from one
 * object to another. GetInvariantProperties builds a tree of InvariantProperty nodes and descends
 * into properties marked EvaluatePropertiesWithinThisComplexType. CopyFieldsMarkedInvariant walks
 * a source and target pair, copying Invariant properties directly and recursing into complex ones.
 * Both recursions carry a visited set so they stop on cycles, and the tree walk is also capped at
 * a depth of five.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alrora.Core
{
    /// <summary>
    /// One node of the tree built by GetInvariantProperties. ChildProperties holds a list only for
    /// EvaluatePropertiesWithinThisComplexType; for any other type it is null.
    /// </summary>
    public class InvariantProperty
    {
        public InvariantProperty(PropertyInfo property, InvariantAttribute attribute,
            List<InvariantProperty> childProperties)
        {
            Property = property;
            Attribute = attribute;
            ChildProperties = childProperties;
        }

        public PropertyInfo Property { get; }
        public InvariantAttribute Attribute { get; }
        public List<InvariantProperty> ChildProperties { get; }
    }

    /// <summary>
    ///     Provides the invariant property of an object
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InvariantAttribute : Attribute
    {
        private static readonly Type m_InvariantAttributeType = typeof(InvariantAttribute);

        public InvariantAttribute(InvariantType invariantType = InvariantType.Invariant)
        {
            InvariantType = invariantType;
        }

        public InvariantType InvariantType { get; }

        public static List<InvariantProperty> GetInvariantProperties(Type type)
        {
            var properties = new List<InvariantProperty>();

            var visited = new HashSet<string>();
            var nestingCount = 0;
            // nestingCount starts at 0 and is incremented before the check, so the top-level type
            // counts as depth 1.
            GetInvariantProperties(properties, "", type, visited, nestingCount);

            return properties;
        }

        private static void GetInvariantProperties(List<InvariantProperty> properties, string parentPropertyName,
            Type type, HashSet<string> visited, int nestingCount)
        {
            // The count is passed by value, so each branch tracks its own depth. A type at depth 5
            // still lists its properties, while one at depth 6 adds nothing.
            if (++nestingCount > 5) return;

            var props = type.GetProperties()
                .Where(p => p.IsDefined(m_InvariantAttributeType, true))
                .ToList();

            foreach (var property in props)
            {
                var key = $"{type.FullName}_{parentPropertyName}.{property.Name}}}";
                // A repeated key returns from the whole loop, not just this property, so any
                // remaining properties of this type are not listed.
                if (visited.Contains(key)) return;
                visited.Add(key);

                var custom = (InvariantAttribute) property.GetCustomAttribute(m_InvariantAttributeType);
                InvariantProperty pi;
                if (custom.InvariantType == InvariantType.EvaluatePropertiesWithinThisComplexType)
                {
                    pi = new InvariantProperty(property, custom, new List<InvariantProperty>());
                    // Children are looked up on the declared PropertyType, not on the runtime type
                    // of any value.
                    GetInvariantProperties(pi.ChildProperties, property.Name, property.PropertyType, visited,
                        nestingCount);
                }
                else
                {
                    pi = new InvariantProperty(property, custom, null);
                }

                properties.Add(pi);
            }
        }

        public static void CopyFieldsMarkedInvariant(object source, object target)
        {
            var visited = new HashSet<object>();
            CopyFieldsMarkedInvariant(source, target, visited);
        }

        private static void CopyFieldsMarkedInvariant(object source, object target, HashSet<object> visited)
        {
            // visited holds source objects compared by Equals and GetHashCode. A source met before
            // is skipped, which ends reference cycles.
            if (visited.Contains(source) || source == null) return;
            visited.Add(source);

            // The properties come from the source's runtime type but are set on target with the
            // same PropertyInfo. The target must therefore have these properties, or SetValue
            // throws.
            var props = source.GetType().GetProperties()
                .Where(p => p.IsDefined(m_InvariantAttributeType, true))
                .ToList();

            foreach (var property in props)
            {
                var custom = (InvariantAttribute) property.GetCustomAttribute(m_InvariantAttributeType);
                if (custom.InvariantType == InvariantType.Invariant)
                {
                    var vs = property.GetValue(source);
                    property.SetValue(target, vs);
                }
                else if (custom.InvariantType == InvariantType.EvaluatePropertiesWithinThisComplexType)
                {
                    var s = property.GetValue(source);
                    if (s == null) continue;
                    var t = property.GetValue(target);
                    // A null target member takes the source object itself, so both then share one
                    // instance. Otherwise the source's invariant members are copied into the
                    // existing target object.
                    if (t == null)
                        property.SetValue(target, s);
                    else
                        CopyFieldsMarkedInvariant(s, t, visited);
                }
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;

namespace Alrora.Core.Internal.DynamicInvoker
{
    /// <summary>
    /// Provides utility methods for working with reflection over types.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Gets all the accessible public instance methods defined by the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>All the public instance methods defined by the specified type.</returns>
        public static IEnumerable<MethodInfo> GetExportedMethods(Type type)
        {
            // Interfaces need a recursive walk because Type.GetMethods on an interface omits
            // members of its inherited interfaces; a class already reports inherited public
            // methods.
            ICollection<MethodInfo> allMethods =
                type.IsInterface ?
                    GetMembers(type, BindingFlags.Public | BindingFlags.Instance) :
                    type.GetMethods(BindingFlags.Public | BindingFlags.Instance);

            // For each excluded interface the type implements, collect the class methods that
            // implement it, so Dispose is dropped from the result; interfaces not implemented
            // contribute nothing.
            IEnumerable<MethodInfo> agregatedInterfacesMethods =
                _excludeInterfaces.SelectMany(i => GetInterfaceMethods(type, i));

            // Except compares MethodInfo equality and also removes duplicate entries from the
            // result.
            return
                allMethods
                    .Except(agregatedInterfacesMethods)
                    .Where(IsValidMethod);
        }

        /// <summary>
        /// Methods whose base definition is declared on object, such as ToString or Equals
        /// overrides, are hidden.
        /// </summary>
        private static readonly Type[] _excludeTypes = { typeof(object) };
        private static readonly Type[] _excludeInterfaces = { typeof(IDisposable) };

        private static ICollection<MethodInfo> GetMembers(Type type, BindingFlags flags)
        {
            // The set absorbs methods reached through several interface paths, so each appears
            // once.
            HashSet<MethodInfo> members = new HashSet<MethodInfo>();
            GetMembersRecursively(type, flags, members);
            return members;
        }

        private static void GetMembersRecursively(Type type, BindingFlags flags, HashSet<MethodInfo> members)
        {
            var newMembers = type.GetMethods(flags);
            members.UnionWith(newMembers);

            var interfaces = type.GetInterfaces();
            foreach (Type @interface in interfaces)
            {
                GetMembersRecursively(@interface, flags, members);
            }
        }

        private static bool IsValidMethod(MethodInfo methodInfo)
        {
            // GetBaseDefinition maps an override back to its first declaration, so overridden
            // object methods are still excluded; special names drop property accessors and event
            // add/remove methods.
            return (!_excludeTypes.Contains(methodInfo.GetBaseDefinition().DeclaringType))
                   && (!methodInfo.IsSpecialName);
        }

        private static IEnumerable<MethodInfo> GetInterfaceMethods(Type type, Type iface)
        {
            // GetInterfaceMap throws when the type does not implement the interface, so that case
            // yields an empty sequence instead.
            if (!iface.IsAssignableFrom(type))
            {
                return Enumerable.Empty<MethodInfo>();
            }

            if (type.IsInterface)
            {
                return iface.GetMethods(BindingFlags.Public | BindingFlags.Instance);
            }

            InterfaceMapping map = type.GetInterfaceMap(iface);
            return map.TargetMethods;
        }

        /// <summary>
        /// Helper method to retrieve the value of an attribute.
        /// </summary>
        /// <typeparam name="TAttribute">The attribute to look for.</typeparam>
        /// <typeparam name="TResult">The type of the value to retrieve.</typeparam>
        /// <param name="source">The source to look for the attribute on.</param>
        /// <param name="valueGetter">The function used to retrieve the desired value from the attribute.</param>
        /// <returns>The value found on the attribute, if the attribute exists on the source.</returns>
        public static TResult GetAttributeValue<TAttribute, TResult>(
            ICustomAttributeProvider source,
            Func<TAttribute, TResult> valueGetter)
            where TAttribute : Attribute
        {
            if (null == source)
            {
                throw new ArgumentNullException("source");
            }

            if (null == valueGetter)
            {
                throw new ArgumentNullException("valueGetter");
            }

            // Inherited attributes are not searched, only those declared directly on the source.
            var attributes = source.GetCustomAttributes(typeof(TAttribute), false).Cast<TAttribute>().ToList();
            if (attributes.Any())
            {
                // When several instances exist, only the first returned is used.
                var attribute = attributes[0];
                return valueGetter(attribute);
            }

            // A missing attribute yields default(TResult), e.g. null or 0, which callers cannot
            // tell apart from a getter that returned that value.
            return default(TResult);
        }
    }
}

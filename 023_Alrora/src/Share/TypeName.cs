using System;
using System.Reflection;

namespace Alrora.Share
{
    /// <summary>
    /// An assembly-qualified type name split into the type's full name and its assembly name.
    /// </summary>
    public class TypeName
    {
        /// <exception cref="ArgumentException">The text names no assembly.</exception>
        public TypeName(string assemblyQualifiedName)
        {
            var split = FindAssemblySeparator(assemblyQualifiedName);
            if (split < 0)
                throw new ArgumentException(string.Format("'{0}' is not an assembly-qualified type name.", assemblyQualifiedName));
            Name = assemblyQualifiedName.Substring(0, split).Trim();
            AssemblyName = new AssemblyName(assemblyQualifiedName.Substring(split + 1).Trim());
        }

        public string Name { get; private set; }

        public AssemblyName AssemblyName { get; private set; }

        /// <summary>The first comma outside generic argument brackets.</summary>
        private static int FindAssemblySeparator(string text)
        {
            var depth = 0;
            for (var i = 0; i < (text ?? string.Empty).Length; i++)
            {
                if (text[i] == '[') depth++;
                else if (text[i] == ']') depth--;
                else if (text[i] == ',' && depth == 0) return i;
            }
            return -1;
        }
    }
}

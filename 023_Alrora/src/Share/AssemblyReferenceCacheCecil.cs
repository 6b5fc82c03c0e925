using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alrora.Core;
using Mono.Cecil;

namespace Alrora.Share
{
    /// <summary>
    /// Alternative to the often buggy IL code analysis done in the actual implementation of the serialization.
    /// Excluding Alrora assemblies from protobuf code generation and instead allowing
    /// protobuf to work with the actual Attributes without any IL analysis.
    /// List of Alrora Cert Public Key Tokens should be extended as new certs are used.
    /// </summary>
    public class AssemblyReferenceCacheCecil
    {
        /// <summary>
        /// Public key tokens whose assemblies are left out of the returned references. Compared
        /// byte for byte by IsExcludedAssembly, so each entry must be the full 8-byte token.
        /// </summary>
        private static readonly List<byte[]> ExcludedAssemblyPublicKeyTokens;
        /// <summary>
        /// Keyed by the requesting assembly's full name, ignoring case. Each inner dictionary maps
        /// a referenced assembly's simple name to its AssemblyName.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, AssemblyName>> CacheByAssemblyName;
        private static readonly string AlroraAssemblyAttributeName;

        static AssemblyReferenceCacheCecil()
        {
            // Case-insensitive so names that differ only in casing share one cache entry.
            CacheByAssemblyName = new Dictionary<string, Dictionary<string, AssemblyName>>(StringComparer.OrdinalIgnoreCase);
            // Only the simple type name is kept, because Cecil attributes are matched by
            // AttributeType.Name rather than by loaded type.
            AlroraAssemblyAttributeName = typeof(AlroraAssemblyAttribute).Name;

            ExcludedAssemblyPublicKeyTokens = new List<byte[]>
                                              {
                                                  new byte[] { 0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89 },
                                                  new byte[] { 0x31, 0xbf, 0x38, 0x56, 0xad, 0x36, 0x4e, 0x35 },
                                                  new byte[] { 0xb0, 0x3f, 0x5f, 0x7f, 0x11, 0xd5, 0x0a, 0x3a },
                                                  new byte[] { 0x7c, 0xec, 0x85, 0xd7, 0xbe, 0xa7, 0x79, 0x8e },
                                                  new byte[] { 0x36, 0xff, 0x21, 0x96, 0xab, 0x56, 0x54, 0xb9 },
                                                  new byte[] { 0xaf, 0x08, 0x82, 0x9b, 0x84, 0xf0, 0x32, 0x8e }
                                              };
        }

        /// <summary>
        /// Get a dictionary of referenced assemblies according to the code of an assembly.
        /// </summary>
        /// <param name="assemblyPath">Path to the assembly.</param>
        /// <returns>Referenced assemblies.</returns>
        public static Dictionary<string, AssemblyName> GetReferencedAssemblies(string assemblyPath)
        {
            return GetReferencedAssemblies(AssemblyName.GetAssemblyName(assemblyPath));
        }

        /// <summary>
        /// Get a dictionary of referenced assemblies by an assembly name.
        /// </summary>
        /// <param name="assemblyName">Assembly name.</param>
        /// <returns>Referenced assemblies.</returns>
        public static Dictionary<string, AssemblyName> GetReferencedAssemblies(AssemblyName assemblyName)
        {
            Dictionary<string, AssemblyName> assemblyReferenceDictionary;
            // The outer lock is held only long enough to claim a slot. The slow Cecil read happens
            // under the per-assembly lock, so different assemblies can be resolved in parallel.
            lock (CacheByAssemblyName)
            {
                if (!CacheByAssemblyName.TryGetValue(assemblyName.FullName, out assemblyReferenceDictionary))
                {
                    assemblyReferenceDictionary = new Dictionary<string, AssemblyName>();
                    // The empty dictionary is published before it is filled. A concurrent caller gets
                    // the same instance and blocks on its lock until the fill is done.
                    CacheByAssemblyName.Add(assemblyName.FullName, assemblyReferenceDictionary);
                }
            }

            lock (assemblyReferenceDictionary)
            {
                // Count == 0 means not yet filled. If every reference was excluded, the dictionary
                // stays empty and the assembly is read again on each call.
                if (assemblyReferenceDictionary.Count == 0)
                {
                    AssemblyDefinition assemblyDefinition = AssemblyDefinition.ReadAssembly(AssemblyResolver.Instance.GetAssemblyPath(assemblyName, true));

                    // The root assembly is seeded first so that a reference cycle back to it is
                    // skipped by the ContainsKey check.
                    Dictionary<string, AssemblyReferenceHolder> referenceDictionary = new Dictionary<string, AssemblyReferenceHolder>(StringComparer.OrdinalIgnoreCase)
                                                                                      {
                                                                                          { assemblyDefinition.Name.FullName, new AssemblyReferenceHolder(assemblyDefinition.Name) }
                                                                                      };

                    CreateAssemblyNameReferenceCacheRec(referenceDictionary, assemblyDefinition);

                    // Excluded holders are dropped here, after the full walk, so their own
                    // references were still traversed.
                    foreach (var holder in referenceDictionary.Values.Where(p => !p.Exclude))
                        assemblyReferenceDictionary[holder.AssemblyNameReference.Name] = holder.AssemblyName;
                }
            }

            return assemblyReferenceDictionary;
        }

        /// <summary>
        /// Depth-first walk of every module's references. The shared dictionary doubles as the
        /// visited set, so each full name is read at most once and cycles end.
        /// </summary>
        private static void CreateAssemblyNameReferenceCacheRec(Dictionary<string, AssemblyReferenceHolder> assemblyReferenceDictionary, AssemblyDefinition assemblyDefinition)
        {
            foreach (ModuleDefinition module in assemblyDefinition.Modules)
            {
                foreach (AssemblyNameReference assemblyNameReference in module.AssemblyReferences)
                {
                    if (assemblyReferenceDictionary.ContainsKey(assemblyNameReference.FullName))
                        continue;

                    // The token check is done before any file access, so the flag survives even
                    // when the path lookup or read fails below.
                    bool exclude = IsExcludedAssembly(assemblyNameReference.PublicKeyToken);

                    try
                    {
                        string assemblyPath = AssemblyResolver.Instance.GetAssemblyPath(new AssemblyName(assemblyNameReference.FullName), true);
                        // An unresolvable reference is still recorded, keeping its token-based
                        // exclusion, but it is not walked further.
                        if (string.IsNullOrEmpty(assemblyPath) || !File.Exists(assemblyPath))
                        {
                            // SMO dynamically loads assemblies that our resolver does not know about. Therefore requesting the path will return nothing.
                            // We will just pipe the dummy through.
                            AddReference(assemblyReferenceDictionary, assemblyNameReference, exclude);
                            continue;
                        }

                        AssemblyDefinition referencedAssemblyDefinition = AssemblyDefinition.ReadAssembly(assemblyPath);
                        // A reference is also excluded when its assembly carries the Alrora
                        // attribute, which is found by name alone.
                        AddReference(assemblyReferenceDictionary, assemblyNameReference, exclude || referencedAssemblyDefinition.HasCustomAttributes && referencedAssemblyDefinition.CustomAttributes.Any(a => a.AttributeType.Name == AlroraAssemblyAttributeName));
                        CreateAssemblyNameReferenceCacheRec(assemblyReferenceDictionary, referencedAssemblyDefinition);
                    }
                    catch
                    {
                        // Any failure to resolve or read records the reference with only the
                        // token-based flag. The recursion stops for that branch, and the walk of
                        // siblings continues.
                        AddReference(assemblyReferenceDictionary, assemblyNameReference, exclude);
                    }
                }
            }
        }

        private static void AddReference(Dictionary<string, AssemblyReferenceHolder> dictionary, AssemblyNameReference assemblyNameReference, bool exclude)
        {
            // The first record wins. A later path that would set a different Exclude flag for the
            // same full name has no effect.
            if (!dictionary.ContainsKey(assemblyNameReference.FullName))
            {
                AssemblyReferenceHolder assemblyReferenceHolder = new AssemblyReferenceHolder(assemblyNameReference) { Exclude = exclude };
                dictionary.Add(assemblyNameReference.FullName, assemblyReferenceHolder);
            }
        }

        /// <summary>
        /// Pairs a Cecil reference with its exclusion flag during the walk.
        /// </summary>
        private class AssemblyReferenceHolder
        {
            public AssemblyReferenceHolder(AssemblyNameReference assemblyNameReference)
            {
                AssemblyNameReference = assemblyNameReference;
            }

            public AssemblyNameReference AssemblyNameReference { get; private set; }

            public bool Exclude { get; set; }

            public AssemblyName AssemblyName
            {
                get
                {
                    // Builds a new AssemblyName on every read; no instance is cached.
                    return new AssemblyName(AssemblyNameReference.FullName);
                }
            }
        }

        /// <summary>
        /// Check whether a certain PublicKeyToken is excluded from protobuf code generation.
        /// </summary>
        /// <param name="publicKeyToken"></param>
        /// <returns></returns>
        public static bool IsExcludedAssembly(byte[] publicKeyToken)
        {
            // Null or empty tokens belong to unsigned assemblies, and these are never excluded.
            if (publicKeyToken == null || publicKeyToken.Length == 0)
                return false;

            return ExcludedAssemblyPublicKeyTokens.Any(a => a.SequenceEqual(publicKeyToken));
        }
    }
}

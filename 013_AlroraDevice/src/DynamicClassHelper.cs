/*
 * Fills a DynamicClass with what it needs to compile: reference assembly paths, GAC references,
 * resource files and source files. A static constructor gathers the locations of a fixed set of
 * framework and application assemblies once, and every AddReferences call starts from that list.
 * Each Add method clears its target collection before filling it, so calling it again replaces the
 * previous inputs. A null input leaves that collection empty, or holding only the common
 * references. AddResources writes the resources to disk in the class's compile directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;

namespace Alrora.Device
{
    public static class DynamicClassHelper
    {
        /// <summary>
        /// Deduplicated file paths of the assemblies every dynamic class is compiled against; built
        /// once and never changed afterwards.
        /// </summary>
        private static readonly List<string> CheckedLocations;

        static DynamicClassHelper()
        {
            var checkedLocations = new List<string>
                                       {
                                           typeof (Uri).Assembly.Location,
                                           typeof (DependencyObject).Assembly.Location,
                                           typeof (IQueryable).Assembly.Location,
                                           typeof (HL7Message).Assembly.Location,
                                           typeof (BaseDevice).Assembly.Location,
                                           // reference to Share assemblies needed to log for dynamic code (Py sc)
                                           typeof (Logger).Assembly.Location,
                                           typeof (System.Xml.XmlDocument).Assembly.Location,
                                           typeof (System.Data.Entity.Core.Objects.DataClasses.IEntityWithKey).Assembly.Location
                                       };

            // remove any duplicates incase they were repeated
            CheckedLocations = checkedLocations.Distinct().ToList();
        }

        /// <summary>
        /// Hands back the same list instance held in CheckedLocations rather than building a new
        /// one on each call.
        /// </summary>
        public static IEnumerable<string> GetCommonReferences()
        {
            // We need to include all locations of the common assemblies....we are allowed to give fully qualified paths in the reference
            return CheckedLocations;
        }

        /// <summary>
        /// Order of entries: common assembly paths first, then paths of cached compressed
        /// assemblies, then resolved paths of non-GAC assemblies; GAC assemblies go into a separate
        /// list by name.
        /// </summary>
        public static void AddReferences(DynamicClass dynamicClass, IEnumerable<AssemblyFile> references)
        {
            dynamicClass.References.Clear();
            dynamicClass.GacReferences.Clear();
            dynamicClass.References.AddRange(CheckedLocations);

            // The common references were already added above, so a null list still yields a
            // compilable set of framework references.
            if (references == null)
            {
                return;
            }

            // Only entries that carry compressed bytes are handed to the resolver's cache, and
            // whatever it returns is added as further reference entries.
            dynamicClass.References.AddRange(AssemblyResolver.Instance.CacheAssemblies(references.Where(e => e.CompressedFileBytes != null)));
            dynamicClass.GacReferences.AddRange(references.Where(e => e.IsGac).Select(e => e.AssemblyName));
            
            // Materialised once so the loop and the final CodeBase read below walk the same
            // AssemblyFile objects, even when references is a lazily built sequence.
            var nonGacAssemblies = references.Where(e => !e.IsGac).ToList();
            foreach(AssemblyFile assembly in nonGacAssemblies)
            {
                // This overwrites CodeBase on the caller's AssemblyFile objects, so the resolved
                // path stays on them after this method returns.
                assembly.AssemblyName.CodeBase = AssemblyResolver.Instance.GetAssemblyPath(
                    assembly.AssemblyName, true);
            }
            dynamicClass.References.AddRange(nonGacAssemblies.Select(e => e.AssemblyName.CodeBase));
        }

        public static void AddResources(DynamicClass dynamicClass, IEnumerable<AssemblyFile> resources)
        {
            dynamicClass.Resources.Clear();

            if (resources == null)
            {
                return;
            }

            // WriteOutFiles is an iterator, so no file is written until AddRange enumerates it;
            // the disk writes happen on the next line.
            IEnumerable<string> paths = WriteOutFiles(dynamicClass, resources);
            dynamicClass.Resources.AddRange(paths);
        }

        private static IEnumerable<string> WriteOutFiles(DynamicClass dynamicClass, IEnumerable<AssemblyFile> resources)
        {
            foreach (AssemblyFile resource in resources)
            {
                // Resources share one directory keyed by Name, so two resources with the same Name
                // leave only the later bytes on disk while the path is listed twice.
                string path = Path.Combine(dynamicClass.CompileDirectory, resource.Name);
                File.WriteAllBytes(path, resource.GetFileBytes());
                yield return path;
            }
        }

        public static void AddSourceFiles(DynamicClass dynamicClass, IEnumerable<CodeFile> codeFiles)
        {
            dynamicClass.SourceFiles.Clear();

            if (codeFiles == null)
            {
                return;
            }

            // Each CodeFile becomes one SourceCodeFile, using its file name as Path and its Code
            // as the source text.
            dynamicClass.SourceFiles.AddRange(codeFiles.Select(e => new SourceCodeFile { Path = e.CodeFileName, SourceCode = e.Code }));
        }
    }


}

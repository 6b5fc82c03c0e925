/*
 * Resolves assembly load requests for the current AppDomain once Attach hooks AssemblyResolve.
 * Load first looks for an already loaded assembly with the same name and culture. Failing that, it
 * looks the lowercase name up in fixed tables of embedded resource names and inflates
 * deflate-compressed entries. It loads symbols alongside when a matching pdb resource is listed.
 * Names that resolve to nothing are recorded in IgnoreList, so repeat requests return null at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Costura
{
    static class AssemblyLoader
    {
        /// <summary>
        /// Keyed by the full requested display name; the bool value is never read, only the key's
        /// presence.
        /// </summary>
        static readonly Dictionary<string, bool> IgnoreList;
        /// <summary>
        /// Maps lowercase simple names, prefixed by culture for satellite assemblies, to resource
        /// names; a .zip suffix marks deflate-compressed content.
        /// </summary>
        static readonly Dictionary<string, string> AssemblyNames;
        /// <summary>
        /// Symbol resources keyed like AssemblyNames; only one assembly has a pdb entry, so the
        /// others load without symbols.
        /// </summary>
        static readonly Dictionary<string, string> SymbolNames;

        static AssemblyLoader()
        {
            IgnoreList = new Dictionary<string, bool>();

            AssemblyNames = new Dictionary<string, string>();
            AssemblyNames.Add("alrora.integrator.configuration", "costura.alrora.integrator.configuration.dll.zip");
            AssemblyNames.Add("ionic.zip", "costura.ionic.zip.dll.zip");
            AssemblyNames.Add("nlog", "costura.nlog.dll.zip");
            AssemblyNames.Add("topshelf", "costura.topshelf.dll.zip");


            SymbolNames = new Dictionary<string, string>();
            SymbolNames.Add("alrora.integrator.configuration", "costura.alrora.integrator.configuration.pdb.zip");

        }

        /// <summary>
        /// A null culture maps to the empty string, so that it compares equal to a neutral
        /// culture's empty Name.
        /// </summary>
        private static string GetCultureName(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                return "";
            }

            return cultureInfo.Name;
        }

        /// <summary>
        /// Linear scan of loaded assemblies, matching simple name and culture name
        /// case-insensitively; version and public key token are not compared, so any loaded version
        /// satisfies the request.
        /// </summary>
        private static Assembly ReadExistingAssembly(AssemblyName requestedAssemblyName)
        {
            var domain = AppDomain.CurrentDomain;

            foreach (var assembly in domain.GetAssemblies())
            {
                var assemblyName = assembly.GetName();

                if (!string.Equals(assemblyName.Name, requestedAssemblyName.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                if (!string.Equals(GetCultureName(assemblyName.CultureInfo), GetCultureName(requestedAssemblyName.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                return assembly;
            }

            return null;
        }

        /// <summary>
        /// Copies in 81920-byte chunks until Read returns 0, writing only the bytes actually read
        /// each time.
        /// </summary>
        static void Copy(Stream from, Stream to)
        {
            var buffer = new byte[81920];

            int read;

            while ((read = from.Read(buffer, 0, buffer.Length)) != 0)
            {
                to.Write(buffer, 0, read);
            }

        }

        /// <summary>
        /// A ".zip" name is inflated fully into a MemoryStream and rewound to position 0 before the
        /// resource and deflate streams are disposed, so the caller gets a standalone stream. Other
        /// names return the manifest resource stream directly.
        /// </summary>
        static Stream LoadStream(string fullName)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            if (fullName.EndsWith(".zip"))
            {
                using (var stream = executingAssembly.GetManifestResourceStream(fullName))
                using (var compressStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();

                    Copy(compressStream, memStream);

                    memStream.Position = 0;
                    return memStream;
                }
            }
            return executingAssembly.GetManifestResourceStream(fullName);
        }

        /// <summary>
        /// Returns null when the table has no entry for the name, which callers treat as "not
        /// embedded".
        /// </summary>
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }
            return null;
        }

        /// <summary>
        /// Sizes the buffer from stream.Length, so the stream must support Length, as both the
        /// MemoryStream and manifest resource streams do.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // Builds the table key. For example, a request for "NLog, Culture=fr" becomes
            // "fr.nlog", while a neutral "NLog" stays "nlog".
            var name = requestedAssemblyName.Name.ToLowerInvariant();

            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                name = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, name);
            }

            byte[] assemblyRawBytes;
            using (var assemblyStream = LoadStream(assemblyNames, name))
            {
                if (assemblyStream == null)
                    return null;

                assemblyRawBytes = ReadStream(assemblyStream);
            }

            using (var pdbStream = LoadStream(symbolNames, name))
            {
                if (pdbStream != null)
                {
                    var pdbRawBytes = ReadStream(pdbStream);
                    // With a pdb entry, the assembly is loaded from raw bytes together with its
                    // symbols.
                    return Assembly.Load(assemblyRawBytes, pdbRawBytes);
                }
            }

            return Assembly.Load(assemblyRawBytes);
        }

        /// <summary>
        /// The order is: ignore-list check, then already loaded assemblies, then embedded
        /// resources, then a normal Assembly.Load only for names whose flags are exactly
        /// Retargetable.
        /// </summary>
        public static Assembly Load(string embeddedResourceName)
        {
            if (IgnoreList.ContainsKey(embeddedResourceName))
            {
                return null;
            }

            var requestedAssemblyName = new AssemblyName(embeddedResourceName);

            var assembly = ReadExistingAssembly(requestedAssemblyName);
            if (assembly == null)
            {
                assembly = ReadFromEmbeddedResources(AssemblyNames, SymbolNames, requestedAssemblyName);
            }
            if (assembly == null)
            {
                // Records the miss before the Retargetable fallback runs, so a later request for
                // the same name returns null at the top even if that fallback succeeded.
                IgnoreList.Add(embeddedResourceName, true);
            }

            //add to ignore list if it's not found - in case anything tries to load again

            if (assembly == null && requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
            {
                // This code is needed for loading assembly of type "System.Runtime.InteropServices.WindowsRuntime, Version=255.255.255.255, Culture=neutral, PublicKeyToken=b77a5c561934e089, ContentType=WindowsRuntime"

                assembly = Assembly.Load(requestedAssemblyName);
            }

            return assembly;
        }

        private static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            // e.Name is the full display name, which also serves as the IgnoreList key.
            return Load(e.Name);
        }

        public static void Attach()
        {
            var appDomain = AppDomain.CurrentDomain;
            // Each call adds another handler, so Attach is meant to run once per AppDomain before
            // embedded assemblies are needed.
            appDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}

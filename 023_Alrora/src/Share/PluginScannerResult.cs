/*
 * Collects the results of a plugin scan: definitions found, assembly files, error messages and the
 * directory scanned.
 */
using System;
using System.Collections.Generic;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    [Serializable]
    public class PluginScannerResult
    {
        public PluginScannerResult()
        {
            // The lists are created here and their setters are private, so they are never null,
            // and callers add to them.
            Definitions = new List<Plugin>();
            AssemblyFiles = new List<AssemblyFile>();
            Errors = new List<string>();
        }
        public List<Plugin> Definitions { get; private set; }
        public List<AssemblyFile> AssemblyFiles { get; private set; }
        public List<string> Errors { get; private set; }
        public string AssemblyDirectory { get; set; }
    }
}

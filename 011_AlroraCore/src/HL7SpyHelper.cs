using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Alrora.Core
{
    /// <summary>
    /// Finds and starts the HL7Spy message viewer, looked for where the queue device expects it:
    /// "HL7Spy 2.0\HL7Spy.exe" or "VelreVan Software\HL7Spy\HL7Spy.exe" under Program Files (x86).
    /// </summary>
    public static class HL7SpyHelper
    {
        private static string FindExecutable()
        {
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if (string.IsNullOrEmpty(programFiles)) return null;
            return new[] { @"HL7Spy 2.0\HL7Spy.exe", @"VelreVan Software\HL7Spy\HL7Spy.exe" }
                .Select(p => Path.Combine(programFiles, p))
                .FirstOrDefault(File.Exists);
        }

        public static bool IsHL7SpyInstalled => FindExecutable() != null;

        /// <summary>
        /// Starts the viewer with the command line arguments (e.g. -lf="file" -e); does nothing when
        /// it is not installed.
        /// </summary>
        public static void LaunchHl7Spy(string arguments = null)
        {
            var executable = FindExecutable();
            if (executable == null) return;
            Process.Start(executable, arguments ?? string.Empty);
        }
    }
}

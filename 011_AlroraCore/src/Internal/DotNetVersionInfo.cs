/*
 * Reads the installed .NET Framework 4.x release number once, in the static constructor, from the
 * 32-bit view of the local machine registry, and turns it into a readable version label. Any
 * failure while opening or reading the key is swallowed. When no label results, the runtime
 * version from Environment.Version is used instead.
 */
using System;

using Microsoft.Win32;

namespace Alrora.Core.Internal
{
    public static class DotNetVersionInfo
    {
        // returns some version info about the installed .NET 4.x framework
        // (note that the .NET version is different than the assembly version)
        public static string VersionString { get; }
        /// <summary>
        /// Stays 0 when the registry value is missing or can't be read.
        /// </summary>
        public static int ReleaseKey { get; }

        static DotNetVersionInfo()
        {
            try
            {
                // Checking the version using >= enables forward compatibility.

                using (var rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                    .OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    // A missing key gives null through the ?. operator, so no value is read.
                    var value = rootKey?.GetValue("Release");
                    if (value != null)
                    {
                        // A Release value that is not a DWORD fails this cast and ends in the
                        // empty catch.
                        ReleaseKey = (int)value;
                        VersionString = GetVersionStringFromReleaseKey(ReleaseKey);
                    }
                }
            }
            catch
            {
            }
            if (string.IsNullOrEmpty(VersionString))
                VersionString = Environment.Version.ToString();
        }

        /// <summary>
        /// Checks the thresholds from highest to lowest and returns the first one releaseKey
        /// reaches, with the number appended. For example, 394806 passes 394802 and gives "4.6.2
        /// (394806)". Values above 460798 are labeled "+4.7", and values below 378389 give null.
        /// </summary>
        public static string GetVersionStringFromReleaseKey(int releaseKey)
        {
            // http://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx#net_b
            if (releaseKey > 460798)
                return string.Format("+4.7 ({0})", releaseKey);
            if (releaseKey >= 460798)
                return string.Format("4.7 ({0})", releaseKey);
            if (releaseKey >= 394802)
                return string.Format("4.6.2 ({0})", releaseKey);
            if (releaseKey >= 394254)
                return string.Format("4.6.1 ({0})", releaseKey);
            if (releaseKey >= 393295)
                return string.Format("4.6 ({0})", releaseKey);
            if (releaseKey >= 379893)
                return string.Format("4.5.2 ({0})", releaseKey);
            if (releaseKey >= 378675)
                return string.Format("4.5.1 ({0})", releaseKey);
            if (releaseKey >= 378389)
                return string.Format("4.5 ({0})", releaseKey);
            return null;
        }
    }
}

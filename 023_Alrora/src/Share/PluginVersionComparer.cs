using System;
using System.Collections.Generic;
using Alrora.Share.Entity;

namespace Alrora.Share
{
    /// <summary>
    /// Orders plug-ins by assembly version, then file version, then build time (unknown values first).
    /// </summary>
    public class PluginVersionComparer : IComparer<Plugin>
    {
        public int Compare(Plugin x, Plugin y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            var result = CompareVersions(x.AssemblyVersion, y.AssemblyVersion);
            if (result == 0)
                result = CompareVersions(x.FileVersion, y.FileVersion);
            if (result == 0)
                result = Nullable.Compare(x.BuildDateTime, y.BuildDateTime);
            return result;
        }

        private static int CompareVersions(string x, string y)
        {
            Version vx, vy;
            var hasX = Version.TryParse(x ?? string.Empty, out vx);
            var hasY = Version.TryParse(y ?? string.Empty, out vy);
            if (hasX && hasY) return vx.CompareTo(vy);
            return hasX.CompareTo(hasY);
        }
    }
}

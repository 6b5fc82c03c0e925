using System;
using System.Globalization;

namespace Alrora.Core
{
    public static class FileLengthToString
    {
        private static readonly string[] s_Units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// A byte count as text in 1024 steps, e.g. 1536 gives "1.5 KB" and 10 gives "10 B".
        /// </summary>
        public static string BytesToString(long byteCount)
        {
            if (byteCount == 0) return "0 " + s_Units[0];
            var bytes = Math.Abs(byteCount);
            var place = Math.Min((int)Math.Floor(Math.Log(bytes, 1024)), s_Units.Length - 1);
            var number = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * number).ToString(CultureInfo.CurrentCulture) + " " + s_Units[place];
        }
    }
}

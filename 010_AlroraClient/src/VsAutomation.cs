namespace Alrora.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices.ComTypes;
    using EnvDTE80;
    using Microsoft.Win32;

    /// <summary>
    /// Locates running Visual Studio instances through the COM Running Object Table so a caller can
    /// attach to the IDE that already has a given solution open.
    /// </summary>
    public class VsAutomation
    {
        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        private static extern void CreateBindCtx(int reserved, out IBindCtx ppbc);

        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        private static extern void GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

        /// <summary>
        /// Returns null when no running instance has a solution whose full path equals solutionPath
        /// exactly; the comparison is ordinal and case-sensitive, so the path casing must match
        /// what the IDE reports.
        /// </summary>
        public static DTE2 GetVsBySolution(string solutionPath)
        {
            List<DTE2> runningIDEInstances = new List<DTE2>();
            IRunningObjectTable runningObjectTable;
            GetRunningObjectTable(0, out runningObjectTable);

            IEnumMoniker monikerEnumerator;
            runningObjectTable.EnumRunning(out monikerEnumerator);
            // Reset makes enumeration start from the first registered moniker, whatever state the
            // enumerator arrived in.
            monikerEnumerator.Reset();

            // A zero pointer tells Next not to report the fetched count; the return value alone
            // ends the loop, since 0 (S_OK) means one moniker was written into the array.
            var ptrFetched = IntPtr.Zero;
            IMoniker[] monikers = new IMoniker[1];

            // Fetches one moniker at a time into the single-slot array, so monikers[0] always
            // holds the current entry.
            while (monikerEnumerator.Next(1, monikers, ptrFetched) == 0)
            {
                IBindCtx bindCtx;
                // GetDisplayName needs a bind context, and a new one is created for each moniker.
                CreateBindCtx(0, out bindCtx);

                string displayName;
                monikers[0].GetDisplayName(bindCtx, null, out displayName);

                // Only entries whose display name starts with "!VisualStudio" are treated as IDE
                // instances and cast to DTE2; all other registered objects are skipped.
                if (displayName.StartsWith("!VisualStudio"))
                {
                    object comObject;
                    runningObjectTable.GetObject(monikers[0], out comObject);
                    runningIDEInstances.Add((DTE2)comObject);
                }
            }

            return runningIDEInstances.FirstOrDefault(dte2 => dte2.Solution.FullName == solutionPath);
        }
    }
}

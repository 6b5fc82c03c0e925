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

        /// <summary>
        /// The ProgId of the newest Visual Studio automation server registered on this machine, or
        /// null when none is (the attach command is then disabled).
        /// </summary>
        public static string GetActivationType()
        {
            foreach (var progId in new[] { "VisualStudio.DTE.12.0", "VisualStudio.DTE.11.0", "VisualStudio.DTE.10.0" })
            {
                try
                {
                    if (Type.GetTypeFromProgID(progId) != null)
                        return progId;
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Attaches the debugger of the Visual Studio instance that has the solution open (or the
        /// given instance) to the process with the given id, and brings that instance forward.
        /// </summary>
        public static void AttachVs(DTE2 dte, string solutionPath, int processId)
        {
            dte = dte ?? GetVsBySolution(solutionPath);
            if (dte == null)
                throw new Exception(string.Format("No running Visual Studio has the solution {0} open.", solutionPath));

            MessageFilter.Register();
            try
            {
                foreach (Process2 process in dte.Debugger.LocalProcesses)
                {
                    if (process.ProcessID != processId)
                        continue;
                    process.Attach2();
                    dte.MainWindow.Activate();
                    return;
                }
                throw new Exception(string.Format("The process {0} was not found.", processId));
            }
            finally
            {
                MessageFilter.Revoke();
            }
        }

        /// <summary>
        /// Removes the COM message filter registered for automating Visual Studio.
        /// </summary>
        public static void UnRegisterFilter()
        {
            MessageFilter.Revoke();
        }

        /// <summary>
        /// Creates the Visual Studio solution of a custom device; with code files, references,
        /// resources or templates of a custom code device they are put into the project.
        /// </summary>
        public static void GenerateCustomDeviceProject(string solutionPath, string deviceName, string deviceDescription, string iconFileName,
            Alrora.Share.Language language, VisualStudioProjectCreation.AlroraProjectVisualStudio.StatusUpdate update,
            List<Alrora.Share.CodeFile> codeFiles, List<Alrora.Share.Entity.AssemblyFile> references, List<Alrora.Share.Entity.AssemblyFile> resources, List<Alrora.Share.CodeFile> templates)
        {
            Alrora.Device.WPFCustomCodeControlConfiguration configuration = null;
            if (codeFiles != null || references != null || resources != null || templates != null)
            {
                configuration = new Alrora.Device.WPFCustomCodeControlConfiguration { Language = language };
                (codeFiles ?? new List<Alrora.Share.CodeFile>()).ForEach(c => configuration.CodeFiles.Add(c));
                (templates ?? new List<Alrora.Share.CodeFile>()).ForEach(t => configuration.Templates.Add(t));
                (references ?? new List<Alrora.Share.Entity.AssemblyFile>()).ForEach(r => configuration.References.Add(r));
                (resources ?? new List<Alrora.Share.Entity.AssemblyFile>()).ForEach(r => configuration.Resources.Add(r));
            }
            VisualStudioProjectCreation.AlroraProjectVisualStudio.GenerateProject(solutionPath, deviceName, deviceDescription, iconFileName, update, configuration);
        }
    }
}

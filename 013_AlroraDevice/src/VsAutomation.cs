using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Alrora.Device
{
    /// <summary>
    /// Drives Visual Studio over COM (late bound DTE objects found in the Running Object Table) to
    /// debug custom code: find or open the debug project, attach to a process, set breakpoints.
    /// </summary>
    public static class VsAutomation
    {
        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);

        /// <summary>The running Visual Studio instances.</summary>
        private static IEnumerable<dynamic> GetRunningDtes()
        {
            var dtes = new List<dynamic>();
            IRunningObjectTable rot;
            IBindCtx ctx;
            if (GetRunningObjectTable(0, out rot) != 0 || CreateBindCtx(0, out ctx) != 0) return dtes;
            IEnumMoniker monikers;
            rot.EnumRunning(out monikers);
            var moniker = new IMoniker[1];
            while (monikers.Next(1, moniker, IntPtr.Zero) == 0)
            {
                string name;
                moniker[0].GetDisplayName(ctx, null, out name);
                if (!name.StartsWith("!VisualStudio.DTE", StringComparison.OrdinalIgnoreCase)) continue;
                object dte;
                if (rot.GetObject(moniker[0], out dte) == 0) dtes.Add(dte);
            }
            return dtes;
        }

        /// <summary>The Visual Studio instance whose debugger is attached to the process, or null.</summary>
        public static object GetVsObjectByAttachedProcessId(int processId)
        {
            foreach (var dte in GetRunningDtes())
            {
                foreach (dynamic process in dte.Debugger.DebuggedProcesses)
                {
                    if (process.ProcessID == processId) return dte;
                }
            }
            return null;
        }

        /// <summary>Whether the instance has the project open.</summary>
        public static bool DoesDteMatchSolution(object dte, string projectFile)
        {
            foreach (dynamic project in ((dynamic)dte).Solution.Projects)
            {
                if (string.Equals((string)project.FullName, projectFile, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        /// <summary>The Visual Studio instance that has the project open, or null.</summary>
        public static object GetVsObjectByProjectPath(string projectFile)
        {
            return GetRunningDtes().FirstOrDefault(dte => DoesDteMatchSolution(dte, projectFile));
        }

        /// <summary>Starts Visual Studio and opens the project; null when Visual Studio is not installed.</summary>
        public static object OpenProject(string projectFile)
        {
            var type = Type.GetTypeFromProgID("VisualStudio.DTE");
            if (type == null) return null;
            dynamic dte = Activator.CreateInstance(type);
            dte.MainWindow.Visible = true;
            dte.UserControl = true;
            dte.Solution.AddFromFile(projectFile, false);
            return dte;
        }

        /// <summary>Attaches the debugger to a local process.</summary>
        public static void Attach(object dte, int processId)
        {
            foreach (dynamic process in ((dynamic)dte).Debugger.LocalProcesses)
            {
                if (process.ProcessID == processId)
                {
                    process.Attach();
                    return;
                }
            }
        }

        /// <summary>Attaches the debugger to a process on a remote debugging monitor ("host:port").</summary>
        public static void AttachRemote(object dte, string qualifier, int processId)
        {
            dynamic debugger = ((dynamic)dte).Debugger;
            foreach (dynamic process in debugger.GetProcesses(debugger.Transports.Item("Remote"), qualifier))
            {
                if (process.ProcessID == processId)
                {
                    process.Attach();
                    return;
                }
            }
        }

        /// <summary>Sets the breakpoints (files of the debug project in the directory) that are not set yet.</summary>
        public static void AddBreakpoints(object dte, string directory, IEnumerable<Breakpoint> breakpoints)
        {
            dynamic debugger = ((dynamic)dte).Debugger;
            foreach (var breakpoint in breakpoints)
            {
                if (Find(dte, breakpoint).Any()) continue;
                debugger.Breakpoints.Add("", Path.Combine(directory, breakpoint.Filename), breakpoint.Line, breakpoint.Col);
            }
        }

        /// <summary>Deletes the Visual Studio breakpoints at the breakpoints' files and lines.</summary>
        public static void RemoveBreakpoints(object dte, IEnumerable<Breakpoint> breakpoints)
        {
            foreach (var breakpoint in breakpoints)
            {
                foreach (var found in Find(dte, breakpoint)) found.Delete();
            }
        }

        /// <summary>Deletes the Visual Studio breakpoints of the file that are not among the kept ones.</summary>
        public static void RemoveBreakpointsExcept(object dte, string fileName, IEnumerable<Breakpoint> kept)
        {
            foreach (dynamic found in ((dynamic)dte).Debugger.Breakpoints)
            {
                if (string.Equals(Path.GetFileName((string)found.File), fileName, StringComparison.OrdinalIgnoreCase)
                    && !kept.Any(k => k.Line == (int)found.FileLine))
                {
                    found.Delete();
                }
            }
        }

        private static List<dynamic> Find(object dte, Breakpoint breakpoint)
        {
            var result = new List<dynamic>();
            foreach (dynamic found in ((dynamic)dte).Debugger.Breakpoints)
            {
                if (string.Equals(Path.GetFileName((string)found.File), breakpoint.Filename, StringComparison.OrdinalIgnoreCase) && (int)found.FileLine == breakpoint.Line)
                    result.Add(found);
            }
            return result;
        }
    }
}

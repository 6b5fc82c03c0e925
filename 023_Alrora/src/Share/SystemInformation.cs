using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Ionic.Zip;

namespace Alrora.Share
{
    /// <summary>
    /// Facts about this machine and process for diagnostics, usage reports and bug reports.
    /// </summary>
    public static class SystemInformation
    {
        public static string MachineName => Environment.MachineName;

        /// <summary>The product version: the version of the share library.</summary>
        public static string AlroraVersion => typeof(SystemInformation).Assembly.GetName().Version.ToString();

        /// <summary>Machine, OS, runtime, process memory and uptime as text; with includeProcesses also the other processes.</summary>
        public static string GetDiagnosticInformation(bool includeProcesses = true)
        {
            var text = new StringBuilder();
            foreach (var item in Items())
                text.AppendFormat("{0}: {1}", item.Item1, item.Item2).AppendLine();
            if (includeProcesses)
            {
                text.AppendLine("Processes:");
                foreach (var process in Process.GetProcesses().OrderBy(p => p.ProcessName))
                {
                    using (process)
                        text.AppendFormat("  {0} ({1})", process.ProcessName, process.Id).AppendLine();
                }
            }
            return text.ToString();
        }

        public static XElement GetDiagnosticInformationXml()
        {
            return new XElement("Diagnostics", Items().Select(i => new XAttribute(i.Item1, i.Item2)));
        }

        /// <summary>A zip of the diagnostic text (after the given header) and the log files.</summary>
        public static byte[] GetBugReportData(string header)
        {
            using (var zip = new ZipFile { ParallelDeflateThreshold = -1 })
            using (var stream = new MemoryStream())
            {
                zip.AddEntry("Diagnostics.txt", header + Environment.NewLine + GetDiagnosticInformation());
                var logDirectory = AssemblyResolver.LogDirectory;
                if (!string.IsNullOrEmpty(logDirectory) && Directory.Exists(logDirectory))
                {
                    foreach (var file in Directory.GetFiles(logDirectory))
                    {
                        using (var log = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var copy = new MemoryStream())
                        {
                            log.CopyTo(copy);
                            zip.AddEntry("logs/" + Path.GetFileName(file), copy.ToArray());
                        }
                    }
                }
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        private static Tuple<string, string>[] Items()
        {
            var process = Process.GetCurrentProcess();
            return new[]
            {
                Tuple.Create("MachineName", MachineName),
                Tuple.Create("AlroraVersion", AlroraVersion),
                Tuple.Create("OSVersion", Environment.OSVersion.ToString()),
                Tuple.Create("Is64BitProcess", Environment.Is64BitProcess.ToString()),
                Tuple.Create("ClrVersion", Environment.Version.ToString()),
                Tuple.Create("ProcessorCount", Environment.ProcessorCount.ToString()),
                Tuple.Create("WorkingSet", process.WorkingSet64.ToString()),
                Tuple.Create("PrivateMemory", process.PrivateMemorySize64.ToString()),
                Tuple.Create("ProcessUptime", (DateTime.Now - process.StartTime).ToString()),
                Tuple.Create("MachineUptime", TimeSpan.FromMilliseconds(Environment.TickCount & int.MaxValue).ToString())
            };
        }
    }
}

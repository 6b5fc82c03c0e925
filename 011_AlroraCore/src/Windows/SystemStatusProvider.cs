using System;
using System.Diagnostics;
using System.Management;
using Microsoft.VisualBasic.Devices;

namespace Alrora.Core.Windows
{
    /// <summary>
    /// Static only: every value is read or primed once in the static constructor, and each of the
    /// three probes fails on its own without affecting the others.
    /// </summary>
    public class SystemStatusProvider
    {
        private static readonly PerformanceCounter m_CpuCounter;

        private static bool m_hasMemoryStatusSecurityIssues;
        private static bool m_hasPerformanceCounterSecurityIssues;

        static SystemStatusProvider()
        {
            try
            {
                var ci = new ComputerInfo();
                // Integer division truncates. For example, 8589934592 bytes / 1024 / 1024 gives
                // 8192 MB.
                TotalPhysicalMemoryInMB = (int)(ci.TotalPhysicalMemory / 1024 / 1024);
                // Appends the bitness, so the result reads like "<name> (64)".
                OSFullName = string.Format("{0} ({1})", ci.OSFullName, Environment.Is64BitOperatingSystem ? 64 : 32);
            }
            catch (Exception)
            {
                // Latches the flag. TotalPhysicalMemoryInMB stays 0, OSFullName stays null, and
                // GetAvailableMemoryInMB never queries again.
                m_hasMemoryStatusSecurityIssues = true;
            }

            try
            {
                m_CpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                // WMI and perf counter queries will always return invalid dataset if it isn't preceded by PerformanceCounter.NextValue() at least once.
                m_CpuCounter.NextValue();
            }
            catch (Exception)
            {
                m_hasPerformanceCounterSecurityIssues = true;
            }

            try
            {
                // The "=@" key selects the singleton Win32_OperatingSystem instance.
                var lastBootUpTime = new ManagementObject(@"\\.\root\cimv2:Win32_OperatingSystem=@");
                // A failure here is swallowed, leaving SystemStartDateTime at DateTime.MinValue.
                SystemStartDateTime = ManagementDateTimeConverter.ToDateTime(lastBootUpTime["LastBootUpTime"].ToString());
            }
            catch (Exception)
            {
            }
        }

        public static string OSFullName { get; private set; }

        /// <summary>
        /// Returns the MB available for memory
        /// </summary>
        /// <returns>Returns -1 if there are any security issues when trying to access the memory information</returns>
        public static int GetAvailableMemoryInMB()
        {
            if (!m_hasMemoryStatusSecurityIssues)
            {
                try
                {
                    var ci = new ComputerInfo();
                    return (int)(ci.AvailablePhysicalMemory / 1024 / 1024);
                }
                catch
                {
                    // After one failure every later call returns -1 without retrying.
                    m_hasMemoryStatusSecurityIssues = true;
                }
            }

            return -1;
        }

        public static int TotalPhysicalMemoryInMB { get; private set; }
        
        public static DateTime SystemStartDateTime { get; private set; }

        /// <summary>
        /// Gets the CPU current time
        /// </summary>
        /// <returns>Returns -1 if there are any security issues when trying to access the performance counter information</returns>
        public static int GetCpuUsePercentage()
        {
            if (!m_hasPerformanceCounterSecurityIssues)
            {
                try
                {
                    // This is the load since the previous NextValue call, truncated to a whole
                    // percent.
                    return (int)m_CpuCounter.NextValue();
                }
                catch
                {
                    m_hasPerformanceCounterSecurityIssues = true;
                }
            }

            return -1;
        }
    }
}

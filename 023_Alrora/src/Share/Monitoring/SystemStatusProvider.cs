/*
 * Reports machine status through static members. The static constructor reads total physical
 * memory, the OS name with its bitness and the last boot time once, and it primes a processor-time
 * counter. Each step has its own try, so one failure does not stop the others; a failure is logged
 * and leaves that value at its default (0, null or DateTime.MinValue). GetCpuUsePercentage and
 * GetAvailableMemoryInMB take a fresh reading on each call and return -1 when no reading can be
 * made.
 */
using System;
using System.Management;
using Microsoft.VisualBasic.Devices;
using System.Diagnostics;
using Alrora.Share.Logger;
using Alrora.Core;

namespace Alrora.Share.Monitoring {
    public class SystemStatusProvider
    {
        private static readonly ILogger Logger = LogManager.GetLogger("Alrora.Core.SystemStatusProvider");
        private static readonly PerformanceCounter CpuCounter;
        private static bool _noMemory;
        private static bool _noCpuUsage;
        private static string _osName;
        private static int _totalMemory;
        private static DateTime _startDateTime;

        static SystemStatusProvider()
        {
            try
            {
                var ci = new ComputerInfo();
                // Integer division from bytes to MB truncates; for example, 17179869184 bytes
                // gives 16384.
                TotalPhysicalMemoryInMB = (int)(ci.TotalPhysicalMemory / 1024 / 1024);
                OSFullName = string.Format("{0} {1}bit", ci.OSFullName,
                    Environment.Is64BitOperatingSystem ? 64 : 32);
            }
            catch (Exception e)
            {
                _noMemory = true;
                Logger.ErrorFormat(5519, "Exception getting memory info, memory stats will not be recorded: {0}",
                    e.GetExceptionChain(false));
            }

            try
            {
                CpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                // The first NextValue of a rate counter returns 0, so priming it here lets the
                // first GetCpuUsePercentage return a real reading.
                CpuCounter.NextValue();
            }
            catch (Exception e)
            {
                // If creation failed, CpuCounter stays null, and this flag keeps
                // GetCpuUsePercentage from touching it.
                _noCpuUsage = true;
                Logger.ErrorFormat(5520, "Exception getting CPU usage counters, CPU usage will not be recorded: {0}",
                    e.GetExceptionChain(false));
            }

            //Find start date
            try
            {
                var oSquaryString = new ManagementObject("Win32_OperatingSystem=@");
                // LastBootUpTime is a WMI datetime string, which ManagementDateTimeConverter turns
                // into a DateTime.
                SystemStartDateTime =
                    ManagementDateTimeConverter.ToDateTime(oSquaryString["LastBootUpTime"].ToString());

            }
            catch (Exception e)
            {
                Logger.ErrorFormat(5521, "Exception getting system start time, start time stats will not be recorded: {0}",
                    e.GetExceptionChain(false));
            }

        }

        public static string OSFullName
        {
            get { return _osName; }
            private set { _osName = value; }
        }

        public static int GetAvailableMemoryInMB()
        {
            try
            {
                var ci = new ComputerInfo();
                return (int)(ci.AvailablePhysicalMemory / 1024 / 1024);
            }
            catch
            {
                // This method never reads the flag, so each call tries again.
                _noMemory = true;
            }

            return (-1);
        }

        public static int TotalPhysicalMemoryInMB
        {
            get { return _totalMemory; }
            private set { _totalMemory = value; }
        }

        public static DateTime SystemStartDateTime
        {
            get { return _startDateTime; }
            private set { _startDateTime = value; }
        }

        public static int GetCpuUsePercentage()
        {
            if (!_noCpuUsage)
            {
                try
                {
                    // The reading covers all processors since the previous NextValue call; the
                    // cast truncates, so 37.8 becomes 37.
                    return (int)CpuCounter.NextValue();
                }
                catch
                {
                    // After one failure, every later call returns -1 without trying the counter
                    // again.
                    _noCpuUsage = true;
                }
            }

            return (-1);
        }

    }
}

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Alrora.Share;

namespace InstallWizardControl
{
    /// <summary>
    /// Installs, configures and controls a Windows service through the service control manager.
    /// </summary>
    public static class ServiceInstaller
    {
        private const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const uint SERVICE_ALL_ACCESS = 0xF01FF;
        private const uint SERVICE_WIN32_OWN_PROCESS = 0x10;
        private const uint SERVICE_INTERACTIVE_PROCESS = 0x100;
        private const uint SERVICE_AUTO_START = 0x2;
        private const uint SERVICE_ERROR_NORMAL = 0x1;
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;
        private const int SERVICE_CONFIG_DESCRIPTION = 1;
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        private const int ERROR_SERVICE_EXISTS = 1073;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SC_ACTION
        {
            public SC_ACTION_TYPE Type;
            public uint Delay;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            public string lpRebootMsg;
            public string lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr scManager, string serviceName, uint desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateService(IntPtr scManager, string serviceName, string displayName, uint desiredAccess, uint serviceType,
            uint startType, uint errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(IntPtr service, uint serviceType, uint startType, uint errorControl, string binaryPathName,
            string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_DESCRIPTION info);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_FAILURE_ACTIONS info);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr handle);

        /// <summary>
        /// Creates the service, or updates its configuration when it already exists, to start
        /// automatically under the given account (a null password for built-in accounts).
        /// </summary>
        public static void Install(string serviceName, string displayName, string description, bool interactive, string fileName, string account, string password)
        {
            var scm = OpenManager();
            try
            {
                var serviceType = SERVICE_WIN32_OWN_PROCESS | (interactive ? SERVICE_INTERACTIVE_PROCESS : 0);
                var service = CreateService(scm, serviceName, displayName, SERVICE_ALL_ACCESS, serviceType, SERVICE_AUTO_START, SERVICE_ERROR_NORMAL,
                    fileName, null, IntPtr.Zero, null, account, password);
                if (service == IntPtr.Zero)
                {
                    if (Marshal.GetLastWin32Error() != ERROR_SERVICE_EXISTS)
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to install service " + serviceName);

                    service = OpenExisting(scm, serviceName);
                    if (!ChangeServiceConfig(service, serviceType, SERVICE_AUTO_START, SERVICE_ERROR_NORMAL, fileName, null, IntPtr.Zero, null, account, password, displayName))
                    {
                        var error = Marshal.GetLastWin32Error();
                        CloseServiceHandle(service);
                        throw new Win32Exception(error, "Failed to update service " + serviceName);
                    }
                }

                try
                {
                    var info = new SERVICE_DESCRIPTION { lpDescription = description };
                    if (!ChangeServiceConfig2(service, SERVICE_CONFIG_DESCRIPTION, ref info))
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to set the description of service " + serviceName);
                }
                finally
                {
                    CloseServiceHandle(service);
                }
            }
            finally
            {
                CloseServiceHandle(scm);
            }
        }

        /// <summary>
        /// Sets the actions taken on the first, second and later failures; resetPeriod is in
        /// seconds, delay in milliseconds.
        /// </summary>
        public static void SetRecovery(string serviceName, SC_ACTION_TYPE firstFailure, SC_ACTION_TYPE secondFailure, SC_ACTION_TYPE subsequentFailures, int resetPeriod, int delay)
        {
            var scm = OpenManager();
            var service = IntPtr.Zero;
            var actions = new[] { firstFailure, secondFailure, subsequentFailures };
            var size = Marshal.SizeOf(typeof(SC_ACTION));
            var buffer = Marshal.AllocHGlobal(size * actions.Length);
            try
            {
                service = OpenExisting(scm, serviceName);
                for (var i = 0; i < actions.Length; i++)
                    Marshal.StructureToPtr(new SC_ACTION { Type = actions[i], Delay = (uint)delay }, buffer + i * size, false);

                var info = new SERVICE_FAILURE_ACTIONS { dwResetPeriod = resetPeriod, cActions = actions.Length, lpsaActions = buffer };
                if (!ChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS, ref info))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to set the recovery options of service " + serviceName);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                if (service != IntPtr.Zero) CloseServiceHandle(service);
                CloseServiceHandle(scm);
            }
        }

        /// <summary>
        /// SERVICE_UNKNOWN when the service is not installed.
        /// </summary>
        public static SERVICE_STATE GetServiceStatus(string serviceName)
        {
            using (var controller = new ServiceController(serviceName))
            {
                try
                {
                    return (SERVICE_STATE)controller.Status;
                }
                catch (InvalidOperationException)
                {
                    return SERVICE_STATE.SERVICE_UNKNOWN;
                }
            }
        }

        public static void StartService(string serviceName)
        {
            using (var controller = new ServiceController(serviceName))
            {
                if (controller.Status != ServiceControllerStatus.Running)
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
                }
            }
        }

        public static void StopService(string serviceName)
        {
            using (var controller = new ServiceController(serviceName))
            {
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                }
            }
        }

        private static IntPtr OpenManager()
        {
            var scm = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scm == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to open the service control manager");
            return scm;
        }

        private static IntPtr OpenExisting(IntPtr scm, string serviceName)
        {
            var service = OpenService(scm, serviceName, SERVICE_ALL_ACCESS);
            if (service == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to open service " + serviceName);
            return service;
        }
    }
}

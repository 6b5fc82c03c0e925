namespace Alrora.Client
{
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// The Windows version the client runs on (Unknown elsewhere), from the OS version number and,
    /// for telling server editions apart, the installation type Windows records.
    /// </summary>
    public static class OSVersionInfo
    {
        public static OS Name
        {
            get
            {
                var os = Environment.OSVersion;
                if (os.Platform != PlatformID.Win32NT)
                    return OS.Unknown;

                var isServer = false;
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                        isServer = key != null && string.Equals(key.GetValue("InstallationType") as string, "Server", StringComparison.OrdinalIgnoreCase);
                }
                catch
                {
                }

                switch (os.Version.Major * 10 + os.Version.Minor)
                {
                    case 51: return OS.XP;
                    case 52: return OS.Server2003;
                    case 60: return isServer ? OS.Server2008 : OS.Vista;
                    case 61: return isServer ? OS.Server2008R2 : OS.Windows7;
                    case 62: return isServer ? OS.Server2012 : OS.Windows8;
                    default: return OS.Unknown;
                }
            }
        }
    }
}

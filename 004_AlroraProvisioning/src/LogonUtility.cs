/*
 * Logs a Windows account on through the native LogonUser call and turns the resulting token into
 * an identity that can be impersonated. ImpersonateIdentity does the logon and token duplication.
 * ImpersonateUser starts impersonating with that identity, and CanLogonUser runs ImpersonateUser
 * and ends it at once to test credentials. Native handles are closed before ImpersonateIdentity
 * returns, whether it succeeds or throws.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace Alrora.Provisioning
{
    public class LogonUtility
    {

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(
    string lpszUsername,
    string lpszDomain,
    string lpszPassword,
    int dwLogonType,
    int dwLogonProvider,
    ref IntPtr phToken);

        [DllImport("advapi32.dll")]
        private static extern bool DuplicateToken(IntPtr ExistingTokenHandle,
        int ImpersonationLevel,
        ref IntPtr DuplicateTokenHandle);

        [DllImport("kernel32.dll")]
        private extern static bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll")]
        private extern static bool ImpersonateLoggedOnUser(IntPtr hToken);

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        public enum LogonTypes
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9
        }

        enum LogonProviders
        {
            LOGON32_PROVIDER_DEFAULT = 0,
            LOGON32_PROVIDER_WINNT35 = 1,
            LOGON32_PROVIDER_WINNT40 = 2,
            LOGON32_PROVIDER_WINNT50 = 3
        }

        enum SecurityImpersonationLevel
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3,
        }

        /// <summary>
        /// Returns a context that must be disposed or undone to end the impersonation.
        /// </summary>
        public static WindowsImpersonationContext ImpersonateUser(string username, string password, LogonTypes type = LogonTypes.LOGON32_LOGON_INTERACTIVE)
        {
            return ImpersonateIdentity(username, password, type).Impersonate();
        }

        public static WindowsIdentity ImpersonateIdentity(string username, string password, LogonTypes type = LogonTypes.LOGON32_LOGON_INTERACTIVE)
        {
            IntPtr token = IntPtr.Zero;
            IntPtr tokenDuplicate = IntPtr.Zero;
            // Null credentials become empty strings so the string operations below and the native
            // call always receive a value.
            if (username == null)
                username = String.Empty;
            if (password == null)
                password = String.Empty;
            string domain = null;
            // Only a backslash after at least one character splits the name: "CORP\alice" gives
            // domain "CORP" and user "alice", while "\alice" keeps the whole string as user; text
            // after a second backslash is dropped.
            if (username.IndexOf("\\") > 0)
            {
                var data = username.Split('\\');
                domain = data[0];
                username = data[1];
            }
            // Without a domain, or with ".", the account is looked up on the local machine by its
            // name.
            if ((domain == null) || (domain == "."))
                domain = Environment.MachineName;
            try
            {
                bool ret = LogonUser(username, domain, password, (int)type,
                 (int)LogonProviders.LOGON32_PROVIDER_DEFAULT, ref token);
                if (!ret)
                {
                    int errCode = Marshal.GetLastWin32Error();
                    throw new Exception("LogonUser Failed: " + errCode);
                }

                // The logon token is duplicated at impersonation level, and the returned identity
                // wraps the duplicate.
                ret = DuplicateToken(token, (int)SecurityImpersonationLevel.SecurityImpersonation, ref tokenDuplicate);
                if (!ret)
                {
                    int errCode = Marshal.GetLastWin32Error();
                    int innerCode = GetLastError();
                    throw new Exception("DuplicateToken Failed: " + errCode + " - " + innerCode);
                }
                return new WindowsIdentity(tokenDuplicate);
            }
            finally
            {
                // Both handles are closed here on success and on each throw; a handle still
                // IntPtr.Zero was never set by the native call and is skipped.
                if (token != IntPtr.Zero)
                {
                    CloseHandle(token);
                }
                if (tokenDuplicate != IntPtr.Zero)
                {
                    CloseHandle(tokenDuplicate);
                }
            }
        }

        public static bool CanLogonUser(string username, string password)
        {
            try
            {
                // Disposing the context right away ends the impersonation; any failure, including
                // wrong credentials, yields false.
                using (ImpersonateUser(username, password, LogonTypes.LOGON32_LOGON_INTERACTIVE))
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

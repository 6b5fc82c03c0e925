/*
 * Logs a Windows account on through LogonUser, duplicates the resulting token at impersonation
 * level and wraps it in a WindowsIdentity. ImpersonateUser builds on this to start impersonating.
 * CanLogonUser tests credentials by impersonating and reverting at once. Logon or duplication
 * failures surface as exceptions carrying the Win32 error code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Alrora.Share
{
  public class LogonUtility
  {
      [DllImport("advapi32.dll", SetLastError = true)]
      private static extern bool LogonUser(
          string pszUserName,
          string pszDomain,
          string pszPassword,
          int dwLogonType,
          int dwLogonProvider,
          ref nint phToken);

      [DllImport("advapi32.dll")]
      private static extern bool DuplicateToken(nint hToken, int impersonationLevel, ref nint hDupToken);

      [DllImport("kernel32.dll")]
      private static extern bool CloseHandle(nint handle);

      [DllImport("advapi32.dll")]
      private static extern bool ImpersonateLoggedOnUser(nint hToken);

      [DllImport("kernel32.dll")]
      private static extern int GetLastError();

      /// <summary>
      /// The returned context must be disposed to revert the thread to its previous identity.
      /// </summary>
      public static WindowsImpersonationContext ImpersonateUser(string username, string password, LogonTypes type = LogonTypes.LOGON32_LOGON_INTERACTIVE)
      {
          WindowsIdentity ident = ImpersonateIdentity(username, password, type);
          return ident.Impersonate();
      }
      public static WindowsIdentity ImpersonateIdentity(string username, string password, LogonTypes type = LogonTypes.LOGON32_LOGON_INTERACTIVE)
      {

          nint dupeTokenHandle = IntPtr.Zero;
          nint userTokenHandle = IntPtr.Zero;
          string domain = null;
          if (username == null)
          {
              username = string.Empty;
          }
          if (password == null)
          {
              password = string.Empty;
          }
          // The name is split only when the backslash is not its first character: DOM\name gives
          // domain DOM and user name, while \name stays whole. With more backslashes, only the
          // first two parts are used.
          if (username.IndexOf("\\") > 0)
          {
              string[] parts = username.Split('\\');
              domain = parts[0];
              username = parts[1];
          }
          // When there is no domain, or the domain is ".", the machine name is used, so the logon
          // targets this machine.
          if (domain == null || domain == ".")
          {
              domain = Environment.MachineName;
          }
          try
          {
              // The logon type is passed as its enum number, so the default Interactive is 2.
              // Provider 0 is LOGON32_PROVIDER_DEFAULT in LogonProvider below.
              bool success = LogonUser(username, domain, password,
                  (int)type, 0, ref userTokenHandle);
              if (!success)
              {
                  int rv = Marshal.GetLastWin32Error();
                  throw new Exception("LogonUser failed with error code : " + rv);
              }
              // Level 2 is SecurityImpersonation in the enum below, giving a token that can
              // impersonate.
              success = DuplicateToken(userTokenHandle, 2, ref dupeTokenHandle);
              if (!success)
              {
                  int rv = Marshal.GetLastWin32Error();
                  int rv2 = GetLastError();
                  throw new Exception("DuplicateToken failed with error code : " + rv + "  GetLastError: " + rv2);
              }
              return new WindowsIdentity(dupeTokenHandle);
                
          }
          finally
          {
              // Both handles are closed on success as well as on failure. A zero handle means that
              // step never produced one.
              if (userTokenHandle != IntPtr.Zero)
                  CloseHandle(userTokenHandle);
              if (dupeTokenHandle != IntPtr.Zero)
                  CloseHandle(dupeTokenHandle);
          }
      }

      public static bool CanLogonUser(string username, string password)
      {
          // Any exception, including a failed logon or duplication, yields false. The empty using
          // block reverts the impersonation immediately.
          try
          {
              using (ImpersonateUser(username, password))
              {
              }
              return true;
          }
          catch
          {
              return false;
          }
      }
      /// <summary>
      /// The unassigned values follow from the explicit ones: NETWORK 3, BATCH 4, SERVICE 5,
      /// NETWORK_CLEARTEXT 8 and NEW_CREDENTIALS 9. NewCredentials is an alias for 9.
      /// </summary>
      public enum LogonTypes
      {
          LOGON32_LOGON_INTERACTIVE = 2,
          LOGON32_LOGON_NETWORK,
          LOGON32_LOGON_BATCH,
          LOGON32_LOGON_SERVICE,
          LOGON32_LOGON_UNLOCK = 7,
          LOGON32_LOGON_NETWORK_CLEARTEXT,
          LOGON32_LOGON_NEW_CREDENTIALS,
          NewCredentials = LOGON32_LOGON_NEW_CREDENTIALS
      }

      private enum SecurityImpersonationLevel
      {
          SecurityAnonymous = 0,
          SecurityIdentification = 1,
          SecurityImpersonation = 2,
          SecurityDelegation = 3
      }

      private enum LogonProvider
      {
          LOGON32_PROVIDER_DEFAULT = 0,
          LOGON32_PROVIDER_WINNT35 = 1,
          LOGON32_PROVIDER_WINNT40 = 2,
          LOGON32_PROVIDER_WINNT50 = 3
      }
  }
}

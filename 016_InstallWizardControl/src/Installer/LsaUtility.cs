using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace InstallWizardControl
{
    /// <summary>
    /// Grants an account a local security policy right (e.g. SeServiceLogonRight).
    /// </summary>
    public static class LsaUtility
    {
        private const int POLICY_CREATE_ACCOUNT = 0x10;
        private const int POLICY_LOOKUP_NAMES = 0x800;

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public int Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [DllImport("advapi32.dll", PreserveSig = true)]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        public static void SetRight(string accountName, string privilegeName)
        {
            var sid = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
            var sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);

            var attributes = new LSA_OBJECT_ATTRIBUTES();
            IntPtr policy;
            var status = LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policy);
            if (status != 0)
                throw new Win32Exception(LsaNtStatusToWinError(status));

            try
            {
                var rights = new[]
                {
                    new LSA_UNICODE_STRING
                    {
                        Buffer = privilegeName,
                        Length = (ushort)(privilegeName.Length * UnicodeEncodingSize),
                        MaximumLength = (ushort)((privilegeName.Length + 1) * UnicodeEncodingSize)
                    }
                };
                status = LsaAddAccountRights(policy, sidBytes, rights, rights.Length);
                if (status != 0)
                    throw new Win32Exception(LsaNtStatusToWinError(status));
            }
            finally
            {
                LsaClose(policy);
            }
        }

        private const int UnicodeEncodingSize = 2;
    }
}

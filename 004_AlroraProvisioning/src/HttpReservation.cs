/*
 * Reserves, removes and looks up HTTP.sys URL ACL entries by calling the Windows HTTP Server API
 * in httpapi.dll through P/Invoke. Adding and removing both go through ModifyReservation, which
 * turns an account name into an SDDL string built from its SID, opens the API in config mode,
 * deletes any entry for the prefix and, when adding, sets a new one. Queries go through
 * QueryServiceConfig, which asks for the exact prefix and retries once with a buffer of the size
 * the API reports. Each successful HttpInitialize is matched by an HttpTerminate with the same
 * flag; ModifyReservation reports failures as exceptions, while queries return the error code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Alrora.Provisioning
{
    public class HttpReservation
    {
        /// <summary>
        /// Flag passed to both HttpInitialize and HttpTerminate so that each session is opened and
        /// closed in config mode; the two calls must use the same value.
        /// </summary>
        private const int HTTP_INITIALIZE_CONFIG = 2;
        /// <summary>
        /// Same value as HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, kept as an int because
        /// the set and delete imports take the config id as int.
        /// </summary>
        private const int HTTP_SERVICE_CONFIG_URLACL_INFO = 2;

        [DllImport("httpapi.dll", EntryPoint = "HttpQueryServiceConfiguration", SetLastError = true)]
        private static extern int HttpQueryServiceConfiguration(IntPtr serviceHandle, HTTP_SERVICE_CONFIG_ID configId, IntPtr pInputConfigInfo, int inputConfigInfoLength, IntPtr pOutputConfigInfo, int outputConfigInfoLength, [Optional] out int pReturnLength, IntPtr pOverlapped);

        [DllImport("httpapi.dll", EntryPoint = "HttpSetServiceConfiguration", ExactSpelling = true)]
        private static extern int HttpSetServiceConfiguration(IntPtr serviceHandle, int configId, [In] ref HTTP_SERVICE_CONFIG_URLACL_SET configInformation, int configInformationLength, IntPtr pOverlapped);

        [DllImport("httpapi.dll", EntryPoint = "HttpDeleteServiceConfiguration", ExactSpelling = true)]
        private static extern int HttpDeleteServiceConfiguration(IntPtr serviceHandle, int configId, [In] ref HTTP_SERVICE_CONFIG_URLACL_SET configInformation, int configInformationLength, IntPtr pOverlapped);

        [DllImport("httpapi.dll", EntryPoint = "HttpInitialize")]
        private static extern int HttpInitialize(HTTPAPI_VERSION version, int flags, IntPtr pReserved);

        [DllImport("httpapi.dll", EntryPoint = "HttpTerminate")]
        private static extern int HttpTerminate(int flags, IntPtr pReserved);

        public static void AddReservation(string urlPrefix, string accountName)
        {
            ModifyReservation(urlPrefix, accountName, false);
        }

        public static void RemoveReservation(string urlPrefix, string accountName)
        {
            ModifyReservation(urlPrefix, accountName, true);
        }

        /// <summary>
        /// Returns the raw API result rather than throwing; sddl stays null unless the result is
        /// NO_ERROR, so callers must check the code before using it.
        /// </summary>
        public static HttpReservationError QueryService(string url, out string sddl)
        {
            sddl = null;
            HTTP_SERVICE_CONFIG_URLACL_SET config;
            HttpReservationError error = QueryServiceConfig(url, out config);
            if (error == HttpReservationError.NO_ERROR)
            {
                sddl = config.ParamDesc.pStringSecurityDescriptor;
            }
            return error;
        }

        /// <summary>
        /// Result codes that are not listed in HttpReservationError are still cast and returned
        /// unchanged.
        /// </summary>
        private static HttpReservationError QueryServiceConfig(string url, out HTTP_SERVICE_CONFIG_URLACL_SET config)
        {
            config = default(HTTP_SERVICE_CONFIG_URLACL_SET);
            HTTPAPI_VERSION version = new HTTPAPI_VERSION(1, 0);
            int result = HttpInitialize(version, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            if (result != 0)
            {
                return (HttpReservationError)result;
            }

            HTTP_SERVICE_CONFIG_URLACL_KEY key = new HTTP_SERVICE_CONFIG_URLACL_KEY();
            key.pUrlPrefix = url;

            HTTP_SERVICE_CONFIG_URLACL_QUERY query = new HTTP_SERVICE_CONFIG_URLACL_QUERY();
            query.QueryDesc = HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact;
            query.KeyDesc = key;
            query.dwToken = 0u;

            IntPtr pInput = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_QUERY)));
            Marshal.StructureToPtr(query, pInput, false);

            // The first call passes a zero-length buffer so the API reports the size it needs in
            // returnLength.
            IntPtr pOutput = Marshal.AllocCoTaskMem(0);
            int returnLength = 0;
            result = HttpQueryServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, pInput, Marshal.SizeOf(query), pOutput, returnLength, out returnLength, IntPtr.Zero);
            // On ERROR_INSUFFICIENT_BUFFER the buffer is reallocated to the reported size and the
            // query is repeated once; any other result skips the retry.
            if (result == (int)HttpReservationError.ERROR_INSUFFICIENT_BUFFER)
            {
                Marshal.FreeCoTaskMem(pOutput);
                pOutput = Marshal.AllocCoTaskMem(Convert.ToInt32(returnLength));
                result = HttpQueryServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, pInput, Marshal.SizeOf(query), pOutput, returnLength, out returnLength, IntPtr.Zero);
            }

            if (result == 0)
            {
                config = (HTTP_SERVICE_CONFIG_URLACL_SET)Marshal.PtrToStructure(pOutput, typeof(HTTP_SERVICE_CONFIG_URLACL_SET));
            }

            // Runs whether or not the query succeeded, but only after initialization succeeded,
            // because the earlier return skips it.
            HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            return (HttpReservationError)result;
        }

        /// <summary>
        /// remove selects delete-only; otherwise the delete clears any existing entry for the
        /// prefix before the set writes the new SDDL.
        /// </summary>
        private static void ModifyReservation(string urlPrefix, string accountName, bool remove)
        {
            HTTP_SERVICE_CONFIG_URLACL_SET config = default(HTTP_SERVICE_CONFIG_URLACL_SET);
            string sddl = CreateSddl(accountName);
            config.KeyDesc.pUrlPrefix = urlPrefix;
            config.ParamDesc.pStringSecurityDescriptor = sddl;

            HTTPAPI_VERSION version = new HTTPAPI_VERSION(1, 0);
            int result = HttpInitialize(version, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            if (result != 0)
            {
                throw CreateException(v.gj(40502), result);
            }

            try
            {
                // When adding, this result is ignored, so a prefix with no prior reservation does
                // not stop the add.
                result = HttpDeleteServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_URLACL_INFO, ref config, Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_SET)), IntPtr.Zero);
                if (remove)
                {
                    if (result != 0)
                    {
                        throw CreateException(v.gj(40487), result);
                    }
                    return;
                }

                result = HttpSetServiceConfiguration(IntPtr.Zero, HTTP_SERVICE_CONFIG_URLACL_INFO, ref config, Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_SET)), IntPtr.Zero);
                if (result != 0)
                {
                    throw CreateException(v.gj(40697), result);
                }
            }
            finally
            {
                // Runs on every path after a successful initialize, including the early return on
                // remove, and a failed terminate also throws.
                result = HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
                if (result != 0)
                {
                    throw CreateException(v.gj(40678), result);
                }
            }
        }

        private static Exception CreateException(string message, int errorCode)
        {
            // The error code is turned into system message text by GetErrorMessage and combined
            // with message through the format string.
            return new Exception(string.Format(v.gj(40660), message, GetErrorMessage(errorCode)));
        }

        /// <summary>
        /// Resolves the account to its SID and inserts the SID string into the format from
        /// v.gj(40644) to build the descriptor.
        /// </summary>
        private static string CreateSddl(string accountName)
        {
            if (accountName.StartsWith(v.gj(32999)))
            {
                // Drops the first character and prepends the machine name, turning a local-style
                // name into one that NTAccount can resolve on this machine.
                accountName = Environment.MachineName + accountName.Substring(1);
            }
            // Translate throws IdentityNotMappedException if the account cannot be resolved, and
            // this happens before any API call.
            string sid = new NTAccount(accountName).Translate(typeof(SecurityIdentifier)).ToString();
            return string.Format(v.gj(40644), sid);
        }

        private static string GetErrorMessage(int errorCode)
        {
            // The Win32 code is first mapped to an HRESULT because Marshal.GetExceptionForHR
            // expects one; the message of the resulting exception is the system text.
            int hresult = HResultFromWin32(errorCode);
            Exception exception = Marshal.GetExceptionForHR(hresult);
            return exception.Message;
        }

        private static int HResultFromWin32(int errorCode)
        {
            // Zero and negative values are taken to be HRESULTs already and are passed through
            // unchanged.
            if (errorCode <= 0)
            {
                return errorCode;
            }
            // Sets the failure bit and the Win32 facility (7). For example, 5 gives 0x80070005 and
            // 0x7A gives 0x8007007A.
            return (errorCode & 0xFFFF) | (7 << 16) | int.MinValue;
        }

        /// <summary>
        /// Passed by value to HttpInitialize as two 16-bit fields; this code always sends version
        /// 1.0.
        /// </summary>
        private struct HTTPAPI_VERSION
        {
            private short major;
            private short minor;

            public HTTPAPI_VERSION(short major, short minor)
            {
                this.major = major;
                this.minor = minor;
            }
        }

        public enum HTTP_SERVICE_CONFIG_QUERY_TYPE
        {
            HttpServiceConfigQueryExact = 0,
            HttpServiceConfigQueryNext = 1,
            HttpServiceConfigQueryMax = 2,
        }

        /// <summary>
        /// LPWStr marshals the string as a pointer to a wide string, which matches the native
        /// structure that holds the URL prefix pointer.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_URLACL_KEY
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pUrlPrefix;
        }

        private struct HTTP_SERVICE_CONFIG_URLACL_PARAM
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pStringSecurityDescriptor;
        }

        /// <summary>
        /// The field order (key first, then parameter) is the layout the native set, delete and
        /// query-output calls read.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_URLACL_SET
        {
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
        }

        /// <summary>
        /// dwToken is left at zero because the query type is Exact, which looks up a single prefix
        /// rather than stepping through entries.
        /// </summary>
        private struct HTTP_SERVICE_CONFIG_URLACL_QUERY
        {
            public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public uint dwToken;
        }

        private enum HTTP_SERVICE_CONFIG_ID
        {
            HttpServiceConfigIPListenList = 0,
            HttpServiceConfigSSLCertInfo = 1,
            HttpServiceConfigUrlAclInfo = 2,
            HttpServiceConfigMax = 3,
        }
    }
}

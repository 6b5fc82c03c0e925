/*
 * Implements a COM message filter so that calls to a busy Visual Studio are retried rather than
 * failing. Register installs it for the calling thread; Revoke removes it.
 */
namespace Alrora.Client
{
    using System;
    using System.Runtime.InteropServices;

    public class MessageFilter : IOleMessageFilter
    {
        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);
        public static void Register()
        {
            IOleMessageFilter newFilter = new MessageFilter();
            IOleMessageFilter oldFilter;
            CoRegisterMessageFilter(newFilter, out oldFilter);
        }

        public static void Revoke()
        {
            IOleMessageFilter oldFilter;
            CoRegisterMessageFilter(null, out oldFilter);
        }

        int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            // 0 accepts every incoming call.
            return 0; 
        }

        int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // Reject type 2 means the callee asked to be called again later; returning 99, which
            // is under 100, retries at once.
            if (dwRejectType == 2)
            {
                return 99; 
            }
            // -1 cancels any other rejected call.
            return -1;
        }

        int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            return 2;
        }
    }
}

/*
 * Plain struct for a Windows user profile request; the string fields marshal as platform-character
 * pointers.
 */
using System;
using System.Runtime.InteropServices;


namespace Alrora.Share
{
    /// <summary>
    /// struct ProfileInfo
    /// </summary>
    public struct ProfileInfo
    {
        /// <summary>
        /// Field order sets the marshaled layout, so fields must not be reordered or inserted.
        /// </summary>
        public Int32 dwSize;
        public Int32 dwFlags;
        [MarshalAs(UnmanagedType.LPTStr)]
        public String lpUserName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public String lpProfilePath;
        [MarshalAs(UnmanagedType.LPTStr)]
        public String lpDefaultPath;
        [MarshalAs(UnmanagedType.LPTStr)]
        public String lpServerName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public String lpPolicyPath;
        public IntPtr hProfile;
    }
}

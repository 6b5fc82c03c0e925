namespace Alrora.Client
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The user32 WINDOWPLACEMENT structure, kept serializable so it can be stored as the saved
    /// window placement.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}

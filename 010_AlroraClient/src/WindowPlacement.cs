/*
 * Saves and restores a window's placement as a JSON string. GetPlacement reads the placement
 * through user32 GetWindowPlacement and serializes it. SetPlacement deserializes a saved string
 * and applies it with SetWindowPlacement.
 */
namespace Alrora.Client
{
    using System;
    using System.Runtime.InteropServices;
    using Alrora.Share;

    public class WindowPlacement
    {
        #region Interop Methods

        [DllImport("user32.dll")]
        static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        #endregion

        public static void SetPlacement(IntPtr windowHandle, string placementJson)
        {
            // A null or empty string means no placement was saved, and the window is left as it
            // is.
            if (String.IsNullOrEmpty(placementJson))
                return;

            // A string whose deserialization throws InvalidOperationException is ignored, and the
            // window keeps its current placement.
            try
            {
                var placement = Serialization.Deserialize<WINDOWPLACEMENT>(placementJson);
                SetWindowPlacement(windowHandle, ref placement);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public static string GetPlacement(IntPtr windowHandle)
        {
            WINDOWPLACEMENT placement;
            GetWindowPlacement(windowHandle, out placement);
            return Serialization.Serialize(placement, true);
        }
    }
}

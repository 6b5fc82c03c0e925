using System.Windows;
using System.Windows.Interop;
using Alrora.Share;

namespace Alrora.Client
{
    public static class Extensions
    {
        public static string GetPlacement(this Window window)
        {
            // The handle is zero until the window's native window has been created.
            return WindowPlacement.GetPlacement(new WindowInteropHelper(window).Handle);
        }

        public static void SetPlacement(this Window window, string placementXml)
        {
            WindowPlacement.SetPlacement(new WindowInteropHelper(window).Handle, placementXml);
        }

        public static T Clone<T>(this object item)
        {
            // A null item gives default(T). A non-null item of the wrong type throws on the cast.
            return item == null ? default(T) : Serialization.Clone((T)item);
        }
    }
}

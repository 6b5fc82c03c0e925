using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The items of the first sequence that equal no item of the second, by the given equality
        /// (e.g. same key), for synchronising a collection with what the server sent.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equal)
        {
            var others = second.ToList();
            return first.Where(a => !others.Any(b => equal(a, b))).ToList();
        }

        public static T Clone<T>(this object item)
        {
            // A null item gives default(T). A non-null item of the wrong type throws on the cast.
            return item == null ? default(T) : Serialization.Clone((T)item);
        }
    }
}

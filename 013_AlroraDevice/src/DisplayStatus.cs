using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// Sets the text and colour a running device shows under its icon. The colour is a WPF
    /// System.Windows.Media.Color (PresentationCore); on a host without WPF (Mono) the status
    /// is simply not shown, so the device itself keeps running.
    /// </summary>
    internal static class DisplayStatus
    {
        internal static void Set(IDevice device, string text, string colorName)
        {
            try
            {
                SetCore(device, text, colorName);
            }
            catch (FileNotFoundException)
            {
            }
            catch (TypeLoadException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetCore(IDevice device, string text, string colorName)
        {
            device.RealtimeDeviceDisplayStatus.Set(text, (Color)ColorConverter.ConvertFromString(colorName));
        }
    }
}

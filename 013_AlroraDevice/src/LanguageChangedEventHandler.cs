/*
 * Declares a delegate type for handlers that take a sender object and LanguageChangedEventArgs.
 */
using System;
using Alrora.Share;
using Alrora.Core;
using System.Windows;

namespace Alrora.Device
{
    public delegate void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs e);
}

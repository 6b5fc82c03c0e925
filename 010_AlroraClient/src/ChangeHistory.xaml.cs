/*
 * Defines three enum choices: Prev, Next and Current.
 */
using System.Windows;

namespace Alrora.Client
{
    public enum ChangeHistoryCompareTo
    {
        /// <summary>
        /// Prev is zero, so it is the enum's default value.
        /// </summary>
        Prev,
        Next,
        Current
    }
}

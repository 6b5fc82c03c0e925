using System.Windows;
using System.Windows.Media;

namespace Alrora.Core
{
    public static partial class WPFHelpers
    {
        /// <summary>
        /// The first descendant of type T (depth first), or, with a name, the first one of that
        /// name; null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent, string name = null) where T : DependencyObject
        {
            if (parent == null) return null;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match && (name == null || (child as FrameworkElement)?.Name == name))
                    return match;
                var descendant = FindVisualChild<T>(child, name);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }

        /// <summary>
        /// Keeps a window that sizes itself to its content from growing taller than the screen's
        /// work area.
        /// </summary>
        public static void CapWindowAutoSizeHeight(this Window window)
        {
            window.MaxHeight = SystemParameters.WorkArea.Height;
        }
    }
}

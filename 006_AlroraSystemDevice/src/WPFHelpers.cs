/*
 * Walks up the WPF visual tree from an element to find the element itself or the nearest ancestor
 * assignable to a given type.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Alrora.SystemDevice
{
  public class WPFHelpers
  {
    public static object GetParentOfType(FrameworkElement element, Type parentType)
    {
      while (element != null)
      {
        if (parentType.IsAssignableFrom(element.GetType()))
          return element;
        element = VisualTreeHelper.GetParent(element) as FrameworkElement;
      }
      return null;
    }
  }
}

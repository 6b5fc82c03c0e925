/*
 * Style selectors for lists that mix TabVm and GroupVm items. Each returns its own application
 * resource style for a TabVm, the shared "MoveToTabNull" style for a GroupVm, and null for
 * anything else, which leaves the container's default style. The four classes differ only in the
 * resource key used for TabVm.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Client
{
    public class ChannelOpMoveToTabSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is TabVm)
                return Application.Current.Resources["ChannelOpMoveToTabVm"] as Style;

            if (item is GroupVm)
                return Application.Current.Resources["MoveToTabNull"] as Style;

            return null;
        }
    }

    public class ChannelOpCloneToTabSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is TabVm)
                return Application.Current.Resources["ChannelOpCloneToTabVm"] as Style;

            if (item is GroupVm)
                return Application.Current.Resources["MoveToTabNull"] as Style;

            return null;
        }
    }

    public class BulkMoveToTabSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is TabVm)
                return Application.Current.Resources["BulkMoveToTabVm"] as Style;

            if (item is GroupVm)
                return Application.Current.Resources["MoveToTabNull"] as Style;
            
            return null;
        }
    }

    public class MoveToTabSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is TabVm)
                return Application.Current.Resources["MoveToTabVm"] as Style;

            if (item is GroupVm)
                return Application.Current.Resources["MoveToTabNull"] as Style;
            
            return null;
        }
    }
}

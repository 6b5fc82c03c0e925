using System.Windows;
using System.Windows.Controls;

namespace Alrora.Core
{
    /// <summary>
    /// DataGrid columns are not in the visual tree and get no DataContext; binding this attached
    /// property to the grid's DataContext hands it on to every column.
    /// </summary>
    public static class DataGridExtensions
    {
        public static readonly DependencyProperty DataContextForColumnsProperty =
            DependencyProperty.RegisterAttached("DataContextForColumns", typeof(object), typeof(DataGridExtensions),
                new UIPropertyMetadata(OnDataContextChanged));

        static DataGridExtensions()
        {
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataGridColumn));
        }

        public static object GetDataContextForColumns(DependencyObject obj)
        {
            return obj.GetValue(DataContextForColumnsProperty);
        }

        public static void SetDataContextForColumns(DependencyObject obj, object value)
        {
            obj.SetValue(DataContextForColumnsProperty, value);
        }

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid == null) return;
            foreach (var column in grid.Columns)
                column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
        }
    }
}

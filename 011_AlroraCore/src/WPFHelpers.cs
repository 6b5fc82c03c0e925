/*
 * Static helpers for WPF code: turning a GDI bitmap into a frozen WPF image, building a thin busy
 * indicator, selecting and focusing DataGrid rows and cells, forwarding mouse-wheel input to an
 * enclosing ScrollViewer, checking administrator group membership, picking a window owner, and
 * searching the visual tree upward or downward. The DataGrid helpers follow one pattern: ask an
 * ItemContainerGenerator for a container, and if virtualization has not realized it yet, scroll it
 * into view and ask again. PropogateMouseWheel relies on GetParentOfType to find its target. The
 * class holds no state of its own.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Security.Principal;
using System.Collections.ObjectModel;

namespace Alrora.Core
{
    public static partial class WPFHelpers
    {
        /// <summary>
        /// Converts a bitmap to an image source.
        /// </summary>
        public static BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            // The stream only has to live until EndInit, because the OnLoad cache option decodes
            // the whole image during EndInit, so disposing it on return leaves the BitmapImage
            // intact.
            using (MemoryStream memory = new MemoryStream())
            {
                // PNG is lossless, so pixels and the alpha channel survive the round trip into the
                // stream.
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the position at the end of the data, so without this rewind the
                // decoder would read nothing.
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                // A frozen image is read-only and can be used on threads other than the one that
                // built it, such as binding on the UI thread an image made in the background.
                bitmapimage.Freeze();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Creates a thin indeterminate progress bar.
        /// </summary>
        public static ProgressBar CreateIndeterminateProgressBar()
        {
            // A height of 2 with no border and a transparent background draws just a moving
            // coloured line; Minimum and Maximum have no visible effect while IsIndeterminate is
            // true.
            return new ProgressBar()
            {
                Height = 2.0,
                IsIndeterminate = true,
                BorderThickness = new Thickness(0.0),
                Foreground = Brushes.DodgerBlue,
                Background = Brushes.Transparent,
                Minimum = 0.0,
                Maximum = 100.0
            };
        }

        #region DataGrid

        /// <summary>
        /// Selects the row at rowIndex and focuses its first cell. It throws ArgumentException
        /// unless SelectionUnit is FullRow and 0 &lt;= rowIndex &lt;= Items.Count - 1, so with 5
        /// items index 5 fails, and with no items every index fails.
        /// </summary>
        public static void SelectDataGridRowByIndex(DataGrid dataGrid, int rowIndex)
        {
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.FullRow))
            {
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to FullRow.");
            }

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
            {
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));
            }

            // In Extended mode older selections would otherwise stay selected alongside the new
            // row; in other modes setting SelectedItem replaces the selection.
            if (dataGrid.SelectionMode == DataGridSelectionMode.Extended)
            {
                dataGrid.SelectedItems.Clear();
            }

            object item = dataGrid.Items[rowIndex];
            dataGrid.SelectedItem = item;
            // With row virtualization, rows outside the viewport have no container, so the lookup
            // returns null until ScrollIntoView creates one; the second lookup can still be null,
            // which the next check tolerates.
            DataGridRow DataGridRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (DataGridRow == null)
            {
                dataGrid.ScrollIntoView(item);
                DataGridRow = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }
            if (DataGridRow != null)
            {
                // Focus goes to column 0; if that cell cannot be found, the row stays selected but
                // focus does not move.
                DataGridCell cell = GetCell(dataGrid, DataGridRow, 0);
                if (cell != null)
                {
                    cell.Focus();
                }
            }
        }

        /// <summary>
        /// Returns the cell at the given column index of a row, or null when the row is null or its
        /// cells presenter cannot be found. When the cell container is not realized it scrolls to
        /// that column, so column must then be a valid index into dataGrid.Columns or the indexer
        /// throws.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    // Applying the template builds the row's visual tree, so the presenter search
                    // can succeed on a row that has not been laid out yet.
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        #endregion


        /// <summary>
        /// Marks the original event handled and raises a copy on the nearest ScrollViewer at or
        /// above caller, so the wheel scrolls that viewer. When no ScrollViewer is found, the event
        /// is simply consumed.
        /// </summary>
        public static void PropogateMouseWheel(object sender, MouseWheelEventArgs e, FrameworkElement caller)
        {
            e.Handled = true;

            MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            args.RoutedEvent = UIElement.MouseWheelEvent;
            args.Source = sender;

            // Get the nearest ScrollViewer
            ScrollViewer scroller = GetParentOfType(caller, typeof(ScrollViewer), false) as ScrollViewer;
            // GetParentOfType returns caller itself when caller is a ScrollViewer, in which case
            // the copy is raised on caller.
            if (scroller != null)
            {
                scroller.RaiseEvent(args);
            }
        }

        /// <summary>
        /// Returns true as soon as any group in the current Windows token maps to the local
        /// Administrator account SID or the built-in Administrators group SID; groups that cannot
        /// be expressed as a SecurityIdentifier are skipped.
        /// </summary>
        public static bool IsRunningAsLocalAdmin()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();

            foreach (IdentityReference ir in wi.Groups)
            {
                if (ir.IsValidTargetType(typeof(SecurityIdentifier)))
                {
                    SecurityIdentifier sid = ir.Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;

                    if (sid.IsWellKnown(WellKnownSidType.AccountAdministratorSid) || sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ownership is set only when a visible main window exists that is not window itself;
        /// parent then takes priority over the main window, and parent is ignored otherwise.
        /// Without such a main window the window is centred on screen instead. Any exception, for
        /// example from an invalid Owner assignment, is swallowed and the window keeps its default
        /// placement.
        /// </summary>
        public static void SetWindowOwner(Window window, Window parent = null)
        {
            try
            {
                if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != window && Application.Current.MainWindow.IsVisible)
                {
                    if (parent != null)
                    {
                        window.Owner = parent;
                    }
                    else
                    {
                        window.Owner = Application.Current.MainWindow;
                    }
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies the same test as SetWindowOwner but returns the chosen owner instead of
        /// assigning it; null means no visible main window other than window, or an exception.
        /// </summary>
        public static Window GetWindowOwner(Window window, Window parent = null)
        {
            try
            {
                if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != window && Application.Current.MainWindow.IsVisible)
                {
                    if (parent != null)
                    {
                        return parent;
                    }
                    else
                    {
                        return Application.Current.MainWindow;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        //Iterates the visual tree recursively to find an object of the given type.
        public static object GetParentOfType(FrameworkElement element, Type parentType, bool ignoreImmediateParent = false)
        {
            // Climbs from element toward the root and returns the first element whose type is
            // parentType or derives from it, or null at the top; with ignoreImmediateParent false,
            // element itself can be the result.
            if (element == null)
            {
                return null;
            }

            bool doesAssignmentMatch = parentType.IsAssignableFrom(element.GetType());

            if (doesAssignmentMatch && !ignoreImmediateParent)
            {
                return element;
            }

            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;

            if (parent == null)
            {
                // The logical parent is used when there is no visual parent that is a
                // FrameworkElement, letting the climb continue past such gaps in the visual tree.
                parent = LogicalTreeHelper.GetParent(element) as FrameworkElement;
            }

            // ignoreImmediateParent is not passed on, so only the starting element can be skipped.
            return GetParentOfType(parent, parentType);
        }

        /// <summary>
        /// Depth-first walk that adds current and every descendant whose runtime type equals T
        /// exactly; subclasses of T are not added, unlike the IsAssignableFrom test in
        /// GetParentOfType.
        /// </summary>
        private static void CollectVisualChildren<T>(DependencyObject current, Collection<T> list) where T : DependencyObject
        {
            if (current != null)
            {
                if (current.GetType() == typeof(T))
                {
                    list.Add((T)current);
                }

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    CollectVisualChildren(VisualTreeHelper.GetChild(current, i), list);
                }
            }
        }

        /// <summary>
        /// Finds all children of type T below the control.
        /// </summary>
        public static Collection<T> GetVisualChildren<T>(DependencyObject current) where T : DependencyObject
        {
            // A null start gives null rather than an empty collection, so callers must check.
            if (current == null)
            {
                return null;
            }

            Collection<T> list = new Collection<T>();
            CollectVisualChildren(current, list);

            return list;
        }

        /// <summary>
        /// Tries to find a grid cell that matches the information owned by the cellInfo object.
        /// </summary>
        public static DataGridCell TryToFindGridCell(DataGrid grid, DataGridCellInfo cellInfo)
        {
            // Unlike GetCell, this never scrolls or applies templates, so it returns null whenever
            // the item's row is not realized, the column is not in grid.Columns, or the presenter
            // is not found.
            DataGridCell cellValue = null;

            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
            if (row != null)
            {
                int columnIndex = grid.Columns.IndexOf(cellInfo.Column);
                if (columnIndex > -1)
                {
                    DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(row);
                    if (presenter != null)
                    {
                        cellValue = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as System.Windows.Controls.DataGridCell;
                    }
                }
            }

            return cellValue;
        }

        /// <summary>
        /// Determines whether a particular item is visible.
        /// </summary>
        public static bool IsListboxItemVisible(ListBox lb, object item)
        {
            // Returns false for a null or empty list, an item without a realized container, or a
            // container whose parent is not a VirtualizingStackPanel.
            if (lb == null)
            {
                return false;
            }
            if (lb.Items.Count == 0)
            {
                return false;
            }
            // Require Virtualization!! doesnt work when creating one by one!!
            ListBoxItem lbi = lb.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            if (lbi == null)
            {
                return false;
            }

            int index = lb.ItemContainerGenerator.IndexFromContainer(lbi);
            //This MUST be a VirtualizingStackPanel....
            VirtualizingStackPanel p = VisualTreeHelper.GetParent(lbi) as VirtualizingStackPanel;

            if (p == null)
            {
                return false;
            }

            // The offset and viewport are compared directly with the item index, which matches
            // item-based scrolling where both are counted in items. With offset 10 and viewport 8,
            // indices 10 through 18 return true, as the upper bound is inclusive.
            int curTopItem = (int)p.VerticalOffset;
            int countPerPage = (int)p.ViewportHeight;

            if (index < curTopItem)
            {
                return false;
            }
            else if (index <= (curTopItem + countPerPage))
            {
                return true;
            }

            return false;
        }
    }
}

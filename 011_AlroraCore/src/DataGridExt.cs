using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Alrora.Core
{
    /// <summary>
    /// DataGrid that keeps the sort order of its first data source across source changes, starts
    /// editing template cells on typing, moves to the next cell on Enter, refocuses the new-item
    /// row after a commit, and raises ColumnWidthChanged.
    /// </summary>
    public class DataGridExt : DataGrid
    {
        public event EventHandler<EventArgs> ColumnWidthChanged;
        /// <summary>
        /// Filled once, from the first non-null source's default view, and reapplied to every later
        /// source. It is only filled while empty.
        /// </summary>
        private readonly List<System.ComponentModel.SortDescription> _initialSorting = new List<System.ComponentModel.SortDescription>();

        public DataGridExt()
        {
            Binding dataContextBinding = new Binding(".");
            dataContextBinding.Mode = BindingMode.OneWay;
            SetBinding(DataGridExtensions.DataContextForColumnsProperty, dataContextBinding);

            //Check when text typed insert to edit when modal.
            TextInput += DataGridExt_TextInput;

            //Sorting problem in last new row.
            RowEditEnding += DataGridExt_RowEditEnding;

            // Loaded can fire again when the grid re-enters the visual tree, so this flag makes
            // sure the width handlers are attached only once while loaded; Unloaded detaches them.
            // Columns added while loaded get no width notification until the next load.
            bool loaded = false;
            this.Loaded += ((o, e) =>
            {
                if (!loaded)
                {
                    var desc = System.ComponentModel.
                        DependencyPropertyDescriptor.
                        FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));

                    // A column's ActualWidth change resolves to the EventArgs overload below,
                    // which raises ColumnWidthChanged with the column as sender.
                    Columns.ForEach(c => desc.AddValueChanged(c, DataGridExt_TextInput));

                    loaded = true;
                }
            });
            this.Unloaded += ((o, e) =>
            {
                if (loaded)
                {
                    var desc = System.ComponentModel.
                        DependencyPropertyDescriptor.
                        FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));

                    Columns.ForEach(c => desc.RemoveValueChanged(c, DataGridExt_TextInput));

                    loaded = false;
                }
            });

        }

        void DataGridExt_TextInput(object sender, EventArgs e)
        {
            if (ColumnWidthChanged != null)
            {
                ColumnWidthChanged(sender, e);
            }
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // WPF doesn't provide a way to get saved SortDescriptions
            // list except for from the CollectionViewSource.
            // To deal with it, we'll save SortDescriptions to
            // a private list. Later, after reconnecting newSource,
            // we'll patch the newSource's CollectionViewSource
            // with the list we saved off.
            if (newValue != null)
            {
                // The saved sort is added before the base call so the grid binds to an already
                // sorted view. On the first source the list is still empty, so this is skipped.
                if (_initialSorting.Any())
                {
                    var cv = CollectionViewSource.GetDefaultView(newValue);
                    cv.SortDescriptions.AddRange(_initialSorting);
                }
            }

            // perform the base implementation
            base.OnItemsSourceChanged(oldValue, newValue);

            if (newValue != null)
            {
                // The sort is read after the base call so the new view's descriptions are present.
                // This runs only until something has been captured.
                if (!_initialSorting.Any())
                {
                    var cv = CollectionViewSource.GetDefaultView(ItemsSource);
                    _initialSorting.AddRange(cv.SortDescriptions);
                }
            }
        }

        private void DataGridExt_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsReadOnly)
                return;

            if (string.IsNullOrEmpty(e.Text))
                return;
            // Only a letter or digit as the first typed character starts editing; navigation and
            // punctuation keys fall through.
            if (!char.IsLetterOrDigit(e.Text[0]))
                return;

            if (SelectedCells.Any())
            {
                // Get the item row associated with the current cell
                var row = (DataGridRow)ItemContainerGenerator.ContainerFromItem(CurrentCell.Item);
                // The row can be null when it is not generated, for example when virtualized, and
                // then no cell is found.
                var cell = WPFHelpers.GetCell(this, row, CurrentCell.Column.DisplayIndex);

                if (cell == null)
                    return;
                if (cell.IsEditing)
                    return;
                var col = cell.Column;
                // Only template columns that are writable and have an editing template enter edit
                // mode on typing.
                if (!(col is DataGridTemplateColumn))
                    return;
                if (col.IsReadOnly)
                    return;
                if (((DataGridTemplateColumn)col).CellEditingTemplate == null)
                    return;

                this.BeginEdit();

                // After BeginEdit, the same composition is raised again so the typed character
                // reaches the editing control rather than being lost.
                var eventArg = new TextCompositionEventArgs(Keyboard.PrimaryDevice, e.TextComposition);
                eventArg.RoutedEvent = TextInputEvent;
                InputManager.Current.ProcessInput(eventArg);
            }

        }

        private void DataGridExt_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit)
                return;

            // must have at least two items in grid: the fake user add item,
            // and a real item we're editing
            if (Items.Count < 2)
                return;

            // editing row must be penultimate row
            if (e.Row.Item != Items[Items.Count - 2])
                return;

            // dig out the last row
            var ultimateRow = Items[Items.Count - 1];

            if (ultimateRow == null)
                return;

            // get its index
            var newItemIndex = Items.IndexOf(ultimateRow);
            // The index is taken now because, by the time the background work runs, the rows have
            // been regenerated.
            if (newItemIndex < 0)
                return;

            // queue the work at background priority to get
            // past the final add-item grid refresh
            Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    var cell = WPFHelpers.GetCell(this, (DataGridRow)ItemContainerGenerator.ContainerFromIndex(newItemIndex), 0);
                    if (cell == null)
                        return;
                    cell.Focus();
                }),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {

                // Handle keydown here
                var row = (DataGridRow)ItemContainerGenerator.ContainerFromItem(CurrentItem);
                if (row == null) return;
                var cindex = Columns.IndexOf(CurrentColumn);
                var presenter = WPFHelpers.FindVisualChild<DataGridCellsPresenter>(row);
                try
                {
                    // A failing commit is swallowed so that Enter still moves focus.
                    CommitEdit();
                }
                catch
                {
                }
                var newcell = presenter == null ? null : (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(cindex);
                // Wrapped lets focus continue from the last cell back to the first.
                var WP = new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true };
                if (newcell != null)
                    newcell.MoveFocus(WP);

                // Keeps row selection in step with the cell that Enter left.
                SelectedItem = CurrentItem;

                // Mark as handled
                e.Handled = true;
            }
            else
            {
                try
                {
                    // Exceptions from the base key handling are swallowed.
                    base.OnKeyDown(e);
                }
                catch
                {
                }
            }
        }
    }
}

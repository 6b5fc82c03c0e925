/*
 * A WPF popup for editing an HL7 lookup table, shown as a DataGrid of rows that each hold an in
 * value, an out value and a description. The window binds to itself, so the grid works on the
 * mappings of the TableTransformer passed to its constructor. Handlers delete selected rows, copy
 * rows to the clipboard as tab-delimited text and paste such text back in as new rows. After
 * edits, the table is revalidated and one blank row is kept for entering a new mapping. Column
 * header clicks are sorted by a custom comparer that keeps blank rows below filled ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Device.HL7TransformDevice.HL7Transformers
{
    public partial class TableEditorPopup : Window
    {
        #region Internal Classes
        
        /// <summary>
        /// Sorts HL7TableMappingItem rows for one grid column, chosen by the column's header text.
        /// Rows whose InValue and OutValue are both empty always sort after filled rows, in either
        /// direction.
        /// </summary>
        public class MySort : IComparer
        {
            public delegate int TwoArgDelegate(HL7TableMappingItem arg1, HL7TableMappingItem arg2);

            /// <summary>
            /// Set once in the constructor from the header text, so each MySort sorts by one column
            /// only.
            /// </summary>
            private readonly TwoArgDelegate _compare;
            
            public MySort(ListSortDirection direction, DataGridColumn column)
            {
                // A multiplier for the string comparison: ascending keeps its sign, descending
                // flips it. The blank-row results below are not multiplied, so blank rows stay
                // last in both directions.
                int sortDirection = direction == ListSortDirection.Ascending ? 1 : -1;

                // Matches on the literal header strings, so renaming a column header in the XAML
                // drops that column to the default case.
                switch ((string)column.Header)
                {
                    case "In Value":
                        _compare    = (lhs, rhs) =>
                                {
                                    bool lhsInVal = string.IsNullOrEmpty(lhs.InValue);
                                    bool lhsOutVal = string.IsNullOrEmpty(lhs.OutValue);
                                    bool rhsInVal = string.IsNullOrEmpty(rhs.InValue);
                                    bool rhsOutVal = string.IsNullOrEmpty(rhs.OutValue);
                                    // When either row is blank, the answer depends only on
                                    // lhs.InValue. For a blank lhs and an rhs of "A" it returns 1,
                                    // so lhs goes after. For an lhs of "A" and a blank rhs it
                                    // returns -1, so lhs goes before.
                                    if ((lhsInVal && lhsOutVal) || (rhsInVal && rhsOutVal))
                                    {
                                        if (string.IsNullOrEmpty(lhs.InValue))
                                            return 1;
                                        else
                                            return -1;
                                    }
                                    
                                    // Ordinal comparison of the sort keys, so "B" sorts before "a"
                                    // (uppercase code points are lower).
                                    return string.Compare(lhs.InValueForSort, rhs.InValueForSort, StringComparison.Ordinal) * sortDirection;
                                };
                        break;
                    case "Out Value":
                        _compare    = (lhs, rhs) =>
                                {
                                    bool lhsInVal = string.IsNullOrEmpty(lhs.InValue);
                                    bool lhsOutVal = string.IsNullOrEmpty(lhs.OutValue);
                                    bool rhsInVal = string.IsNullOrEmpty(rhs.InValue);
                                    bool rhsOutVal = string.IsNullOrEmpty(rhs.OutValue);
                                    if ((lhsInVal && lhsOutVal) || (rhsInVal && rhsOutVal))
                                    {
                                        if (string.IsNullOrEmpty(lhs.InValue))
                                            return 1;
                                        else
                                            return -1;
                                    }
                                    
                                    // Same blank-row handling as the In Value case, but compares
                                    // the OutValue sort keys.
                                    return string.Compare(lhs.OutValueForSort, rhs.OutValueForSort, StringComparison.Ordinal) * sortDirection;
                                };
                        break;
                    case "Description":
                        _compare    = (lhs, rhs) =>
                                {
                                    bool lhsInVal = string.IsNullOrEmpty(lhs.InValue);
                                    bool lhsOutVal = string.IsNullOrEmpty(lhs.OutValue);
                                    bool rhsInVal = string.IsNullOrEmpty(rhs.InValue);
                                    bool rhsOutVal = string.IsNullOrEmpty(rhs.OutValue);
                                    
                                    // Among filled rows, a row with an empty Description goes
                                    // after a row that has one, whatever the direction. Two rows
                                    // with empty descriptions compare equal.
                                    if ((lhsInVal && lhsOutVal) || (rhsInVal && rhsOutVal))
                                    {
                                        if (string.IsNullOrEmpty(lhs.InValue))
                                            return 1;
                                        else
                                            return -1;
                                    }
                                    else if (!string.IsNullOrEmpty(lhs.Description) || !string.IsNullOrEmpty(rhs.Description))
                                    {
                                        if (string.IsNullOrEmpty(lhs.Description))
                                            return 1;
                                        else if (string.IsNullOrEmpty(rhs.Description))
                                            return -1;

                                        return string.Compare(lhs.Description, rhs.Description, StringComparison.Ordinal) *
                                               sortDirection;
                                    }

                                    // Both descriptions are empty, so the rows keep no relative
                                    // order.
                                    return 0;
                                };
                        break;
                    default:
                        // Headers not listed above make every pair compare equal, so the sort
                        // leaves no defined order.
                        _compare    = (lhs, rhs) => 0;
                        break;
                }
            }

            /// <summary>
            /// The casts throw InvalidCastException if the view holds anything other than
            /// HL7TableMappingItem.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                return _compare((HL7TableMappingItem)x, (HL7TableMappingItem)y);
            }
        }

        #endregion

        #region Construction
        public TableEditorPopup()
        {
            this.InitializeComponent();

            /* Without setting the TOP position to something high up off the visible monitors, the window comes up in the middle of the screen for a flash, and then moves to where it was opened in spot first positioned to open */
            this.Top = -999999;
        }

        public TableEditorPopup(TableTransformer transformer)
            : this()
        {
            this.Transformer = transformer;
            // With the window as its own DataContext, XAML bindings resolve through the
            // Transformer property.
            this.DataContext = this;

            // Fires both when the window is shown and when it is hidden, so the mappings are
            // reordered each time.
            this.IsVisibleChanged += (sender, e) =>
                {
                    this.Transformer.TableMappingWithPath.TableMapping.OrderMappings();
                };
        }

        #endregion
        
        #region Properties

        private TableTransformer _transformer;
        /// <summary>
        /// Set only by the constructor that takes a transformer. The handlers below dereference it
        /// without a null check.
        /// </summary>
        public TableTransformer Transformer
        {
            get { return _transformer; }
            private set { _transformer = value; }
        }

        #endregion

        private void TableName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var val = Transformer.SelectedTable;
            if (val != null)
            {
                // Copies the combo box text into the selected table's name only when the two
                // differ. Nothing happens when no table is selected.
                if (Transformer.SelectedTable.Name != ((ComboBox)sender).Text)
                    Transformer.SelectedTable.Name = ((ComboBox)sender).Text;
            }
        }

        private void TableMappingsGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
          // Counts selected cells that lie on the blank entry row.
          var emptyCells  = TableMappingsGrid.SelectedCells.Where(p => ((HL7TableMappingItem)p.Item).IsEmpty);

            // The button is disabled as soon as any selected cell is on the blank row. With
            // nothing selected the query is empty, so the button is enabled.
            if (!emptyCells.Any())
                DeleteTableMappingButton.IsEnabled = true;
            else
                DeleteTableMappingButton.IsEnabled = false;
        }

        private void DeleteTableMapping_Click(object sender, RoutedEventArgs e)
        {
            // Several selected cells on one row give one item, so each row is removed once.
            var deletableCells  = TableMappingsGrid.SelectedCells.Select(x => ((HL7TableMappingItem)x.Item)).Distinct().ToList();
            if ( !deletableCells.Any() )
                return;

            // The mappings are marked dirty after the removal, and then validation runs again over
            // the remaining rows.
            Transformer.TableMappingWithPath.TableMapping.Mappings.Remove( deletableCells );
            Transformer.TableMappingWithPath.TableMapping.MakeMappingsDirty();
            
            if (Transformer.TableMappingWithPath.TableMapping != null)
                Transformer.TableMappingWithPath.TableMapping.ValidateMappings();
        }

        public void CopyMappingsToClipboard(object sender, RoutedEventArgs e)
        {
            var clipboardText = new StringBuilder();

            // MyComparer treats cells on the same row as equal, so this gives one cell per
            // selected row.
            var cells = TableMappingsGrid.SelectedCells.Distinct(new MyComparer()).ToList();
            // With two or more rows selected, only those rows are copied. With zero or one row
            // selected, the whole table is copied. Blank rows are skipped either way.
            if (cells.Count > 1)
            {
                foreach (var cell in cells)
                {
                    var mapping = (HL7TableMappingItem) cell.Item;
                    if (!mapping.IsEmpty)
                        clipboardText.AppendLine(mapping.InValue + "\t" + mapping.OutValue + "\t" + mapping.Description);
                }
            }
            else if (Transformer.TableMappingWithPath.TableMapping != null)
            {
                // Each row becomes "In\tOut\tDesc" plus a newline. The paste handler reads that
                // format back.
                foreach (var mapping in Transformer.TableMappingWithPath.TableMapping.Mappings)
                {
                    if (!mapping.IsEmpty)
                        clipboardText.AppendLine(mapping.InValue + "\t" + mapping.OutValue + "\t" + mapping.Description);
                }
            }

            // Clipboard access can fail, for example while another process holds it open. The
            // error chain is shown instead of being thrown.
            try
            {
                Clipboard.SetText(clipboardText.ToString());
            }
            catch ( Exception ce )
            {
                MessageDialog.Show( "Clipboard operation failed:\n\n" + ce.GetExceptionChain(), "Copy Failed", true, MessageDialogStyle.Ok );
            }
        }

        /// <summary>
        /// Adds a row for each line of tab-delimited clipboard text. Also called directly, with
        /// null arguments, by the paste command hook and by a menu handler.
        /// </summary>
        public void PasteMappingsFromClipboard(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                try
                {
                    this.Cursor = Cursors.Wait;
                    // Blank rows are removed first, so the pasted rows are not placed around the
                    // entry row. One blank row is added back in the finally block.
                    if (Transformer.TableMappingWithPath.TableMapping != null)
                        Transformer.TableMappingWithPath.TableMapping.Mappings.Remove( x => x.IsEmpty );

                    var clipboardText = Clipboard.GetText();

                    // Counts rows in the 4+ column format only. It is used to skip that format's
                    // first row, which is its header.
                    var count = 0;
                    // Parsing is suspended for the bulk add and resumed in the finally block, so
                    // it resumes even when the paste fails.
                    Transformer.TableEvaluator.SuspendParsing();
                    foreach (var textRow in clipboardText.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (string.IsNullOrEmpty(textRow))
                            continue;

                        // Empty entries are kept, so an empty middle column keeps the later
                        // columns in place. For example, "A\t\tDesc" gives 3 columns, with an
                        // empty OutValue.
                        var columnData = textRow.Split(new [] { "\t" }, StringSplitOptions.None);
                        // A row of four or more columns is taken only when the whole clipboard
                        // holds the "\tNum\t%\tLen" header text. A row with four or more columns
                        // without that text is dropped.
                        if (columnData.Length >= 4 && clipboardText.Contains("\tNum\t%\tLen"))
                        {
                            // The post-increment makes this true only for the first qualifying
                            // row.
                            if (count++ == 0)
                                //skip the header row of the C-CDA table on the paste
                                continue;
                           
                           // 4 columns : dropping out Code System Name column
                           Transformer.SelectedTable.Mappings.Add( new HL7TableMappingItem
                                {
                                  InValue       = columnData[0],
                                  OutValue      = columnData[0],
                                  Description   = columnData[1]
                                } );
                        }
                        else if (columnData.Length == 3)
                        {
                            // Three columns map in order to InValue, OutValue and Description.
                            Transformer.SelectedTable.Mappings.Add(new HL7TableMappingItem
                                { InValue = columnData[0], OutValue = columnData[1], Description = columnData[2] });
                        }
                        else if (columnData.Length == 2)
                        {
                            // Two columns give InValue and OutValue and leave Description unset.
                            Transformer.SelectedTable.Mappings.Add(new HL7TableMappingItem
                            { InValue = columnData[0], OutValue = columnData[1] });
                        }
                        else if (columnData.Length == 1)
                        {
                            // A single column sets only InValue.
                            Transformer.SelectedTable.Mappings.Add(new HL7TableMappingItem
                            { InValue = columnData[0] });
                        }
                    }
                }
                catch
                {
                    // Any exception during the loop ends the paste. Rows already added stay in the
                    // table.
                    MessageBox.Show(
                        "Paste failed. The expected text should be tab-delimited with newline characters for every mapping record.",
                        "Paste Failed", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                finally
                {
                    if ( Transformer.TableMappingWithPath.TableMapping != null )
                    {
                        // Puts back a blank row for new entries if no blank row is left after the
                        // paste.
                        if ( Transformer.TableMappingWithPath.TableMapping.Mappings.Count( x => x.IsEmpty ) == 0 )
                            Transformer.TableMappingWithPath.TableMapping.InsertBlankRecord();

                        Transformer.TableMappingWithPath.TableMapping.ValidateMappings();
                    }
                    
                    Transformer.TableEvaluator.ResumeParsing();
                    // The cursor is set to Arrow, not back to whatever cursor it was before the
                    // paste.
                    this.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                MessageBox.Show("No text on the clipboard.", "Empty Clipboard",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void TableMappingsGrid_Sorting( object sender, DataGridSortingEventArgs e )
        {
            // Marking the event handled stops the DataGrid's built-in sort. The custom comparer
            // takes over.
            e.Handled = true;
            MySortingFunc( e.Column );
        }

        private void MySortingFunc(DataGridColumn column)
        {
            // Toggles the direction: an unsorted or descending column becomes ascending, and an
            // ascending one becomes descending.
            column.SortDirection =
                (column.SortDirection == null || column.SortDirection == ListSortDirection.Descending)
                    ? ListSortDirection.Ascending
                    : ListSortDirection.Descending;
            // get the ICollectionView
            var collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(Transformer.TableMappingWithPath.TableMapping.Mappings);
            // After the toggle above, SortDirection is never null, so GetValueOrDefault returns
            // the new direction.
            var myComparer = new MySort( column.SortDirection.GetValueOrDefault(), column );
            // Setting CustomSort re-sorts the view at once. The view keeps this comparer until it
            // is replaced.
            collectionView.CustomSort = myComparer;
        }

        /// <summary>
        /// Treats two cells as equal when they refer to the same row item. The Distinct calls use
        /// it to reduce a cell selection to rows.
        /// </summary>
        private class MyComparer : IEqualityComparer<DataGridCellInfo>
        {
            public bool Equals(DataGridCellInfo x, DataGridCellInfo y)
            {
              return x.Item == y.Item;
            }

            /// <summary>
            /// Returns the comparer object's own hash, which is the same for every cell. Distinct
            /// therefore decides each pair by Equals alone.
            /// </summary>
            public int GetHashCode(DataGridCellInfo obj)
            {
              return base.GetHashCode();
            }
        }

        /// <summary>
        /// Runs before the grid handles a command. A tab-delimited paste can be turned into a bulk
        /// row paste instead of a paste into one cell.
        /// </summary>
        private void CI_PreviewExecuted ( object sender, ExecutedRoutedEventArgs e )
        {
            try
            {
                // Other commands, and a paste that is declined, pass through untouched to normal
                // cell handling.
                if ( e.Command == ApplicationCommands.Paste )
                {
                    var clipboardText   = Clipboard.GetText();

                    // If there's a TAB delimiter involved, then there's likely data to paste into mulitple cells
                    //
                    if ( clipboardText.Contains( "\t" ) )
                    {
                        var result  = MessageBox.Show( "The text you are pasting appears to be tab-delimited. Click 'Yes' if you are attempting to paste multiple records/fields, or 'No' if you would like the contents of the clipboard pasted into the current cell.", "Paste Options", MessageBoxButton.YesNo, MessageBoxImage.Question );
                        // On Yes the event is marked handled, so the grid does not also paste the
                        // raw text into the current cell. On No, the text goes into the cell.
                        if ( result == MessageBoxResult.Yes )
                        {
                            PasteMappingsFromClipboard( null, null );
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Catches failures such as Clipboard.GetText throwing. PasteMappingsFromClipboard
                // handles its own errors.
                MessageBox.Show( string.Format( "Paste operation failed: {0}", ex.Message ), "Operation Failed", MessageBoxButton.OK );
            }
        }

        /// <summary>
        /// Handles only the Delete key; other keys get no special handling here.
        /// </summary>
        private void MyTableMappingGrid_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                {
                    if (TableMappingsGrid.SelectedCells.Count == 0)
                        return;

                    // Only the first selected cell is checked. If it is on a real row, every
                    // selected row is deleted.
                    var firstCell = TableMappingsGrid.SelectedCells[0];
                    var tableEntry = firstCell.Item as HL7TableMappingItem;

                    // When the first selected cell is on the blank entry row, the key press does
                    // nothing.
                    if (tableEntry == null || tableEntry.IsEmpty)
                        return;
                    
                    DeleteTableMapping_Click(null, null);
                    break;
                }
            }  
        }
    }
}

/*
 * Shows one HL7 schema configuration through an HL7SchemaViewModel, with the schema name added to
 * the window title. Event handlers turn mouse clicks on grid rows into the view model's edit
 * commands. They also keep a grid's selected row scrolled into view and select a text box's
 * contents. A pick from the search box is passed to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Device
{
    public partial class HL7SchemaUI : WindowBase
    {
        private readonly HL7SchemaViewModel _viewModel;

        public HL7SchemaUI()
        {
            InitializeComponent();
        }

        public HL7SchemaUI(HL7SchemaConfiguration config) : this()
        {
            // The view model is kept in a field because the handlers below call its commands
            // directly.
            DataContext = _viewModel = new HL7SchemaViewModel(config);

            // Set window title
            Title += " - " + config.SchemaName;
        }

        #region Event handlers

        /// <summary>
        /// Any DataGrid can use this handler, since it takes the grid from the sender.
        /// </summary>
        private void ScrollIntoView(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as DataGrid;

            if (grid?.SelectedItem != null)
            {
                grid.ScrollIntoView(grid.SelectedItem);
            }
        }

        private void EditDataTypeClick(object sender, MouseButtonEventArgs e)
        {
            // Calling the command from code skips the button's automatic enabled check, so
            // CanExecute is checked by hand first.
            if (_viewModel.EditDataTypeCommand.CanExecute(null))
            {
                _viewModel.EditDataTypeCommand.Execute(null);
            }
        }

        private void SelectAll(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;

            if (txtBox != null)
            {
                // The select-all goes through DispatchBackground instead of running at once.
                DispatchBackground(txtBox.SelectAll);
            }
        }

        private void EditSegmentClick(object sender, MouseButtonEventArgs e)
        {
            // A click with no selected row does nothing.
            if (SegmentsGrid.SelectedItem == null)
                return;

            if (_viewModel.EditSegmentCommand.CanExecute(null))
            {
                _viewModel.EditSegmentCommand.Execute(null);
            }
        }

        private void EditCodeTableClick(object sender, MouseButtonEventArgs e)
        {
            if (CodeTableGrid.SelectedItem == null)
                return;

            if (_viewModel.EditCodeTableCommand.CanExecute(null))
            {
                _viewModel.EditCodeTableCommand.Execute(null);
            }
        }

        private void OnSelectItem(object sender, Aviad.WPF.Controls.ItemsSelectedEventArgs e)
        {
            // Only the first selected item is used; a non-SchemaSearchResult reaches SelectResult
            // as null.
            if (e.SelectedItems.Count == 0)
                return;

            _viewModel.SelectResult(e.SelectedItems[0] as SchemaSearchResult);
        }
        #endregion
    }
}

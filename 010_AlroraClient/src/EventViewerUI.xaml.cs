/*
 * Code-behind for an events grid that keeps the selected row scrolled into view whenever the
 * selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Client
{
	public partial class EventViewerUI : UserControl
	{
		public EventViewerUI()
		{
			InitializeComponent();
		}

		private void EventsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var grid = sender as DataGrid;
			if (grid == null || grid.SelectedItem == null)
				return;

			grid.ScrollIntoView(grid.SelectedItem);
		}
	}
}

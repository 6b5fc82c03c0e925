/*
 * Edits the transform's mapping tables in a window that opens centred on the main window and is
 * bound to the shared view model. Any change reported by the MapTables collection sets a flag, and
 * closing the window then queues one compile in the configuration's base class language. When the
 * window is hidden, a pending edit in the MappingItems grid is committed and then cancelled,
 * unless the double-click flag is set. Ctrl+V with tab-separated clipboard text bypasses the
 * grid's own paste and appends one row per line to the selected map table.
 */
namespace Alrora.Device.TransformDevice
{
	using System;
	using System.Windows;
	using System.Linq;
	using System.ComponentModel;
	using System.Windows.Controls;

	using Alrora.Core;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for MapTablePopup.xaml
	/// </summary>
	public partial class MapTablePopup : Window
	{
		/// <summary>
		/// vm.SelectedMapTable is dereferenced on paste, so tabbed pasting is skipped if Config.MapTables
		/// is empty.
		/// </summary>
		private TransformViewModel vm;
		/// <summary>
		/// When true, the next hide skips the commit and cancel of the grid edit; every visibility
		/// change clears it.
		/// </summary>
		private bool IsDoubleClick = false;
        private bool IsViewModelChanged = false;

		public MapTablePopup(TransformViewModel vm, FrameworkElement parentElement)
		{
			this.InitializeComponent();

            this.vm = vm;
            this.ParentElement = parentElement;
			this.DataContext = vm;
			if (this.vm.SelectedMapTable == null)
			{
				// With no map tables the selection stays null, and tab-separated pasting is then
				// skipped.
				vm.SelectedMapTable = vm.Config.MapTables.FirstOrDefault();
			}

			// Open in center of owner.
			this.Owner = Application.Current.MainWindow;
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // Visibility changes are watched as well as closing, so an edit left open in the grid
            // is resolved when the window is merely hidden.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MapTablePopup_IsVisibleChanged);

            // Track changes to viewmodel to Compile due to editing Table in popup
            ((INotifyPropertyChanged)vm.Config.MapTables).PropertyChanged += new PropertyChangedEventHandler(MapTablePopup_PropertyChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(MapTablePopup_Closing);
		}

		public FrameworkElement ParentElement { get; private set; }

        #region Events

        void MapTablePopup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsVisible)
            {
                if (!IsDoubleClick)
                {
                    // CommitEdit runs first so typed values are kept, and CancelEdit then ends any
                    // edit that did not commit.
                    this.MappingItems.CommitEdit();
                    this.MappingItems.CancelEdit();
                }
            }
            this.IsDoubleClick = false;
        }

        void MapTablePopup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.IsViewModelChanged = true;
        }

        void MapTablePopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.IsViewModelChanged)
            {
                this.vm.QueueCompile(this.vm.Config.BaseClassLanguage);
            }
        }

        private void MappingItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.V && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                string clipboard = Clipboard.GetText();
                // IndexOf > 0 needs a tab after the first character, so text that starts with a
                // tab or has none is left to the grid's normal paste.
                if (clipboard.IndexOf('\t') > 0 && this.vm.SelectedMapTable != null)
                {
                    // Marking the key handled stops the grid from pasting the same text a second
                    // time.
                    e.Handled = true;

                    // user is trying to paste a two column data structure
                    foreach (var line in clipboard.Split('\n'))
                    {
                        // Lines are split on '\n' only, so a Windows '\r' stays on the last part
                        // and Trim removes it. For example, "a\t1\r\n\tx" gives the rows (a, 1,
                        // "") and ("", x, ""), and any columns after the third are dropped.
                        var parts = line.Split('\t');
                        if (parts.Length > 0)
                        {
                            // Add the row unless all of its values are empty
                            var item = new MappingTableItem() { InValue = parts[0].Trim(), OutValue = parts.Length > 1 ? parts[1].Trim() : "", Description = parts.Length > 2 ? parts[2].Trim() : "" };
                            // A trailing newline produces an empty last line, and this check skips
                            // it.
                            if (!string.IsNullOrWhiteSpace(item.InValue) || !string.IsNullOrWhiteSpace(item.OutValue) || !string.IsNullOrWhiteSpace(item.Description))
                                this.vm.SelectedMapTable.MappingItems.Add(item);
                        }
                    }
                }
            }
        }

        #endregion
	}
}

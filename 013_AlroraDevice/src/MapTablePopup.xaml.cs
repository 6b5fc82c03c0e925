/*
 * Provides a WPF popup for editing a tracker of map tables and the in/out/description rows of the
 * selected one. Add and remove commands work like the in-table popup, and the opening selection
 * can be chosen by name. Ctrl+V pastes tab-separated clipboard text as new rows of the selected
 * table, and a mouse press on the items list copies its non-empty rows to the clipboard in the
 * same format.
 */
namespace Alrora.Device
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;

    public partial class MapTablePopup : Core.WindowBase
    {
        private readonly Core.Tracker<Core.MapTable> mapTables;
        private Core.MapTable selectedMapTable;
        private Core.RelayCommand addMapTableCommand;
        private Core.RelayCommand removeMapTableCommand;

        public MapTablePopup(Core.Tracker<Core.MapTable> mapTables, string mapTableToSelect = null)
        {
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.mapTables = mapTables;

            // The table whose MappingTableName matches the argument is selected first; if there is
            // none, or the argument is null and no name is null, the first table is used, and an
            // empty tracker gives null.
            this.SelectedMapTable = this.MapTables.FirstOrDefault(e => e.MappingTableName == mapTableToSelect) ?? this.MapTables.FirstOrDefault();

            this.DataContext = this;
        }

        public Core.MapTable SelectedMapTable
        {
            get { return this.selectedMapTable; }
            set
            {
                if (this.selectedMapTable != value)
                {
                    this.selectedMapTable = value;
                    this.RaisePropertyChanged("SelectedMapTable");
                }
            }
        }

        public Core.Tracker<Core.MapTable> MapTables
        {
            get { return this.mapTables; }
        }

        public ICommand AddMapTableCommand
        {
            get
            {
                return this.addMapTableCommand ?? (this.addMapTableCommand = new Core.RelayCommand((o) =>
                {
                    var newMapTable = new Core.MapTable()
                    {
                        MappingTableName = "New MapTable",
                        TableId = Guid.NewGuid(),
                        UnmatchedUnchanged = true,
                    };

                    this.MapTables.Add(newMapTable);
                    this.SelectedMapTable = newMapTable;
                },
                (o) =>
                {
                    return true;
                }));
            }
        }

        public ICommand RemoveMapTableCommand
        {
            get
            {
                return this.removeMapTableCommand ?? (this.removeMapTableCommand = new Core.RelayCommand((o) =>
                {
                    // Removal happens only on a true dialog result; the selection itself is not
                    // reassigned here.
                    if (true == Core.MessageDialog.ShowFormat("Remove Table?", false, Core.MessageDialogStyle.YesNo, "Remove Map Table '{0}'?", this.SelectedMapTable.MappingTableName))
                    {
                        this.MapTables.Remove(this.SelectedMapTable);
                    }
                },
                (o) =>
                {
                    return this.SelectedMapTable != null;
                }));
            }
        }

        /// <summary>
        /// Intercepts Ctrl+V on the items list; every other key, and V without either Ctrl key
        /// held, reaches the control unchanged.
        /// </summary>
        private void OnItemsSourcePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.V)
            {
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    return;
                }

                var text = Clipboard.GetText();
                // The text must contain a tab after its first character, so "a\tb" (index 1) is
                // pasted, while text with no tab or one starting with a tab is left to the
                // control's normal paste.
                if (text.IndexOf('\t') <= 0)
                {
                    return;
                }

                if (this.SelectedMapTable == null)
                {
                    return;
                }

                // The key is marked handled only after every check has passed, so a rejected paste
                // still reaches the control.
                e.Handled = true;
                // Lines are split on '\n' alone; a Windows line ending leaves '\r' on the last
                // column, which Trim removes, so "A\tB\tC\r" becomes InValue "A", OutValue "B",
                // Description "C".
                foreach (var line in text.Split('\n'))
                {
                    var parts = line.Split('\t');
                    if (parts.Length <= 0)
                    {
                        continue;
                    }

                    // Missing columns become empty strings, and any columns after the third are
                    // ignored.
                    var item = new Core.MappingTableItem()
                    {
                        InValue = parts[0].Trim(),
                        OutValue = parts.Length > 1 ? parts[1].Trim() : "",
                        Description = parts.Length > 2 ? parts[2].Trim() : "",
                    };

                    // Rows with all three fields blank, such as the empty piece after a trailing
                    // newline, are dropped rather than added as empty items.
                    if (string.IsNullOrWhiteSpace(item.InValue) && string.IsNullOrWhiteSpace(item.OutValue) && string.IsNullOrWhiteSpace(item.Description))
                    {
                        continue;
                    }

                    this.SelectedMapTable.MappingItems.Add(item);
                }

                return;
            }
        }

        /// <summary>
        /// Any mouse press on the items list copies the selected table's rows to the clipboard as
        /// tab-separated lines, the format the paste handler reads back.
        /// </summary>
        private void OnItemsSourcePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectedMapTable == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (var line in this.SelectedMapTable.MappingItems)
            {
                // Items whose IsEmpty is set are skipped, so they are not copied.
                if (line.IsEmpty)
                {
                    continue;
                }

                sb.AppendLine(line.InValue + "\t" + line.OutValue + "\t" + line.Description);
            }

            Clipboard.SetText(sb.ToString());
            // Marking the press handled stops it from reaching the list control.
            e.Handled = true;
        }
    }
}

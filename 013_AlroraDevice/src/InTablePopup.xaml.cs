/*
 * Provides a WPF popup for editing a shared tracker of in-tables, with itself as the binding
 * source for the list, the current selection and the add and remove commands. Adding creates a
 * named table with a fresh Guid and selects it, while removing asks for confirmation first.
 */
namespace Alrora.Device
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public partial class InTablePopup : Core.WindowBase
    {
        private readonly Core.Tracker<Core.InTable> inTables;
        private Core.InTable selectedInTable;
        private Core.RelayCommand addInTableCommand;
        private Core.RelayCommand removeInTableCommand;

        public InTablePopup(Core.Tracker<Core.InTable> inTables)
        {
            this.InitializeComponent();
            this.inTables = inTables;
            // Bindings in the XAML resolve against this window, so InTables, SelectedInTable and
            // both commands are read straight from these properties.
            this.DataContext = this;

            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // On an empty tracker this leaves the selection null, which keeps RemoveInTableCommand
            // disabled until a table is added.
            this.SelectedInTable = inTables.FirstOrDefault();
        }

        public Core.InTable SelectedInTable
        {
            get { return this.selectedInTable; }
            set
            {
                // Raising PropertyChanged only on a real change avoids redundant binding updates
                // when the same table is assigned again.
                if (this.selectedInTable != value)
                {
                    this.selectedInTable = value;
                    this.RaisePropertyChanged("SelectedInTable");
                }
            }
        }

        public Core.Tracker<Core.InTable> InTables
        {
            get { return this.inTables; }
        }

        public ICommand AddInTableCommand
        {
            get
            {
                // The command is built on first access and cached in the field, so every binding
                // gets the same instance.
                return this.addInTableCommand ?? (this.addInTableCommand = new Core.RelayCommand((o) =>
                {
                    var newInTable = new Core.InTable()
                    {
                        InTableName = "New InTable",
                        TableId = Guid.NewGuid()
                    };

                    this.InTables.Add(newInTable);
                    this.SelectedInTable = newInTable;
                },
                (o) =>
                {
                    return true;
                }));
            }
        }
        
        public ICommand RemoveInTableCommand
        {
            get
            {
                return this.removeInTableCommand ?? (this.removeInTableCommand = new Core.RelayCommand((o) =>
                {
                    // The table is removed only when the dialog result equals true; any other
                    // answer, including a null result, leaves the tracker unchanged.
                    if (true == Core.MessageDialog.ShowFormat("Remove Table?", false, Core.MessageDialogStyle.YesNo, "Remove In Table '{0}'?", this.SelectedInTable.InTableName))
                    {
                        this.InTables.Remove(this.SelectedInTable);
                    }
                },
                (o) =>
                {
                    // With no selection the command reports it cannot execute, so the lambda above
                    // never reads InTableName from a null table.
                    return this.SelectedInTable != null;
                }));
            }
        }
    }
}

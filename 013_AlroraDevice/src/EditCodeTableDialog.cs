/*
 * Edits a CodeTable's name and description through working copies held in this window, which is
 * its own data context. The constructor loads the table's values, and the name setter checks the
 * schema view model's code tables to see whether the name is free. SaveCommand stays disabled
 * while the name is blank or taken. When run, it writes the working values back and sets
 * DialogResult, so the table is untouched until then.
 */
using Alrora.Core;
using HL7Spy.Profile;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Alrora.Device
{
    /// <summary>
    /// Interaction logic for EditCodeTableDialog.xaml
    /// </summary>
    public partial class EditCodeTableDialog : WindowBase
    {
        public EditCodeTableDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fields must be assigned before CodeTableName is set below, because its setter reads
        /// CodeTable, IsNew and schemaVm.
        /// </summary>
        public EditCodeTableDialog(CodeTable codeTable, HL7SchemaViewModel schemaVm, bool isNew = false) : this()
        {
            this.codeTable = codeTable;
            this.schemaVm = schemaVm;
            this.isNew = isNew;

            Title = isNew ? "Add Code Table" : "Edit " + codeTable.Name;

            this.IsUnique = true;
            this.CodeTableName = codeTable.Name;
            this.CodeTableDescription = codeTable.Description;

            this.DataContext = this;

            // OnPostRender is handed to DispatchBackground rather than called directly here.
            DispatchBackground(OnPostRender);
        }

        private readonly HL7SchemaViewModel			schemaVm;
        private readonly CodeTable					codeTable;
        private readonly bool						isNew;

        private string codeTableName;
        private string codeTableDescription;
        private bool		isUnique;
        private RelayCommand	saveCommand;

        public CodeTable CodeTable { get { return this.codeTable; } }
        public bool IsNew { get { return this.isNew; } }


        public string CodeTableName
        {
            get { return this.codeTableName; }
            set
            {
                if (this.codeTableName != value)
                {
                    this.codeTableName = value;
                    RaisePropertyChanged("CodeTableName");

                    // This resets first, so any name that skips the check below, such as null or
                    // any edit of an existing table, counts as unique.
                    this.IsUnique = true;

                    // The duplicate check runs only when both the dialog and the table are flagged
                    // new.
                    if (this.CodeTableName == null || this.CodeTable.IsNew == false || this.IsNew == false)
                        return;

                    string itemName = this.CodeTableName.Trim();
                    // The match is trimmed and case-insensitive against every existing name.
                    // Typing " adt " when "ADT" exists gives false, and an empty collection gives
                    // true.
                    this.IsUnique = this.schemaVm.CodeTables.All(dt => string.Compare(dt.Name, itemName, StringComparison.InvariantCultureIgnoreCase) != 0);
                }
            }
        }

        public string CodeTableDescription
        {
            get { return this.codeTableDescription; }
            set
            {
                if (this.codeTableDescription != value)
                {
                    this.codeTableDescription = value;
                    RaisePropertyChanged("CodeTableDescription");
                }
            }
        }


        public bool IsUnique
        {
            get { return this.isUnique; }
            set
            {
                if (this.isUnique != value)
                {
                    this.isUnique = value;
                    RaisePropertyChanged("IsUnique");
                }
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (this.saveCommand == null)
                    this.saveCommand = new RelayCommand(parameter => this.SaveCommand_Execute(), this.SaveCommand_CanExecute);
                return this.saveCommand;
            }
        }


        private void SaveCommand_Execute()
        {
            // Values are stored as typed, without the trimming used by the uniqueness check.
            this.CodeTable.Name = this.CodeTableName;
            this.CodeTable.Description = this.CodeTableDescription;

            this.DialogResult = true;
        }

        /// <summary>
        /// This overload has an event-handler signature and only closes, leaving the table
        /// unchanged and DialogResult unset.
        /// </summary>
        private void SaveCommand_Execute(object parameter, RoutedEventArgs e)
        {
            this.Close();
        }

        private bool SaveCommand_CanExecute(object parameter)
        {
            // Whitespace-only names are rejected even though they pass the uniqueness check.
            return string.IsNullOrWhiteSpace(this.CodeTableName) == false && this.IsUnique;
        }

        /// <summary>
        /// A new table starts with its name selected for typing, and an existing one with its
        /// description.
        /// </summary>
        private void OnPostRender()
        {
            // select the name or the description.
            if (this.IsNew)
            {
                this.NameTextBox.Focus();
                this.NameTextBox.SelectAll();
            }
            else
            {
                this.DescriptionTextBox.Focus();
                this.DescriptionTextBox.SelectAll();
            }
        }
    }
}

/*
 * Edits a DataType's name and description through bound working copies. The constructor loads the
 * values, the name setter flags clashes with the schema view model's data types, and SaveCommand
 * writes back to the DataType only while it is enabled.
 */
using Alrora.Core;
using HL7Spy.Profile;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrora.Device
{
	/// <summary>
	/// Interaction logic for EditDataTypeDialog.xaml
	/// </summary>
	public partial class EditDataTypeDialog : WindowBase
	{
		public EditDataTypeDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// dataType and schemaVm are assigned before DataTypeName, because its setter reads them
		/// for the uniqueness check.
		/// </summary>
		public EditDataTypeDialog(DataType dataType, HL7SchemaViewModel schemaVm, bool isNew = false) : this()
		{
			this.dataType = dataType;
			this.schemaVm = schemaVm;
			this.isNew = isNew;

			Title = isNew ? "Add Data Type" : "Edit " + dataType.Name;

			this.IsUnique = true;
			this.DataTypeName = dataType.Name;
			this.DataTypeDescription = dataType.Description;

			this.DataContext = this;

			DispatchBackground(OnPostRender);
		}

		private readonly HL7SchemaViewModel			schemaVm;
		private readonly DataType					dataType;
		private readonly bool						isNew;

		private string dataTypeName;
		private string dataTypeDescription;
		private bool		isUnique;
		private RelayCommand	saveCommand;

		public DataType DataType { get { return this.dataType; } }
		public bool IsNew { get { return this.isNew; } }


		public string DataTypeName
		{
			get { return this.dataTypeName; }
			set
			{
				if (this.dataTypeName != value)
				{
					this.dataTypeName = value;
					RaisePropertyChanged("DataTypeName");

					// This is reset on every change, so a stale clash never outlives the name that
					// caused it.
					this.IsUnique = true;

					// Edits of existing types skip the check, so renaming one to a taken name is
					// not blocked here.
					if (this.DataTypeName == null || this.DataType.IsNew == false || this.IsNew == false)
						return;

					string itemName = this.DataTypeName.Trim();
					// For example, " ST " clashes with an existing "st" because the name is
					// trimmed and compared ignoring case.
					this.IsUnique = this.schemaVm.DataTypes.All(dt => string.Compare(dt.Name, itemName, StringComparison.InvariantCultureIgnoreCase) != 0);
				}
			}
		}

		public string DataTypeDescription
		{
			get { return this.dataTypeDescription; }
			set
			{
				if (this.dataTypeDescription != value)
				{
					this.dataTypeDescription = value;
					RaisePropertyChanged("DataTypeDescription");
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
			this.DataType.Name = this.DataTypeName;
			this.DataType.Description = this.DataTypeDescription;

			// The model changes only here, so closing the window any other way leaves the DataType
			// as it was.
			this.DialogResult = true;
		}

		private void SaveCommand_Execute(object parameter, RoutedEventArgs e)
		{
			this.Close();
		}

		private bool SaveCommand_CanExecute(object parameter)
		{
			// The command is disabled while the name is null, empty or blank, or while IsUnique is
			// false.
			return string.IsNullOrWhiteSpace(this.DataTypeName) == false && this.IsUnique;
		}

		/// <summary>
		/// New items get the name box focused and selected, and existing ones the description box.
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

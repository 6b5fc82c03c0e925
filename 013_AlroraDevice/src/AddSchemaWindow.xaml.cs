/*
 * Dialog that builds a new schema configuration from a name and a base schema, then adds it to the
 * view model's custom schemas and selects it. The window binds to itself, so the name and base
 * chosen in the UI go straight into the new schema object returned by Config. The base is either a
 * standard HL7 version, whose sdf file is attached, or an existing custom schema, whose changes
 * and database file are copied.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;
using HL7Spy.Profile;

namespace Alrora.Device
{
	/// <summary>
	/// Interaction logic for AddSchemaWindow.xaml
	/// </summary>
	public partial class AddSchemaWindow
	{
		private readonly HL7XmlViewModel viewModel;
		private readonly HL7SchemaConfiguration newSchema;
		private ObservableContainer<HL7SchemaConfiguration> allSchemas;
		private RelayCommand addSchemaCommand;

		public AddSchemaWindow()
		{
			InitializeComponent();

			DataContext = this;
		}

		/// <summary>
		/// The new schema gets a fresh key and defaults its base to "2.6"; its name stays unset
		/// until the UI fills it in, which keeps the add command disabled.
		/// </summary>
		public AddSchemaWindow(HL7XmlViewModel vm)
			: this()
		{
			viewModel = vm;

			newSchema = new HL7SchemaConfiguration
			{
				SchemaKey = Guid.NewGuid(),
				BasedOnSchema = "2.6"
			};
		}

		public HL7SchemaConfiguration Config { get { return newSchema; } }

		public ObservableContainer<HL7SchemaConfiguration> AllSchemas
		{
			get
			{
				if (allSchemas == null)
				{
					// Built once on first access, with the standard schemas listed ahead of the
					// custom ones from the view model's configuration.
					allSchemas = new ObservableContainer<HL7SchemaConfiguration>(null);
					allSchemas.AddCollection(viewModel.StandardSchemas);
					allSchemas.AddCollection(viewModel.Config.Schemas);
				}
				return allSchemas;
			}
		}

		public ICommand AddSchemaCommand
		{
			get
			{
				if (addSchemaCommand == null)
				{
					// The command is only enabled while CanAddSchema holds, so Add can rely on a
					// non-blank name and a non-empty base.
					addSchemaCommand = new RelayCommand(o => Add(), o => CanAddSchema());
				}
				return addSchemaCommand;
			}
		}

		void Add()
		{
			// Trimming comes before the duplicate check, so " ADT " is stored as "ADT" and clashes
			// with an existing "adt" under the case-insensitive comparison.
			newSchema.SchemaName = newSchema.SchemaName.Trim();

			if (AllSchemas.Any(s => String.Compare(s.SchemaName, newSchema.SchemaName, StringComparison.InvariantCultureIgnoreCase) == 0))
			{
				MessageDialog.ShowFormat("Name Exists", true, MessageDialogStyle.Ok, "Schema name {0} already exists. Please choose a unique name.", newSchema.SchemaName);
				return;
			}

			// For a standard version such as "2.6", the file attached is "2.6.sdf" in the default
			// profile directory, and the change list starts with the "<Unchanged>" marker.
			if (ProfileFactory.HL7Stardards.Contains(Config.BasedOnSchema))
			{
				newSchema.SchemaChanges.Add("<Unchanged>");
				var path = Path.Combine(ProfileFactory.DefaultProfileDirectory, Config.BasedOnSchema + ".sdf");
				newSchema.HL7DatabaseAttachment.SetFromFile(path);
			}
			else
			{
				// Otherwise the base must be a custom schema whose name matches exactly and
				// case-sensitively; First throws if no such schema exists.
				var basedonSchema = viewModel.Config.Schemas.First(s => s.SchemaName == Config.BasedOnSchema);

				// The base name is replaced by a descriptive copy label, so the new schema no
				// longer refers to its source by name.
				newSchema.BasedOnSchema = String.Format("Copy of {0} at {1}", Config.BasedOnSchema, DateTime.Now);
				newSchema.SchemaChanges.AddRange(basedonSchema.SchemaChanges);

				var schemaFile = basedonSchema.InitDatabase();
				newSchema.HL7DatabaseAttachment.SetFromFile(schemaFile);
			}

			// DialogResult is set only on this success path; Cancel just closes the window.
			viewModel.Config.Schemas.Add(newSchema);
			viewModel.SelectedSchema = newSchema;

			DialogResult = true;
			Close();
		}

		bool CanAddSchema()
		{
			return !(String.IsNullOrWhiteSpace(newSchema.SchemaName) || String.IsNullOrEmpty(newSchema.BasedOnSchema));
		}

		private void Cancel(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alrora.Core;
using HL7Spy.Profile;

namespace Alrora.Device
{
    /// <summary>
    /// View model of the HL7 to XML device settings: the built-in converters and standard HL7
    /// schemas, the device's own schemas, and the selected one.
    /// </summary>
    public class HL7XmlViewModel : ViewModelBase
    {
        private readonly HL7XmlConfiguration _config;
        private readonly IDeviceUIParams _deviceUIParams;
        private ObservableCollection<HL7SchemaConfiguration> _standardSchemas;
        private HL7SchemaConfiguration _selectedSchema;
        private RelayCommand _addSchemaCommand;
        private RelayCommand _editSchemaCommand;
        private RelayCommand _removeSchemaCommand;

        public HL7XmlViewModel(HL7XmlConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _config = config;
            _deviceUIParams = deviceUIParams;
            _selectedSchema = StandardSchemas.Concat(config.Schemas).FirstOrDefault(s => s.SchemaKey == config.ActiveSchemaKey && (config.ActiveSchemaKey != Guid.Empty || s.SchemaName == config.BuiltInSchema));
        }

        public HL7XmlConfiguration Config
        {
            get { return _config; }
        }

        /// <summary>The three converters followed by the standard HL7 schemas.</summary>
        public ObservableCollection<HL7SchemaConfiguration> StandardSchemas
        {
            get
            {
                if (_standardSchemas == null)
                {
                    _standardSchemas = new ObservableCollection<HL7SchemaConfiguration>
                    {
                        new HL7SchemaConfiguration { SchemaKey = HL7XmlConfiguration.LazyConverter, SchemaName = "Lazy XML" },
                        new HL7SchemaConfiguration { SchemaKey = HL7XmlConfiguration.SimplifiedConverter, SchemaName = "Simplified XML" },
                        new HL7SchemaConfiguration { SchemaKey = HL7XmlConfiguration.MirthConverter, SchemaName = "Mirth XML" },
                    };
                    foreach (var standard in ProfileFactory.HL7Stardards)
                    {
                        _standardSchemas.Add(new HL7SchemaConfiguration { SchemaName = standard });
                    }
                }
                return _standardSchemas;
            }
        }

        public HL7SchemaConfiguration SelectedSchema
        {
            get { return _selectedSchema; }
            set
            {
                if (_selectedSchema == value) return;
                _selectedSchema = value;
                if (value != null)
                {
                    _config.ActiveSchemaKey = value.SchemaKey;
                    _config.BuiltInSchema = value.SchemaKey == Guid.Empty ? value.SchemaName : null;
                }
                RaisePropertyChanged("SelectedSchema");
            }
        }

        public ICommand AddSchemaCommand
        {
            get { return _addSchemaCommand ?? (_addSchemaCommand = new RelayCommand(o => new AddSchemaWindow(this).ShowDialog(), o => true)); }
        }

        public ICommand EditSchemaCommand
        {
            get { return _editSchemaCommand ?? (_editSchemaCommand = new RelayCommand(o => new HL7SchemaUI(SelectedSchema).ShowDialog(), o => SelectedSchema != null && !HL7XmlConfiguration.IsBuiltInSchema(SelectedSchema.SchemaKey))); }
        }

        public ICommand RemoveSchemaCommand
        {
            get
            {
                return _removeSchemaCommand ?? (_removeSchemaCommand = new RelayCommand(o =>
                {
                    _config.Schemas.Remove(SelectedSchema);
                    SelectedSchema = StandardSchemas.First();
                }, o => SelectedSchema != null && _config.Schemas.Contains(SelectedSchema)));
            }
        }
    }
}

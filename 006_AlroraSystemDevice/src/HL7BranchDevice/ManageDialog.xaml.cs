#region Systemusing

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Entity;

#endregion

namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// Interaction logic for ManageDialog.xaml
    /// </summary>
    public partial class ManageDialog : WindowBase
    {
        private readonly HL7BranchDeviceConfiguration _configuration;

        private readonly List<HL7ConditionTable> configurationInTables;
        private HL7ConditionTable _selectedInTable;

        public ManageDialog()
        {
            InitializeComponent();
            DataContext = this;
        }


        public ManageDialog(HL7BranchDeviceConfiguration config) : this()
        {
            _configuration = config;
            configurationInTables = config.InTables.ToList();

        }

        public HL7BranchDeviceConfiguration Config
        {
            get { return _configuration; }
        }


        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            _configuration.InTables.Clear();
            _configuration.InTables.AddRange(configurationInTables);
            Close();
        }

        #region Branch In-Tables

        public HL7ConditionTable SelectedInTable
        {
            get { return _selectedInTable; }
            set
            {
                if (_selectedInTable != value)
                {
                    _selectedInTable = value;
                    RaisePropertyChanged("SelectedInTable");
                }
            }
        }

        private void ButtonNewInTable_OnClick(object sender, RoutedEventArgs e)
        {
            var newTable = new HL7ConditionTable()
            {
                MessagePath = new HL7Path("MSH-3"),
                Name = Config.InTables.Select(t => t.Name).GetUnique("New InTable"),
            };
            _configuration.InTables.Add(newTable);
            SelectedInTable = newTable;
        }

        private void ButtonRemoveInTable_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectedInTable != null)
                _configuration.InTables.Remove(SelectedInTable);
        }

        #endregion
    }
}

using System.Collections.ObjectModel;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Device
{
    /// <summary>The assemblies of one plug-in offered as references in the Add Reference dialog.</summary>
    public class DeviceReference : NotifyBase
    {
        private bool _isExpanded;

        public Plugin Plugin { get; set; }

        public ObservableCollection<AssemblyFile> References { get; set; } = new ObservableCollection<AssemblyFile>();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { if (_isExpanded != value) { _isExpanded = value; RaisePropertyChanged("IsExpanded", true, false); } }
        }
    }

    /// <summary>The plug-ins of one display name, as a group in the Add Reference dialog.</summary>
    public class PluginGroup : NotifyBase
    {
        private bool _isExpanded;

        public string PluginName { get; set; }

        public ObservableCollection<DeviceReference> DeviceReferences { get; set; } = new ObservableCollection<DeviceReference>();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { if (_isExpanded != value) { _isExpanded = value; RaisePropertyChanged("IsExpanded", true, false); } }
        }
    }
}

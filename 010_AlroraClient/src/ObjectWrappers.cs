/*
 * Two small view-model wrappers used in selection lists. One pairs a device definition and its
 * channel with a check-box state. The other pairs a group with the tabs it could be imported into
 * and the tab the user chose. Both raise a change notification only when the value actually
 * changes.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    public class DeviceManagerWrapper : NotifyBase
    {
        #region |  Fields  |
        bool m_IsChecked;
        #endregion

        #region |  Constructors  |
        public DeviceManagerWrapper()
        {
        }

        #endregion

        #region |  Properties  |
        public DeviceDefinition DeviceDefinition { get; set; }
        public ChannelVm Channel { get; set; }
        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                // Assigning the same value again raises no PropertyChanged, so bindings are not
                // refreshed needlessly.
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }
        #endregion




    }

    public class GroupImportWrapper : ViewModelBase
    {
        SafeObservable<TabVm> m_ImportToTabs;
        TabVm m_SelectedImportToTab;

        public GroupImportWrapper(GroupVm groupVm)
        {
            this.Group = groupVm;
        }

        public GroupVm Group { get; private set; }

        public SafeObservable<TabVm> ImportToTabs
        {
            // The collection is created on first read and bound to this view model's Dispatcher.
            // Every later read returns that same instance.
            get { return m_ImportToTabs ?? (m_ImportToTabs = new SafeObservable<TabVm>(this.Dispatcher)); }
        }

        public TabVm SelectedImportToTab
        {
            get { return m_SelectedImportToTab; }
            set
            {
                if (m_SelectedImportToTab != value)
                {
                    m_SelectedImportToTab = value;
                    this.RaisePropertyChanged("SelectedImportToTab");
                }
            }
        }


        public override string ToString()
        {
            // This name is the text shown for the group in a list. It throws if Group or its
            // GroupEntity is null.
            return this.Group.GroupEntity.Name;
        }
    }
}

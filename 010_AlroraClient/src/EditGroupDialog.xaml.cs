/*
 * Edit window for one group, bound to the window itself. The constructor starts an edit on the
 * group entity and validates the name right away and again on every Name change. The Save command
 * hands the group to SaveGroupAsync and commits the edit on success; the Cancel command rolls it
 * back. ApplicationServersView lists the server's application servers by machine name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for EditGroupDialog.xaml
    /// </summary>
    public partial class EditGroupDialog
    {
        private readonly GroupVm m_GroupVm;
        private ICollectionView m_ApplicationServersView;
        private RelayCommand m_SaveCommand;
        private RelayCommand m_CancelCommand;
        private string m_Warning;

        /// <summary>
        /// Only loads the XAML; members that read Group need the GroupVm constructor.
        /// </summary>
        public EditGroupDialog()
        {
            InitializeComponent();
        }

        public EditGroupDialog(GroupVm groupVm)
            : this()
        {
            m_GroupVm = groupVm;
            // BeginEdit runs only when the entity has no snapshot yet, so an edit already in
            // progress is kept.
            if (!m_GroupVm.GroupEntity.HasSnapshot)
                m_GroupVm.GroupEntity.BeginEdit();

            Validate();

            DataContext = this;

            // Queued at Background priority so the name box gets focus and has its text selected
            // after the window has loaded.
            Dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                  GroupNameTextBox.Focus();
                                                  GroupNameTextBox.SelectAll();
                                              }), System.Windows.Threading.DispatcherPriority.Background);

            // Re-validates on each Name change, so Warning, and with it CanExecuteSave, follows
            // typing.
            groupVm.GroupEntity.PropertyChanged += (o, e) =>
                                                   {
                                                       if (e.PropertyName == "Name")
                                                           Validate();
                                                   };
        }

        public ICollectionView ApplicationServersView
        {
            get
            {
                if (m_ApplicationServersView == null)
                {
                    // Built once on first access over the server's ApplicationServers collection.
                    m_ApplicationServersView = new ListCollectionView(m_GroupVm.Server.ApplicationServers);
                    m_ApplicationServersView.SortDescriptions.Add(new SortDescription("MachineName", ListSortDirection.Ascending));
                    m_ApplicationServersView.Filter = a =>
                                                      {
                                                          var appServer = (ApplicationServer)a;
                                                          // A clustered application server is listed only when
                                                          // it is the owner.
                                                          if (m_GroupVm.Server.IsAppServerClustered(appServer) && !appServer.IsOwner)
                                                              return false;

                                                          return true;
                                                      };
                }
                return m_ApplicationServersView;
            }
        }

        private void Validate()
        {
            // An exception during the check is swallowed, leaving the previous Warning in place.
            try
            {
                if (String.IsNullOrWhiteSpace(Group.GroupEntity.Name))
                {
                    Warning = "Group name cannot be empty";
                    return;
                }

                // The duplicate check ignores case and skips the group itself, e.g. renaming to
                // 'alpha' while 'Alpha' exists gives "'alpha' already exists".
                if (Group.Server.Groups.Any(g => g != Group && String.Compare(Group.GroupEntity.Name, g.GroupEntity.Name, StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    Warning = string.Format("'{0}' already exists", Group.GroupEntity.Name);
                    return;
                }

                // An empty Warning is what CanExecuteSave treats as valid.
                Warning = string.Empty;
            }
            catch { }
        }

        public GroupVm Group { get { return m_GroupVm; } }

        public ICommand SaveCommand
        {
            get { return m_SaveCommand ?? (m_SaveCommand = new RelayCommand(ExecuteSave, CanExecuteSave)); }
        }

        private async void ExecuteSave(object p)
        {
            // Commits the edit and closes only when the save reports success; on false the dialog
            // stays open with the edits still pending.
            if (await Group.Server.MainWindowVm.GroupsUiVm.SaveGroupAsync(Group, true))
            {
                Group.GroupEntity.EndEdit();
                DialogResult = true;
                Close();
            }
        }

        private bool CanExecuteSave(object p)
        {
            // Save needs a valid name and an entity that is new or changed, so reopening an
            // unchanged existing group keeps Save disabled.
            return string.IsNullOrWhiteSpace(Warning) && (Group.GroupEntity.IsDirty || Group.GroupEntity.IsNew);
        }

        public ICommand CancelCommand
        {
            // Rolls back the entity's edits before closing; DialogResult is left unset.
            get { return m_CancelCommand ?? (m_CancelCommand = new RelayCommand(delegate { Group.GroupEntity.CancelEdit();Close(); }, p => true)); }
        }

        public string Warning
        {
            get { return m_Warning; }
            set { if (m_Warning != value)
                  {
                      m_Warning = value;
                      RaisePropertyChanged("Warning");
                  }
            }
        }
    }
}

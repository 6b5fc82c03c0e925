using Alrora.Core;

namespace Alrora.Client
{
    /// <summary>
    /// Adds, renames and removes the tabs of a group through the group's tab commands.
    /// </summary>
    public partial class TabsDialog : WindowBase
    {
        public TabsDialog(GroupVm groupVm)
        {
            InitializeComponent();
            DataContext = groupVm;
        }
    }
}

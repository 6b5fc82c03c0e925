/*
 * Code-behind for the group dashboard view; it only loads the XAML, leaving all behavior to markup
 * and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for GroupDashboard.xaml
    /// </summary>
    public partial class GroupDashboard : UserControl
    {
        public GroupDashboard()
        {
            InitializeComponent();
        }

    }
}

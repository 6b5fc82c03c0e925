/*
 * WPF user control that loads its XAML layout and hands out named grids and docking containers
 * from it for other code to fill.
 */
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// Interaction logic for InOutViewerProviderControl.xaml
    /// </summary>
    public partial class InOutViewerProviderControl : UserControlBase
    {
        public InOutViewerProviderControl()
        {
            // Builds the XAML tree, and the named fields stay null until it runs.
            this.InitializeComponent();
        }

        /// <summary>
        /// Getters return the named XAML elements themselves.
        /// </summary>
        public Grid InContainer => this.inContainer;
        public ActiproSoftware.Windows.Controls.Docking.ToolWindowContainer InToolWindowContainer => this.inToolWindowContainer;
        public ActiproSoftware.Windows.Controls.Docking.ToolWindowContainer OutToolWindowContainer => this.outToolWindowContainer;
        public Grid OutToolWindow => this.outToolWindow;
        public ActiproSoftware.Windows.Controls.Docking.ToolWindow InAttachmentsViewer => this.inAttachments;

    }

}

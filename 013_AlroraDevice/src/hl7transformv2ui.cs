/*
 * Hosts the inline transform editor view in WPF. The argument-taking constructors set a view model
 * as DataContext, then pull four overlay elements from the control's resources, bind each to that
 * same context and add it to the output tool window. Click handlers switch the view model's
 * SelectedView between the transform, code and options panes. Context-menu handlers open the
 * sender's menu against the sender's own data. The column-width handler feeds EditAreaWidth, which
 * announces only moves larger than one unit.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Alrora.Core;
using Alrora.MessageViewers;

namespace Alrora.Device
{
    /// <summary>
    /// Simple (inline) transform UI
    /// </summary>
    public partial class HL7TransformV2UI : UserControlBase, IDeviceInfoControls, IEmbeddedHelpFile
    {
        /// <summary>
        /// Only the two argument-taking constructors set this field; the overlay, infobar and
        /// view-toggle members all read it.
        /// </summary>
        readonly HL7TransformV2Vm vm;

        /// <summary>
        /// Holds the last width that passed the one-unit threshold in EditAreaWidth; it starts at
        /// zero, so the first width above 1.0 is always published.
        /// </summary>
        double editAreaWidth;

        #region Construction

        public HL7TransformV2UI()
        {
            this.InitializeComponent();
        }

        public HL7TransformV2UI(
            TransformBaseConfiguration config,
            IDeviceUIParams           deviceUIParams)
            : this()
        {
            // DataContext and vm must both be set before the overlay calls, because each overlay
            // copies DataContext and reaches the output window through vm.
            this.DataContext = vm = new HL7TransformV2Vm(config, deviceUIParams);
            this.CreateConditionNotMatchedOverlay();
            this.CreateFilteredOverlay();
            this.CreateSkippedOverlay();
            this.CreateNoMessageOverlay();
        }

        public HL7TransformV2UI(HL7TransformV2Vm vm) : this()
        {
            this.DataContext = this.vm = vm;
            this.CreateConditionNotMatchedOverlay();
            this.CreateFilteredOverlay();
            this.CreateSkippedOverlay();
            this.CreateNoMessageOverlay();
        }

        void CreateConditionNotMatchedOverlay()
        {
            // A missing resource, or one that is not a FrameworkElement, makes the cast yield null
            // and the overlay is not added; the other three Create methods follow the same pattern
            // with their own resource keys.
            var overlay = this.Resources["ConditionNotMatchedOverlay"] as FrameworkElement;
            if (overlay == null)
                return;
            overlay.DataContext = this.DataContext;

            this.vm.InOutViewers.InOutControl.outToolWindow.Children.Add(overlay);
        }

        void CreateNoMessageOverlay()
        {
            var overlay = this.Resources["NoMessageOverlay"] as FrameworkElement;
            if (overlay == null)
                return;
            overlay.DataContext = this.DataContext;

            this.vm.InOutViewers.InOutControl.outToolWindow.Children.Add(overlay);
        }


        void CreateFilteredOverlay()
        {
            var overlay = this.Resources["FilteredOverlay"] as FrameworkElement;
            if (overlay == null)
                return;
            overlay.DataContext = this.DataContext;

            this.vm.InOutViewers.InOutControl.outToolWindow.Children.Add(overlay);
        }

        void CreateSkippedOverlay()
        {
            var overlay = this.Resources["SkippedOverlay"] as FrameworkElement;
            if (overlay == null)
                return;
            overlay.DataContext = this.DataContext;

            this.vm.InOutViewers.InOutControl.outToolWindow.Children.Add(overlay);
        }

        #endregion // Construction

        #region IDeviceInfobarControls

        public FrameworkElement DeviceInfobarControl
        {
            get
            {
                // The DataContext is reassigned on every get, so each caller receives the bar
                // bound to the current vm.
                var infobar = this.Resources["ButtonBar"] as FrameworkElement;
                if (infobar != null)
                    infobar.DataContext = this.vm;

                return infobar;
            }
        }

        #endregion // IDeviceInfobarControls

        #region Transform/Code/Options Toggle

        void OnTransformClick(object sender, MouseButtonEventArgs e)
        {
            this.vm.SelectedView = TransformView.Transform;
        }

        void OnCodeClick(object sender, MouseButtonEventArgs e)
        {
            this.vm.SelectedView = TransformView.Code;
        }

        void OnOptionsClick(object sender, MouseButtonEventArgs e)
        {
            this.vm.SelectedView = TransformView.Optional1;
        }

        #endregion // Transform/Code/Options Toggle

        #region Context Menus

        void ShowContextMenu(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            if (button.ContextMenu != null)
            {
                // A ContextMenu lives in its own popup and does not inherit DataContext from the
                // button, so placement and data are copied over before it opens.
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.DataContext     = button.DataContext;
                button.ContextMenu.IsOpen          = true;
            }
        }

        void OnIndicatorContextMenu(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image == null)
                return;

            var contextMenu    = image.ContextMenu;
            contextMenu.DataContext    = image.DataContext;
            image.ContextMenu.PlacementTarget = image;
            image.ContextMenu.IsOpen = true;

            // Marking the mouse event handled keeps it from routing further and triggering other
            // handlers for the same click.
            e.Handled = true;
        }

        #endregion // Context Menus

        #region UI Handlers

        void OnColumnWidthChanged(object sender, EventArgs e)
        {
            // The edit area width is the syntax column plus the insert column; for example, 240 +
            // 60 gives 300.
            this.EditAreaWidth = Math.Abs(EditAreaSyntax.ActualWidth + InsertCol.ActualWidth);
        }

        public double EditAreaWidth
        {
            get { return this.editAreaWidth; }
            set
            {
                // Changes of 1.0 or less are dropped: starting from 300, a value of 300.6 is
                // ignored, while 301.5 is stored and announced, which avoids notifications for
                // tiny layout shifts.
                var delta = Math.Abs(this.editAreaWidth - value);
                var eps   = 1.0;
                if (delta > eps)
                {
                    this.editAreaWidth = value;
                    this.RaisePropertyChanged("EditAreaWidth");
                }
            }
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as DataGrid;
            // Returns when the selection is cleared, since ScrollIntoView needs an item to scroll
            // to.
            if (grid == null || grid.SelectedItem == null)
                return;

            grid.ScrollIntoView(grid.SelectedItem);
        }

        #endregion // UI Handlers

        #region IEmbeddedHelpFile Members

        public virtual Stream GetHelpFile()
        {
            // No embedded stream is supplied here; derived classes may override this to return
            // one.
            return null;
        }

        public virtual string FileName 
        {
            get { return "http://help.example/devices/hl7transformv2/"; }
        }
        
        public String Keyword
        {
            get { return string.Empty; }
        }

        string path;

        /// <summary>
        /// Plain backing field with no validation; whatever is assigned is returned unchanged.
        /// </summary>
        public string CachePath
        {
            get { return this.path; }
            set { this.path = value; }
        }

        #endregion // IEmbeddedHelpFile Members
    }
}

/*
 * Hosts the WPF editor for a transform device and binds a view model as its DataContext. On each
 * Loaded that has a view model, it rebuilds the view model's generated classes and reopens a code
 * editor window that the previous Unloaded hid. It saves the owner channel if that rebuild alone
 * made the channel dirty. Only the first load fills each transform's condition and transform
 * snippet editors from the matching base-class code file, or switches to the third tab when there
 * are no transforms. Clicking a function button appends a transform and puts the caret after its
 * expression in the grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Antlr.Runtime;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.TransformDevice
{
    /// <summary>
    /// Interaction logic for TransformDeviceUI.xaml
    /// </summary>
    public partial class TransformDeviceUI : UserControl, IDeviceInfoControls, IEmbeddedHelpFile
    {
        TransformViewModel viewModel;
        /// <summary>
        /// Set by the Unloaded handler so the next Loaded can reopen the code editor window that
        /// unloading hid.
        /// </summary>
        bool wasCodeEditorWindowOpen = false;

        IDeviceUIParams deviceUIParams;

        /// <summary>
        /// Only the three-argument constructor sets this; otherwise ConfigurationExtension returns
        /// null.
        /// </summary>
        FrameworkElement configurationExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformDeviceUI" /> class.
        /// </summary>
        public TransformDeviceUI()
        {
            this.InitializeComponent();
            this.Unloaded += this.TransformDeviceUIUnloaded;

            // Captured by the Loaded handler; the finally block sets it even if the first setup
            // throws, so later loads skip the snippet editor setup and the tab selection.
            bool resetSelectedItem = false;
            this.Loaded += (e, arg) =>
            {
                // Parameterless construction leaves viewModel and deviceUIParams null, so the
                // handler does nothing then.
                if (viewModel == null)
                    return;

                viewModel.IsVisible = true;

                // Read before the classes are regenerated, so a save happens only when this load
                // made the channel dirty, not when it was already dirty.
                bool wasDirty = this.deviceUIParams.OwnerChannel.IsDirty;
                viewModel.CreateQClass();
                viewModel.DeviceConfiguration.CreateInTableClass();
                viewModel.DeviceConfiguration.CreateMapTableClass();
                viewModel.DeviceConfiguration.CreateTemplatesClass();
                if (wasCodeEditorWindowOpen)
                    viewModel.ShowBaseFunctionsCommand.Execute(null);
                if (this.deviceUIParams.OwnerChannel.IsDirty && !wasDirty)
                    this.deviceUIParams.OwnerChannel.SaveChannel(true, true);

                if (resetSelectedItem == true)
                    return;

                try
                {
                    Mouse.OverrideCursor = Cursors.AppStarting;
                    foreach (Transform trans in viewModel.DeviceConfiguration.Transforms)
                    {
                        // Code files are matched to transforms by a name equal to TransformId; a
                        // transform without a matching file keeps its editors unloaded.
                        CodeFile cf = viewModel.DeviceConfiguration.BaseClassCode.CodeFiles.FirstOrDefault(f => f.CodeFileName == trans.TransformId);

                        if (cf != null)
                        {
                            // Both UI properties are cast to SnippetEditor; an
                            // InvalidCastException stops the loop, but the finally block still
                            // resets the cursor.
                            SnippetEditor se = (SnippetEditor)trans.ConditionUI;
                            se.LoadSnippedEditor(viewModel, cf.Code);

                            se = (SnippetEditor)trans.TransformUI;
                            se.LoadSnippedEditor(viewModel, cf.Code);
                        }
                    }

                    // With no transforms, index 2 selects the third tab instead of the empty
                    // transform list.
                    if (this.viewModel.DeviceConfiguration.Transforms.Count == 0)
                        this.InfoTabs.SelectedIndex = 2;
                }
                finally
                {
                    resetSelectedItem = true;
                    Mouse.OverrideCursor = null;
                }
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformDeviceUI" /> class.
        /// </summary>
        /// <param name="config">The device configuration.</param>
        /// <param name="deviceUIParams">The device UI params.</param>
        public TransformDeviceUI(TransformDeviceConfiguration config, IDeviceUIParams deviceUIParams)
            : this()
        {
            this.deviceUIParams = deviceUIParams;
            viewModel = new TransformViewModel(config, deviceUIParams);
            this.DataContext = viewModel;
        }


        public TransformDeviceUI(TransformViewModel vm, IDeviceUIParams deviceUIParams, FrameworkElement configurationExtension)
            : this()
        {
            this.deviceUIParams = deviceUIParams;
            viewModel = vm;
            this.DataContext = viewModel;
            this.configurationExtension = configurationExtension;
        }

        public FrameworkElement ConfigurationExtension
        {
            get { return this.configurationExtension; }
        }

        void TransformGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolling is posted at Background priority so it runs after the grid has handled the
            // selection change.
            if (viewModel.SelectedTransform != null)
                this.Dispatcher.BeginInvoke(new Action(this.ScrollIntoView), System.Windows.Threading.DispatcherPriority.Background);
        }

        public FrameworkElement DeviceInfobarControl
        {
            get
            {
                // The same ButtonBar resource instance receives the view model as its DataContext
                // on every read.
                var element = (this.Resources["ButtonBar"] as FrameworkElement);
                element.DataContext = viewModel;
                return element;
            }
        }

        void FieldFunctionButtonClick(object sender, RoutedEventArgs e)
        {
            // Any exception here, such as a Tag that is not a Function, is swallowed by the empty
            // catch, and a transform that was already added stays in the list.
            try
            {
                Function function = (Function)((Button)sender).Tag;
                // A name ending in "()" takes no arguments and is inserted whole. Otherwise the
                // name is cut just after its first '(' so the user types the arguments:
                // "Left(text, n)" becomes Prefix + "Left(". When '(' is missing or at index 0, the
                // whole name is used.
                if (function.Name.EndsWith("()"))
                {
                    viewModel.AddTransform(function.Prefix + function.Name);
                }
                else
                {
                    int i = function.Name.IndexOf('(');
                    viewModel.AddTransform(function.Prefix + (i > 0 ? function.Name.Substring(0, i + 1) : function.Name));
                }

                // The new transform is read as the last item of Transforms.
                Transform ft = viewModel.DeviceConfiguration.Transforms.Last();
                ft.Description = function.Name;

                this.TransformGrid.Focus();
                // Column index 2 is the cell whose syntax editor receives focus below.
                this.TransformGrid.CurrentCell = new DataGridCellInfo(ft, this.TransformGrid.Columns[2]);

                DataGridCell gridCell = WPFHelpers.TryToFindGridCell(this.TransformGrid, this.TransformGrid.CurrentCell);
                ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor = WPFHelpers.FindVisualChild<ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor>(gridCell);
                if (syntaxEditor != null)
                {
                    syntaxEditor.Focus();
                    // The caret goes just after the first occurrence of the expression in the
                    // editor text; for example, expression "Left(" at offset 0 gives caret offset
                    // 5.
                    syntaxEditor.ActiveView.Selection.StartOffset = syntaxEditor.Text.IndexOf(ft.Expression) + ft.Expression.Length;
                }
            }
            catch
            {
            }
        }

        void StepByStepWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F10 is tested on SystemKey because WPF reports F10 as Key.System, with the real key
            // in SystemKey.
            switch (e.SystemKey)
            {
                case Key.F10:
                    viewModel.StepNextCommand.Execute(null);
                    e.Handled = true;
                    break;
            }
        }

        #region IEmbeddedHelpFile Members

        public virtual Stream GetHelpFile()
        {
            // No embedded help stream is supplied; subclasses may override this.
            return null;
        }

        public virtual string FileName
        {
            get { return "http://help.peldalix.com/devices/transform/"; }
        }

        public string Keyword
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Stored here and exposed through CachePath; nothing in this class reads it.
        /// </summary>
        string cachePath;

        public string CachePath
        {
            get { return this.cachePath; }
            set { this.cachePath = value; }
        }

        #endregion

        private void TransformDeviceUIUnloaded(object sender, RoutedEventArgs e)
        {
            if (viewModel == null)
                return;

            viewModel.IsVisible = false;
            // Recorded before the window is hidden so that the Loaded handler reopens it when the
            // control comes back.
            wasCodeEditorWindowOpen = viewModel.IsCodeEditorWindowOpen;
            if (wasCodeEditorWindowOpen)
                viewModel.HideCodeWindow();
        }

        private void ScrollIntoView()
        {
            this.TransformGrid.ScrollIntoView(viewModel.SelectedTransform);
        }
    }
}

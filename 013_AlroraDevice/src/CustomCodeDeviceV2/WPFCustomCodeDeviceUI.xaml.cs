using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;
using System.Windows.Threading;

using Alrora.Core;
using Alrora.Share;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using IOPath = System.IO.Path;

namespace Alrora.Device.CustomCodeDeviceV2
{
    /// <summary>
    /// Interaction logic for WPFCustomCodeDeviceUI.xaml
    /// </summary>
    public partial class WPFCustomCodeDeviceUI : UserControl, IDeviceInfoControls, IDeviceContextMenuItems, IEmbeddedHelpFile
    {
        /// <summary>
        /// Set only by the view-model constructor; the parameterless constructor leaves it null,
        /// which is why the handlers check it.
        /// </summary>
        private readonly WPFCustomCodeDeviceViewModel _viewModel;

        /// <summary>
        /// Set after the first compile or load pass; until then, selection changes in the indicator
        /// cells do not toggle the code language.
        /// </summary>
        private bool _viewIsReady;
        private readonly IDeviceUIParams _deviceUIParams;


        public WPFCustomCodeDeviceUI() : base()
        {
            InitializeComponent();
        }

        public WPFCustomCodeDeviceUI(WPFCustomCodeDeviceViewModel vm) : this()
        {
            _viewModel = vm;
            _deviceUIParams = vm.DeviceUIParams;
            _viewModel.CodeEditor = this.codeEditor.syntaxEditor;
            this.DataContext = _viewModel;

            codeEditor.SetSearchAction(OnSearch);

            // Read before the default code file is added, so the automatic save below runs only
            // when the channel had no pending changes already.
            bool wasDirtyCode = _viewModel.DeviceUIParams.OwnerChannel.IsDirty;

            // An empty code file list marks a device with no code yet; it gets one primary file
            // holding the view model's primary class code, selected and made current.
            if (vm.Config.BaseClassCode.CodeFiles.Count == 0) // new device
            {
                CodeFile cf = new CodeFile()
                {
                    Code = vm.PrimaryClassCode,
                    CodeFileName = "Custom Device",
                    IsPrimaryCode = true,
                    IsSelected = true
                };
                vm.Config.BaseClassCode.CodeFiles.Add(cf);
                _viewModel.CodeControl.CurrentCodeFile = cf;

                if (!wasDirtyCode)
                {
                    _viewModel.DeviceUIParams.OwnerChannel.SaveChannel(true, true);
                }

            }

            // The compile event and the Loaded handler share one refresh path, so the view
            // refreshes after each compilation and whenever it is loaded again.
            vm.Config.BaseClassCode.CodeCompiled += (sender, e) => CodeControl_CodeCompiled();
            this.Loaded += UserControl_Loaded;
            this.Unloaded += UserControl_Unloaded;
        }

        /// <summary>
        /// Builds the view model from the parameters and configuration; the chained constructor
        /// already sets _deviceUIParams from the view model, and it is set again here from the
        /// argument.
        /// </summary>
        public WPFCustomCodeDeviceUI(WPFCustomCodeConfiguration config, IDeviceUIParams deviceUIParams) :
            this(new WPFCustomCodeDeviceViewModel(deviceUIParams, config))
        {
            _deviceUIParams = deviceUIParams;
        }

        void CodeControl_CodeCompiled()
        {
            if (this._viewModel == null) return;

            this._viewModel.IsVisible = true;

            // Message processing is skipped unless the device is started, but the latest processed
            // message is still loaded and the transform run once so the view shows current output.
            this._viewModel.SkipMessageProcessing = !this._viewModel.IsStarted;

            var msg = _deviceUIParams?.GetProcessedMessage(false);
            if (msg != null)
                _viewModel.InboundMessage = msg.Message;
            _viewModel.IsDeviceActive = true;

            this._viewModel.RunTransform(false, false);

            // From here on, IndicatorCellsPresenter_SelectionChanged may toggle the code language.
            _viewIsReady = true;
        }

        private void ErrorListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CompilerError err = errorListView.SelectedItem as CompilerError;
            // Runs at most once; each break is an early exit when the error has no line, no file
            // name or no matching code file.
            while (err != null)
            {
                if (err.Line <= 0)
                {
                    break;
                }

                string name = IOPath.GetFileNameWithoutExtension(err.FileName);
                if (name == null)
                {
                    break;
                }

                // The code file name is the part before the first dot: an error in 'Custom
                // Device.g.cs' gives 'Custom Device.g' without extension, then 'Custom Device'.
                string transformName = name.Substring(0, name.IndexOf('.'));
                CodeFile cf = this._viewModel.CodeControl.ControlConfiguration.CodeFiles.FirstOrDefault(cd => cd.CodeFileName == transformName);
                if (cf == null)
                {
                    break;
                }
                cf.IsSelected = true;

                codeEditor.syntaxEditor.ActiveView.Selection.StartPosition = new ActiproSoftware.Text.TextPosition(err.Line - 1, err.Column - 1);
                codeEditor.syntaxEditor.Focus();

                break;
            }

        }

        #region IDeviceInfoControls Members
        public FrameworkElement DeviceInfobarControl
        {
            get
            {
                FrameworkElement buttonBar = this.Resources["ButtonBar"] as FrameworkElement;
                if (buttonBar != null)
                {
                    // The bar from the resources takes this control's DataContext on each access,
                    // and its symbol selector is pointed at this editor so navigation acts on the
                    // code being edited.
                    buttonBar.DataContext = this.DataContext;

                    var selector = WPFHelpers.FindVisualChild<ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives.NavigableSymbolSelector>(buttonBar);
                    if (selector != null)
                    {
                        selector.SyntaxEditor = codeEditor.syntaxEditor;
                    }
                }
                return buttonBar;
            }
        }
        #endregion

        #region IDeviceContextMenuItems Members
        /// <summary>
        /// The device's own context menu entry: create a Visual Studio device from the code.
        /// </summary>
        public List<MenuItem> DeviceContextMenuItems
        {
            get
            {
                var items = new List<MenuItem>();
                // Without a view model the list is returned empty.
                if (_viewModel != null)
                    items.Add(new MenuItem { Header = "Create Visual Studio Device", Command = _viewModel.CreateVsDeviceCommand });
                return items;
            }
        }
        #endregion

        private void IndicatorCellsPresenter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModel == null) return;

            // Toggles only on a real change from one item to another after the view is ready; a
            // first selection, which removes nothing, leaves the language alone.
            if (this._viewIsReady && e.AddedItems.Count > 0 && e.RemovedItems.Count > 0 && e.AddedItems[0] != e.RemovedItems[0])
            {
                this._viewModel.ToggleCodeLanguage();
            }

        }

        private void FileNameTextBlock_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            this.codeEditor.ToggleSearchWindow(sender, e);
        }

        #region IEmbeddedHelpFile Members

        public string FileName
        {
            get
            {
                // Empty when no view model is attached.
                return _viewModel != null ? _viewModel.HelpFileName : string.Empty;
            }
        }

        public string Keyword
        {
            get
            {
                return "";
            }
        }

        public WPFCustomCodeControl CcdControl
        {
            get
            {
                return this.codeEditor;
            }
        }

        private string _cachePath;
        public string CachePath
        {
            get
            {
                return _cachePath;
            }
            set
            {
                _cachePath = value;
            }
        }

        public Stream GetHelpFile()
        {
            return null;
        }

        #endregion

        private void CompileIndicator_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // A left click opens the button's context menu, anchored below the button.
            var cmsButton = (Button)sender;
            while (cmsButton != null)
            {
                cmsButton.ContextMenu.PlacementTarget = cmsButton;
                cmsButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                break;
            }

            cmsButton.ContextMenu.IsOpen = true;

        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the search-all command if it can execute, then queues focusing the first
            // result at Background priority, after pending binding and layout work.
            if (e.Key == Key.Return)
            {
                if (this._viewModel.CodeControl.SearchAllCommand.CanExecute(null))
                {
                    this._viewModel.CodeControl.SearchAllCommand.Execute(null);
                    this.Dispatcher.BeginInvoke(new Action(OnSearchResultsUpdated), DispatcherPriority.Background);
                }
            }
        }

        private void codeEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Matches Ctrl+Shift+F with either Ctrl and either Shift key; marking it handled keeps
            // the editor from also processing the keystroke.
            if (e.Key == Key.F && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                                  (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            {
                e.Handled = true;
                OnSearch(sender, e);
            }
        }

        private void OnSearch(object sender, RoutedEventArgs e)
        {
            // The search tab is selected first; focus is queued at Background priority so it is
            // set after the tab switch has been laid out.
            TabContainer.SelectedItem = SearchAllToolWindow;
            this.Dispatcher.BeginInvoke(new Action(SetSearchFocus), DispatcherPriority.Background);
        }

        private void SearchResultsGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Enter on the grid jumps to the selected result; with no selected row nothing
                // happens.
                var selectedRow = SearchResultsGrid.SelectedItem as SearchResult;
                if (selectedRow == null)
                {
                    return;
                }
                SetSelection(selectedRow);
            }
        }

        private void SearchResultsGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores any sender that is not a DataGridRow, and rows whose item is not a
            // SearchResult.
            var row = sender as DataGridRow;
            if (row == null)
            {
                return;
            }
            var searchResult = row.Item as SearchResult;
            if (searchResult == null)
            {
                return;
            }
            SetSelection(searchResult);
        }

        private void SetSelection(SearchResult searchResult)
        {
            try
            {
                _viewModel.CodeControl.CurrentCodeFile = searchResult.CodeFile;
                // The search line is one-based and reduced by one for TextPosition; the selection
                // then spans the search text's length, so a match of 'Foo' at offset 200 selects
                // offsets 200 to 203.
                var startOffset = _viewModel.CodeControl.CurrentCodeEditor.ActiveView.PositionToOffset(new ActiproSoftware.Text.TextPosition(searchResult.Line - 1, searchResult.Col));
                _viewModel.CodeControl.CurrentCodeEditor.ActiveView.Selection.StartOffset = startOffset;
                _viewModel.CodeControl.CurrentCodeEditor.ActiveView.Selection.EndOffset = startOffset + searchResult.SearchText.Length;
                _viewModel.CodeControl.CurrentCodeEditor.Focus();
            }
            catch (Exception exc)
            {
                // Any failure while switching files or setting the selection is logged as a
                // warning instead of leaving the event handler.
                WPFCustomCodeDeviceViewModel.Logger.WarnFormat(5490, "Setting selection to search result failed: {0}", exc.GetExceptionChain(false));
            }
      
        }

        private void CodeControl_CompilationCompleted(object sender, DynamicClass dynamicClass)
        {
            // Only a compilation with a results object, an error collection and no errors sends
            // the tab container back to its first tab, queued on the dispatcher.
            if (dynamicClass.CompilerResults != null && dynamicClass.CompilerResults.Errors != null && !dynamicClass.CompilerResults.Errors.HasErrors)
            {
                this.Dispatcher.BeginInvoke(new Action(ResetErrorTabSelection));
            }
        }

        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.IsVisible = false;
                
            }
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CodeControl_CodeCompiled();
        }

        private void ResetErrorTabSelection()
        {           
            TabContainer.SelectedIndex = 0;
        }

        private void OnSearchResultsUpdated()
        {
            // With no results, focus stays where it is; otherwise the grid takes focus with its
            // first row selected.
            if (SearchResultsGrid.Items.Count == 0)
            {
                return;
            }
            SearchResultsGrid.Focus();
            WPFHelpers.SelectDataGridRowByIndex(SearchResultsGrid, 0);
        }


        private void SetSearchFocus()
        {
            // Selecting the existing text lets the next typed query replace it.
            SearchTextBox.SelectAll();
            SearchTextBox.Focus();
        }
    }
}

/*
 * Code-behind for a WPF code-editing control built around an ActiproSoftware SyntaxEditor named
 * Editor, with a CustomCodeControlViewModel as its data context. Most UI handlers unwrap the
 * sender's DataContext or Tag into a code file document, assembly file, event wrapper, search
 * result or compile error and pass it to the view model. Lazily created RelayCommands expose
 * search, compilation folder, Visual Studio template, snippet and language actions to a toolbar
 * whose DataContext is this control. Editor keystrokes drive two chord flags: Ctrl+E then D
 * formats, and Ctrl+K then C or U comments or uncomments. The constructors that take a
 * configuration or a view model hook IntelliPrompt session creation, where completion lists lose
 * items that name code files and may be re-sorted by a trailing overload number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet.Resolution;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.MessageViewers;
using Alrora.Share;
using Alrora.Share.Entity;
using Antlr.Runtime;

namespace Alrora.Device
{
    public partial class CustomCodeControl : UserControlBase
    {
        /// <summary>
        /// Set only by the constructors that take a configuration or a view model, and left null by
        /// the parameterless one; UnlockDocument_OnClick and NewReferences_OnNewItemAdding test it
        /// for null before using it.
        /// </summary>
        private readonly CustomCodeControlViewModel _vm;
        /// <summary>
        /// Built in the parameterless constructor from Editor, and every other constructor chains
        /// there, so a provider always exists.
        /// </summary>
        private readonly SearchProvider _searchProvider;
        /// <summary>
        /// Created on first read of Toolbar and reused after that.
        /// </summary>
        private CustomCodeControlToolbar _toolbar;
        /// <summary>
        /// Each command field is filled on the first read of its property, so a single RelayCommand
        /// instance is returned every time.
        /// </summary>
        private RelayCommand _searchCommand;
        private RelayCommand _openCompilationDirectoryCommand;
        private RelayCommand _createVisualStudioTemplateCommand;
        private RelayCommand _insertSnippetCommand;
        private RelayCommand _setLanguageCommand;
        /// <summary>
        /// Armed by Ctrl+E in Editor_OnPreviewKeyDown; the very next key that reaches the chord
        /// checks there clears it, whether or not that key is D.
        /// </summary>
        private bool _hasChordFormat;
        /// <summary>
        /// Armed by Ctrl+K; the next key that reaches the chord checks clears it, and only C or U
        /// acts on it.
        /// </summary>
        private bool _hasChordComment;

        public CustomCodeControl()
        {
            XamlInitializer.Initialize(this);

            _searchProvider = new SearchProvider(Editor);
        }

        /// <summary>
        /// Passes the default class type through and leaves baseType null.
        /// </summary>
        public CustomCodeControl(WPFCustomCodeControlConfiguration config, IDeviceUIParams deviceUiParams, bool isCustomDevice, bool autoSaveOnInitialCodeGeneration)
            : this(config, deviceUiParams, isCustomDevice, autoSaveOnInitialCodeGeneration, "Alrora.Device.CustomDevice") {}

        public CustomCodeControl(WPFCustomCodeControlConfiguration config, IDeviceUIParams deviceUiParams, bool isCustomDevice, bool autoSaveOnInitialCodeGeneration = true, string customClassType = "Alrora.Device.CustomDevice", Type baseType = null)
            : this()
        {
            // One assignment sets both DataContext and _vm, so the XAML bindings and the
            // code-behind share a single view model instance.
            DataContext = _vm = new CustomCodeControlViewModel(config, deviceUiParams, isCustomDevice, customClassType: customClassType, autoSaveOnInitialCodeGeneration: autoSaveOnInitialCodeGeneration);

            //fix null-related context menu problem in references treeview
            Loaded += (c,e) => _vm.OwnerWindow = WPFHelpers.GetParentOfType(this, typeof(Window), false) as Window;
            // A context menu held in Resources is not in the visual tree and does not inherit
            // DataContext, so the view model goes into its Tag.
            var menuStrip = Resources["RemoveReferenceContextMenu"] as ContextMenu;
            if (menuStrip != null) menuStrip.Tag = _vm;
            // Subscribes only after _vm is set, because the handler reads _vm.Config.
            SubscribeToSessionAdding();
        }

        /// <summary>
        /// Wires an existing view model the same way the configuration constructor wires a new one.
        /// </summary>
        public CustomCodeControl(CustomCodeControlViewModel viewModel)
            : this()
        {
            DataContext = _vm = viewModel;

            //fix null-related context menu problem in references treeview
            Loaded += (c,e) => _vm.OwnerWindow = WPFHelpers.GetParentOfType(this, typeof(Window), false) as Window;
            var menuStrip = Resources["RemoveReferenceContextMenu"] as ContextMenu;
            if (menuStrip != null) menuStrip.Tag = _vm;
            SubscribeToSessionAdding();
        }

        public CustomCodeControlViewModel Vm { get { return _vm; } }

        private void SubscribeToSessionAdding()
        {
            Editor.IntelliPrompt.Sessions.ItemAdding += NewReferences_OnNewItemAdding;
        }

        #region Attachments

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) { _vm.SelectedTreeItem = e.NewValue; }

        #endregion

        #region Code files

        /// <summary>
        /// Runs when the rename box's binding writes its text to the source, and leaves rename
        /// mode.
        /// </summary>
        private void NewFileTxt_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            var txt = sender as TextBox;
            if (txt == null) return;
            var cfd = txt.DataContext as CodeFileDocument;
            if (cfd == null) return;
            cfd.IsRenaming = false;
        }

        /// <summary>
        /// Return pushes the binding to the source explicitly and Escape puts back the stored file
        /// name. Both then end rename mode, and every other key passes through untouched.
        /// </summary>
        private void TxtRename_OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                case Key.Escape:
                    var txt = sender as TextBox;
                    if (txt == null) return;
                    var doc = txt.DataContext as CodeFileDocument;
                    if (doc == null) return;
                    if (e.Key == Key.Return)
                    {
                        var binding = BindingOperations.GetBindingExpression(txt, TextBox.TextProperty);
                        if (binding != null) binding.UpdateSource();
                    }
                    else
                    {
                        txt.Text = doc.CodeFile.CodeFileName;
                    }

                    doc.IsRenaming = false;
                    break;
            }
        }

        /// <summary>
        /// Only reacts when the box becomes visible. SelectAll is queued at Background priority so
        /// that it runs after the focus change has been processed.
        /// </summary>
        private void TxtRename_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var txt = sender as TextBox;
            if (txt == null) return;
            if (!txt.IsVisible) return;
            txt.Focus();
            Dispatcher.BeginInvoke(new Action(txt.SelectAll), DispatcherPriority.Background);
        }

        #endregion

        #region Main tab context menu

        /// <summary>
        /// The entered text is compared with the code file's LockPassword by plain string equality.
        /// Empty or whitespace input returns without any message, and a mismatch shows a dialog.
        /// </summary>
        private void UnlockDocument_OnClick(object sender, RoutedEventArgs e)
        {
            var pwd = DocumentPasswordBox.Password;
            if (_vm == null || _vm.EditorDocument == null) return;
            if (string.IsNullOrWhiteSpace(pwd)) return;
            if (_vm.EditorDocument.CodeFile.LockPassword == pwd)
            {
                _vm.EditorDocument.CodeFile.IsLocked = false;
                return;
            }
            MessageDialog.Show("Incorrect password.", "Unlock Document", true, MessageDialogStyle.Ok);
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F:
                    // Needs both Ctrl and Shift held. Marking the event handled keeps the key from
                    // reaching other handlers.
                    if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                    {
                        e.Handled = true;
                        Search();
                    }
                    break;
            }
        }

        private void OnSearchClick(object sender, RoutedEventArgs e) { Search(); }

        private void SearchToggle_OnClick(object sender, RoutedEventArgs e) { _searchProvider.ToggleSearchWindow(); }

        /// <summary>
        /// Selects the search-all tool window and focuses its search box
        /// </summary>
        private void Search()
        {
            TabsContainer.SelectedItem = SearchAllToolWindow;
            // Deferred to the dispatcher so the search box is focused after the tab switch has
            // been processed.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SearchTextBox.Focus();
                SearchTextBox.SelectAll();
            }));
        }

        void HomeSearchResults_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            e.Handled = true;
            var result = SearchResultsGrid.SelectedItem as SearchResult;
            if (result == null) return;
            SelectResult(result);
        }

        void HomeSearchResults_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = sender as DataGridRow;
            if (row == null) return;
            var result = row.Item as SearchResult;
            if (result == null) return;
            SelectResult(result);
        }

        /// <summary>
        /// Finds the open document for the result's code file and does nothing if none is open. It
        /// then selects SearchText.Length characters from the match start. Any exception is logged
        /// as a warning instead of being raised.
        /// </summary>
        void SelectResult(SearchResult result)
        {
            try
            {
                var doc = _vm.CodeFileDocuments.FirstOrDefault(e => e.CodeFile == result.CodeFile);
                if (doc == null) return;
                // Selecting the document comes before the offset is computed, because the offset
                // is taken from Editor.ActiveView.
                doc.IsSelected = true;

                var startOffset = Editor.ActiveView.PositionToOffset(new TextPosition(result.Line - 1, result.Col));
                Editor.ActiveView.Selection.StartOffset = startOffset;
                Editor.ActiveView.Selection.EndOffset = startOffset + result.SearchText.Length;
                Editor.Focus();
            }
            catch (Exception e)
            {
                CustomCodeControlViewModel.Logger.WarnFormat(5617, "Setting selection to search result failed: {0}", e.GetExceptionChain());
            }
        }

        private void Item_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click count of exactly 2 opens the resource; single and triple clicks are
            // ignored.
            switch (e.ClickCount)
            {
                case 2:
                    var item = sender as TextBlock;
                    if (item == null) return;
                    var afileWrap = item.DataContext as AssemblyFile;
                    if (afileWrap == null) return;
                    _vm.OpenResource(afileWrap);
                    break;
            }
        }

        // Resource MenuItem click handlers
        private void MenuItemRemove_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null) return;
            var assem = mi.DataContext as AssemblyFile;
            if (assem == null) return;
            _vm.RemoveResourceCommand.Execute(assem);
        }

        private void MenuItemSave_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null) return;
            var assem = mi.DataContext as AssemblyFile;
            if (assem == null) return;
            _vm.SaveResource(assem);
        }

        private void MenuItemCopyEventName_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null) return;
            var refWrap = mi.DataContext as EventPublicationAttributeWrapper;
            if (refWrap == null) return;
            _vm.CopyEventSubscriptionCode(refWrap);
        }

        private void MenuItemAddEventSubscriptionReferences_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null) return;
            var refWrap = mi.DataContext as EventPublicationAttributeWrapper;
            if (refWrap == null) return;
            _vm.AddEventSubscriptionReferences(refWrap);
        }

        // References TreeView event code drag support
        private void Reference_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Each mouse move with the left button down starts a copy drag that carries the
            // subscription code for the event as a string; DoDragDrop does not return until the
            // drop ends.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            var tb = sender as TextBlock;
            if (tb == null) return;
            var wrap = tb.Tag as EventPublicationAttributeWrapper;
            if (wrap == null) return;
            var data = new DataObject(DataFormats.StringFormat, _vm.GetEventCode(wrap));
            DragDrop.DoDragDrop(tb, data, DragDropEffects.Copy);
        }

        // Code file MenuItem click handlers

        private void MainPage_FileRefAdd_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null) return;
            var codeFileDoc = mi.DataContext as CodeFileDocument;
            if (codeFileDoc == null) return;
            _vm.AddOrRefreshDatabaseConnection(codeFileDoc.CodeFile);
        }

        private void MainPage_FileDelete_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null) return;
            var codeFileDoc = mi.DataContext as CodeFileDocument;
            if (codeFileDoc == null) return;
            _vm.RemoveCodeFileCommand.Execute(codeFileDoc);
        }

        #endregion

        #region Compiler

        /// <summary>
        /// Jumps to a compile error: it selects the error's document and then places a collapsed
        /// caret at the error position.
        /// </summary>
        private void DataGridRow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var dgr = sender as DataGridRow;
            if (dgr == null) return;

            var compileError = dgr.DataContext as CompileErrorWrapper;
            if (compileError == null) return;

            var doc = _vm.CodeFileDocuments.FirstOrDefault(x => x.CodeFile == compileError.CodeFile);
            if (doc == null) return;
            doc.IsSelected = true;
            Editor.ActiveView.Selection.StartPosition = Editor.ActiveView.Selection.EndPosition = new TextPosition(compileError.Error.Line - 1, compileError.Error.Column - 1);

            // Focus is deferred so it lands after the row click has been handled.
            DispatchBackground(() => Editor.Focus());
        }

        public CustomCodeControlToolbar Toolbar
        {
            get
            {
                // DataContext is this control, so the toolbar's bindings reach the command
                // properties defined below.
                return _toolbar
                       ?? (_toolbar = new CustomCodeControlToolbar(Editor) {DataContext = this});
            }
        }

        public System.Windows.Input.ICommand SearchCommand
        {
            get
            {
                // Enabled only while the editor has a document.
                return _searchCommand ?? (_searchCommand = new RelayCommand(
                    x => Search(),
                    x => Editor.Document != null));
            }
        }

        public System.Windows.Input.ICommand OpenCompilationDirectoryCommand
        {
            get
            {
                return _openCompilationDirectoryCommand ?? (_openCompilationDirectoryCommand = new RelayCommand(
                    x => OpenCompilationDirectory(),
                    x => true));
            }
        }

        private void OpenCompilationDirectory()
        {
            try
            {
                // Hands the directory path to the shell; any failure, such as a missing folder, is
                // shown in an error dialog.
                Process.Start(_vm.Compiler.CompileDirectory);
            }
            catch (Exception e)
            {
                DisplayErrorDialog(e);
            }
        }

        public System.Windows.Input.ICommand CreateVisualStudioTemplateCommand
        {
            get
            {
                // Enabled only for custom devices. It serializes the current configuration and
                // passes it to the device UI parameters.
                return _createVisualStudioTemplateCommand ?? (_createVisualStudioTemplateCommand = new RelayCommand(
                    x => CreateVisualStudioTemplate(),
                    x => _vm.IsCustomDevice));
            }
        }

        private void CreateVisualStudioTemplate()
        {
            try
            {
                _vm.DeviceUiParams.RunVsDeviceTemplate(Share.Serialization.Serialize(_vm.Config));
            }
            catch (Exception e)
            {
                DisplayErrorDialog(e);
            }
        }
        #endregion

        #region Snippets and Languages
        public System.Windows.Input.ICommand InsertSnippetCommand
        {
            get
            {
                return _insertSnippetCommand ?? (_insertSnippetCommand = new RelayCommand(
                    x => InsertSnippet(x),
                    x => true));
            }
        }


        /// <summary>
        /// Returns silently for a parameter that is not a CodeSnippetFile or that yields no
        /// snippet. Otherwise it opens a template session on the active view and gives focus back
        /// to the editor afterwards.
        /// </summary>
        private void InsertSnippet(object o)
        {
            var codeSnippetFile = o as CodeSnippetFile;
            if (codeSnippetFile == null) return;
            ICodeSnippet codeSnippet = codeSnippetFile.GetCodeSnippet();
            if (codeSnippet == null) return;
            CodeSnippetTemplateSession session = new CodeSnippetTemplateSession();
            session.CodeSnippet = codeSnippet;
            session.Open(Editor.ActiveView);
            DispatchBackground(() => Editor.Focus());
        }

        public System.Windows.Input.ICommand SetLanguageCommand
        {
            get
            {
                // CanExecute casts the parameter to Language, so the command expects a Language
                // value, and it disables the language that is already configured.
                return _setLanguageCommand ?? (_setLanguageCommand = new RelayCommand(
                    x => SetLanguage((Language)x),
                    x => _vm.Config.Language != (Language)x));
            }
        }

        private void SetLanguage(Language language)
        {
            // Repeats the CanExecute test because Execute can be invoked without it.
            if (_vm.Config.Language == language) return;
            _vm.UpdateLanguage(language);
        }
        #endregion

        public Grid OutAttachmentsContainer { get { return outAttachmentsContainer; } }

        #region Syntax editor

        private void Editor_OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F9:
                    // F9 toggles a breakpoint at the start offset of the current selection.
                    _vm.ToggleBreakpoint(Editor.ActiveView.Selection.StartOffset);
                    break;
            };
        }

        private void Editor_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click in the margin keyed "Indicator" toggles a breakpoint at the first
            // non-whitespace character of the clicked line. A line "    x = 1;" starting at offset
            // 100 gives offset 104.
            var hitInfo = Editor.HitTest(e.GetPosition(Editor.ActiveView.VisualElement));

            switch (hitInfo.Type)
            {
                case HitTestResultType.ViewMargin:
                    if (hitInfo.ViewMargin.Key == "Indicator")
                    {
                        if (hitInfo.ViewLine != null) _vm.ToggleBreakpoint(hitInfo.ViewLine.StartOffset + GetIndent(hitInfo.ViewLine.Text));
                    }
                    break;
            }
        }

        /// <summary>
        /// Counts leading whitespace characters. It returns 0 for an empty string and the full
        /// length for a line that is only whitespace.
        /// </summary>
        private int GetIndent(string v)
        {
            var indents = 0;
            foreach (var chr in v)
            {
                if (!Char.IsWhiteSpace(chr)) break;
                indents++;
            }
            return indents;
        }

        private void Editor_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While code has changed and a completion or other IntelliPrompt session is open, Up
            // or Down queues a compile with 1000 and returns early. Returning early skips the
            // chord checks, so a pending chord stays armed.
            bool hasChanged = _vm.Compiler.HasCodeChanged;

            if (hasChanged)
            {
                bool isSessionActive = Editor.IntelliPrompt.Sessions.Any(f => f.IsOpen);
                if (isSessionActive && (e.Key == Key.Down || e.Key == Key.Up))
                {
                    _vm.QueueCompile(1000);
                    return;
                }
            }

            // Second key of Ctrl+E: only D formats, but any key clears the flag, and the early
            // return means that key cannot arm a new chord.
            if (_hasChordFormat)
            {
                if (e.Key == Key.D)
                {
                    EditorCommands.FormatDocument.Execute(Editor, Editor);
                    e.Handled = true;
                }

                _hasChordFormat = false;
                return;
            }

            // There is no return here, so the key also goes through the Ctrl check below; Ctrl+K
            // pressed twice re-arms the comment chord.
            if (_hasChordComment)
            {
                if (e.Key == Key.C)
                {
                    EditorCommands.CommentLines.Execute(Editor, Editor);
                    e.Handled = true;
                }
                else if (e.Key == Key.U)
                {
                    EditorCommands.UncommentLines.Execute(Editor, Editor);
                    e.Handled = true;
                }
                _hasChordComment = false;
            }

            // The first key of a chord is not marked handled, so the editor still receives Ctrl+E
            // or Ctrl+K.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.E)
                {
                    _hasChordFormat = true;
                }
                else if (e.Key == Key.K)
                {
                    _hasChordComment = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Orders completion items by the number after the last underscore in AutoCompletePreText,
        /// ascending. Items without such a number get Int32.MaxValue and sort after numbered ones,
        /// and equal numbers fall back to the session's CompletionItemSortComparer. For example,
        /// "Get_2" sorts before "Get_10".
        /// </summary>
        private class Comparer : IComparer<ICompletionItem>
        {
            readonly CompletionItemSortComparer _comparer;

            public Comparer(ICompletionSession session)
            {
                _comparer = new CompletionItemSortComparer(session);
            }

            public virtual int Compare(ICompletionItem x, ICompletionItem y)
            {
                var xn = GetOverload(x.AutoCompletePreText);
                var yn = GetOverload(y.AutoCompletePreText);

                if (xn != yn) return xn.CompareTo(yn);
                
                return _comparer.Compare(x, y);
            }

            /// <summary>
            /// "SET_3" gives 3. "PID3" has no underscore, "A_B2" has the non-numeric tail "B2", and
            /// a tail too large for Int32 fails TryParse; all three give Int32.MaxValue.
            /// </summary>
            private int GetOverload(string s)
            {
                // The trailing-digit test rejects most names before any underscore search.
                if (!Char.IsDigit(s.Last()))
                    return Int32.MaxValue;

                var i = s.LastIndexOf('_');
                if (i < 0)
                    return Int32.MaxValue;

                var part = s.Substring(i + 1);
                int number;
                if (Int32.TryParse(part, out number))
                    return number;

                return Int32.MaxValue;
            }
        }

        /// <summary>
        /// Runs for every IntelliPrompt session being added, but only completion sessions are
        /// changed: unmatched items are filtered and items are re-sorted under the rule described
        /// below.
        /// </summary>
        private void NewReferences_OnNewItemAdding(object sender, CollectionChangeEventArgs<IIntelliPromptSession> e)
        {
            if (_vm == null) return;
            var session = e.Item as CompletionSession;

            if (session == null) return;

            session.CanFilterUnmatchedItems = true;
            // Removes every item whose text contains any code file name as a substring, so a file
            // named "Helper" also removes "HelperClass".
            _vm.Config.CodeFiles.ForEach(file => session.Items.Remove(i => i.Text.Contains(file.CodeFileName)));

            var matches = 0;

            // Only the first few member results are checked. The loop stops at the first item
            // whose Tag is not a member resolver result. After the sixth non-extension member it
            // stops without sorting. The custom overload sort is applied only when one of those
            // checked members is declared in a type whose full name starts with
            // "Alrora.Core.HL7", compared without case.
            foreach (var item in session.Items.Select(i => i.Tag as ITypeMemberResolverResult)) {
                if (item == null) break;
                if (item.Member == null || item.Member.IsExtension) continue;
                if (++matches > 5) break;
                // Compares only the length of the "Alrora.Core.HL7" prefix, ignoring case, so any
                // type in that namespace or below it matches.
                if (item.Member.DeclaringType == null || String.Compare("Alrora.Core.HL7", 0, item.Member.DeclaringType.FullName, 0, "Alrora.Core.HL7".Length, true) != 0) continue;
                // A fresh Comparer bound to this session is used, and the break that follows means
                // the list is sorted at most once per session.
                session.SortItems(new Comparer(session));
                break;
            }
        }
    }
}

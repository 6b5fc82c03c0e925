/*
 * Code-behind for a user control that edits code and template files in two ActiproSoftware
 * SyntaxEditors. It is driven by a WPFCustomCodeControlViewModel taken from the DataContext. When
 * the DataContext changes, the control applies the view model's languages and wires its events one
 * time. When the tree selection changes, it shows one editor, makes that file current and restores
 * the file's scroll line. After a compile or a channel save, the work is queued on the dispatcher,
 * which filters compile errors down to the current file, underlines them, or clears the modified
 * flags. The rest are helpers: search window toggling, password locks, event subscription snippets
 * (copied or dragged), and a reordering of completion lists. The editorProgrammaticChange flag is
 * shared between the selection and layout handlers, so a scroll position is recorded only when the
 * user scrolls.
 */
namespace Alrora.Device
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Languages.DotNet.Resolution;
    using ActiproSoftware.Text.LLParser;
    using ActiproSoftware.Text.Tagging;
    using ActiproSoftware.Text.Tagging.Implementation;
    using ActiproSoftware.Text.Utility;
    using IServiceLocator = ActiproSoftware.Text.Utility.IServiceLocator;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
    using Alrora.Core;
    using Alrora.MessageViewers;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Logger;
    using Microsoft.Win32;
    using Language = Alrora.Share.Language;

    /// <summary>
    /// Interaction logic for WPFCustomCodeControl.xaml
    /// </summary>
    public partial class WPFCustomCodeControl : UserControl
    {
        /// <summary>
        /// Used only by the event subscription handlers, which log their failures with a numeric
        /// code instead of showing a dialog.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger("WPFCustomCodeControl");// just one for all of this type

        /// <summary>
        /// The default is NaN, the value WPF treats as Auto when it is bound to a Height. No change
        /// callback is registered, so the control only stores the value.
        /// </summary>
        public static readonly DependencyProperty TreeHeaderHeightProperty =
                            DependencyProperty.Register("TreeHeaderHeight",
                            typeof(double),
                            typeof(WPFCustomCodeControl),
                            new UIPropertyMetadata(double.NaN));

        /// <summary>
        /// Null until the DataContext is a WPFCustomCodeControlViewModel. OnDataContextChanged
        /// replaces it on every DataContext change, including with null.
        /// </summary>
        private WPFCustomCodeControlViewModel codeControlViewModel;

        /// <summary>
        /// Set to true while SelectedFileChangedCallback swaps the file and restores its scroll
        /// line. This stops ActiveView_TextAreaLayout from writing a mid-switch position into the
        /// newly selected file's ScrollOffset.
        /// </summary>
        private bool editorProgrammaticChange;

        /// <summary>
        /// Per control, not per view model. Once it is true, a later view model only gets
        /// RefreshDevices; the one-time subscriptions are not made again.
        /// </summary>
        private bool handlersWired;

        /// <summary>
        /// Fetched lazily by SetCompileErrors from the syntax language's services and then reused.
        /// It stays null, and is retried, if the provider or cast yields nothing.
        /// </summary>
        private ErrorSquiggleTagger errorSquiggleTagger;

        /// <summary>
        /// Created on the first toggle and set back to null when the window closes. The next toggle
        /// therefore builds a new window bound to whichever editor is current at that time.
        /// </summary>
        private SyntaxEditorSearch searchWindow;

        public double TreeHeaderHeight
        {
            get { return (double)GetValue(TreeHeaderHeightProperty); }
            set { SetValue(TreeHeaderHeightProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the WPFCustomCodeControl class.
        /// </summary>
        public WPFCustomCodeControl()
        {
            // Must run first: syntaxEditor, templateEditor, SymbolSelector and pwBox are created
            // by the XAML and used by the subscriptions below.
            InitializeComponent();

            // The default search behaviour. SetSearchAction can replace it, and ToggleSearchWindow
            // always invokes whatever is stored here.
            this.searchAction = this.ExecuteSearchAction;

            this.DataContextChanged += this.OnDataContextChanged;
            // Hooks completion sessions before they join the session list, so their items can be
            // filtered and re-sorted before they are shown. Only the code editor is hooked, not
            // the template editor.
            this.syntaxEditor.IntelliPrompt.Sessions.ItemAdding += (sender, e) => IntelliPrompt_Sessions_ItemAdding(sender, e);
            // Layout of the code editor's active view is where the user's scroll position is
            // captured for the selected file.
            this.syntaxEditor.ActiveView.TextAreaLayout += (sender, e) => ActiveView_TextAreaLayout(sender, e);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The 'as' cast gives null for any other DataContext type, and the method then stops
            // without touching the editors.
            this.codeControlViewModel = this.DataContext as WPFCustomCodeControlViewModel;
            if (this.codeControlViewModel == null)
            {
                return;
            }

            this.syntaxEditor.Document.Language = this.codeControlViewModel.SyntaxLanguage;
            this.templateEditor.Document.Language = this.codeControlViewModel.TemplateLanguage;
            // Gives the view model direct access to the template editor instance.
            this.codeControlViewModel.TemplateEditor = this.templateEditor;
            // Subscribed on every DataContext change that yields a view model, so each new view
            // model gets this handler.
            this.codeControlViewModel.LanguageChanged += this.OnLanguageChanged;

            this.WireViewModelHandlers();
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // Reapplies both languages whenever the view model reports a change, keeping the
            // editors in step with the view model's CodeLanguage.
            this.syntaxEditor.Document.Language = this.codeControlViewModel.SyntaxLanguage;
            this.templateEditor.Document.Language = this.codeControlViewModel.TemplateLanguage;
        }

        private void WireViewModelHandlers()
        {
            if (this.codeControlViewModel == null)
            {
                return;
            }

            if (!this.handlersWired)
            {
                // The nearest ancestor Window of this control, or null if the cast fails, is
                // handed to the view model.
                this.codeControlViewModel.ParentWindow = WPFHelpers.GetParentOfType(this, typeof(Window), false) as Window;

                this.codeControlViewModel.ControlConfiguration.CodeCompiled += this.OnCodeCompiled;

                // Preselects the first file that is neither service code nor internal, so a user
                // file is selected first. If no file qualifies, nothing is selected.
                var firstUserCodeFile = this.codeControlViewModel.ControlConfiguration.CodeFiles.FirstOrDefault(f => !f.IsServiceCode && !f.IsInternal);
                if (firstUserCodeFile != null)
                {
                    firstUserCodeFile.IsSelected = true;
                }

                if (this.codeControlViewModel.DeviceUIParams != null)
                {
                    // Clearing the modified flags after a save marks both editors' documents as
                    // unchanged.
                    this.codeControlViewModel.DeviceUIParams.OnAfterChannelSaved += this.OnAfterChannelSaved;
                }

                // Inside the once-only branch, so each control instance registers these
                // classification types a single time.
                new DisplayItemClassificationTypeProvider().RegisterAll();
            }
            // Runs on every call, unlike the subscriptions above, so the device list is refreshed
            // each time a view model is attached.
            this.codeControlViewModel.RefreshDevices();
            this.handlersWired = true;
        }

        private void OnCodeCompiled(object sender, DynamicClass dynamicClass)
        {
            // BeginInvoke queues the work on this control's dispatcher without waiting. The editor
            // document is then updated on the UI thread, whichever thread raised the compile
            // event.
            this.Dispatcher.BeginInvoke(new Action(this.SetCompileErrors));
        }

        private void OnAfterChannelSaved(object sender, EventArgs e)
        {
            // Queued the same way as compile results, so the flags are cleared on the UI thread
            // after the save handler returns.
            this.Dispatcher.BeginInvoke(new Action(this.ClearModifiedFlags));
        }

        private void ClearModifiedFlags()
        {
            this.syntaxEditor.Document.IsModified = false;
            this.templateEditor.Document.IsModified = false;
        }

        private void ActiveView_TextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e)
        {
            if (this.editorProgrammaticChange)
            {
                return;
            }

            if (this.codeControlViewModel == null)
            {
                return;
            }

            CodeFile selected = this.codeControlViewModel.ControlConfiguration.CodeFiles.FirstOrDefault(f => f.IsSelected);
            if (selected != null)
            {
                selected.ScrollOffset = this.syntaxEditor.ActiveView.FirstVisiblePosition.Line;
            }
        }

        /// <summary>
        /// Template files are checked first, then code files. If only a template is selected, the
        /// method stops after showing the template editor. If a code file is also selected, the
        /// code path runs afterwards and its editor wins.
        /// </summary>
        private void SelectedFileChangedCallback(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Makes sure there is a current editor before the first selection, defaulting to the
            // code editor.
            if (this.codeControlViewModel.CurrentCodeEditor == null)
            {
                this.codeControlViewModel.CurrentCodeEditor = this.syntaxEditor;
            }

            CodeFile selected = this.codeControlViewModel.ControlConfiguration.CodeFiles.FirstOrDefault(t => t.IsSelected);
            CodeFile template = this.codeControlViewModel.ControlConfiguration.Templates.FirstOrDefault(t => t.IsSelected);
            if (template != null)
            {
                // switch code editor to template
                this.syntaxEditor.Visibility = Visibility.Collapsed;
                this.templateEditor.Visibility = Visibility.Visible;
                this.codeControlViewModel.CurrentCodeEditor = this.templateEditor;
                this.SymbolSelector.SyntaxEditor = this.templateEditor;

                // indicate that this code written in this language does not support the more complex compiled verification (no specific language parser)
                if (!this.syntaxEditor.Document.Properties.ContainsKey("CompileErrors"))
                    this.syntaxEditor.Document.Properties.Add("CompileErrors", null);
                else
                    this.syntaxEditor.Document.Properties["CompileErrors"] = null;
                // The flag covers the file swap, so layout passes raised by loading the new text
                // do not record a scroll position.
                this.editorProgrammaticChange = true;
                this.codeControlViewModel.CurrentCodeFile = template;
                this.editorProgrammaticChange = false;

                // A locked template opens read-only in the template editor.
                this.templateEditor.Document.IsReadOnly = template.IsLocked;
            }

            if (selected == null)
            {
                return;
            }

            // switch code editor to normal code editor.
            this.syntaxEditor.Visibility = Visibility.Visible;
            this.templateEditor.Visibility = Visibility.Collapsed;
            this.codeControlViewModel.CurrentCodeEditor = this.syntaxEditor;
            this.SymbolSelector.SyntaxEditor = this.syntaxEditor;

            // reset the compile errors; they are recomputed below
            if (!this.syntaxEditor.Document.Properties.ContainsKey("CompileErrors"))
                this.syntaxEditor.Document.Properties.Add("CompileErrors", null);
            else
                this.syntaxEditor.Document.Properties["CompileErrors"] = null;
            // The flag stays set through the scroll restore below. Without it, the layout event
            // would overwrite the stored offset with the previous file's position.
            this.editorProgrammaticChange = true;
            this.codeControlViewModel.CurrentCodeFile = selected;

            this.syntaxEditor.ActiveView.FirstVisiblePosition = new TextPosition(selected.ScrollOffset, 0);
            this.editorProgrammaticChange = false;

            // Recomputes the errors now that CurrentCodeFile names the newly selected file.
            this.SetCompileErrors();

            // A locked file opens read-only. OnUnlockButtonClick clears this again when the
            // password matches.
            this.syntaxEditor.Document.IsReadOnly = selected.IsLocked;
        }

        /// <summary>
        /// An error is kept only if the first code file, in list order, whose CodeFileName appears
        /// anywhere in the error's FileName is the current file. For example, an error in a path
        /// ending "Main.cs", with files "Main.cs" and "Helpers.cs", is kept only while Main.cs is
        /// current. An error whose path matches no file yields null, so it is dropped unless
        /// CurrentCodeFile is also null.
        /// </summary>
        private void SetCompileErrors()
        {
            // Ensures the key exists before the branches below overwrite it.
            if (!this.syntaxEditor.Document.Properties.ContainsKey("CompileErrors"))
            {
                this.syntaxEditor.Document.Properties.Add("CompileErrors", null);
            }

            if (this.codeControlViewModel.ControlConfiguration.CompileErrors != null)
            {
                CompilerErrorCollection errors = new CompilerErrorCollection();
                foreach (var compilerError in this.codeControlViewModel.ControlConfiguration.CompileErrors)
                {
                    if (this.codeControlViewModel.ControlConfiguration.CodeFiles.FirstOrDefault(t => compilerError.FileName.Contains(t.CodeFileName)) == this.codeControlViewModel.CurrentCodeFile)
                    {
                        errors.Add(compilerError);
                    }
                }
                this.syntaxEditor.Document.Properties["CompileErrors"] = errors;
            }
            else
            {
                // With no compile errors on the configuration, the property is cleared so stale
                // errors from an earlier compile are not underlined.
                this.syntaxEditor.Document.Properties["CompileErrors"] = null;
            }

            // always set squiggles
            if (this.errorSquiggleTagger == null)
            {
                // The direct cast throws InvalidCastException if the syntax language does not
                // implement IServiceLocator; a missing service returns null instead.
                var tp = ((IServiceLocator)this.codeControlViewModel.SyntaxLanguage).GetService<CodeDocumentTaggerProvider<ErrorSquiggleTagger>>();
                if (tp != null)
                    // turn it into a concrete class so we can invoke additional methods on the tagger
                    this.errorSquiggleTagger = tp.GetTagger<ActiproSoftware.Text.Tagging.ISquiggleTag>(this.syntaxEditor.Document) as ErrorSquiggleTagger;
            }

            if (this.errorSquiggleTagger != null)
            {
                // Runs on every call, so the underlines follow the CompileErrors property just
                // written, including clearing them when it is null.
                this.errorSquiggleTagger.UnderlineCompileErrors();
            }
        }

        private void OnRenameItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                // The menu item's Tag carries the tree item the context menu was opened on; it is
                // the command parameter.
                this.codeControlViewModel.RenameItemCommand.Execute(menuItem.Tag);
            }
        }

        private void OnRemoveItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                this.codeControlViewModel.RemoveItemCommand.Execute(menuItem.Tag);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;

            // Only the left Ctrl and left Alt keys are checked, so the right-hand modifiers do not
            // toggle admin mode.
            if (((key == Key.A)
                 && Keyboard.IsKeyDown(Key.LeftCtrl))
                && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                this.codeControlViewModel.IsInAdminMode = !this.codeControlViewModel.IsInAdminMode;
            }
        }

        void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a left-button double click edits the resource; single
            // clicks and other buttons fall through the switch.
            switch (e.LeftButton)
            {
                case MouseButtonState.Pressed when e.ClickCount == 2:
                    this.codeControlViewModel.EditResource();
                    break;
            }
        }

        private void SaveResourceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                if (item == null) return;
                var resource = item.Tag as AssemblyFile;
                if (resource == null) return;

                // The file name is prefilled with the resource's name. Cancelling the dialog
                // writes nothing.
                var sfd = new SaveFileDialog
                {
                    FileName = resource.Name,
                    Title = "Save Resource File"
                };
                bool? dr = sfd.ShowDialog();
                if (dr == true)
                {
                    // Overwrites the chosen file with the resource bytes. Any failure here, or
                    // earlier, reaches the catch below and is shown to the user.
                    File.WriteAllBytes(sfd.FileName, resource.GetFileBytes());
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed",
                                         true,
                                         MessageDialogStyle.Ok,
                                         "Failed to save resource: {0}",
                                         ex);
            }
        }

        /// <summary>
        /// Defaults to ExecuteSearchAction, set in the constructor. A caller can swap in its own
        /// behaviour with SetSearchAction.
        /// </summary>
        private Action<object, RoutedEventArgs> searchAction;

        public void SetSearchAction(Action<object, RoutedEventArgs> searchAction)
        {
            this.searchAction = searchAction;
        }

        private void ExecuteSearchAction(object sender, RoutedEventArgs e)
        {
            // The editor is captured only when the window is created. Switching files while the
            // window is open leaves it searching the editor it started with.
            if (this.searchWindow == null)
            {
                this.searchWindow = new SyntaxEditorSearch(this.codeControlViewModel.CurrentCodeEditor);
                this.searchWindow.Closed += this.OnSearchWindowClosed;
            }

            // A second toggle closes the window. The Closed handler then drops the reference, so
            // the toggle after that builds a new window.
            if (this.searchWindow.IsVisible)
            {
                this.searchWindow.Close();
            }
            else
            {
                this.searchWindow.Show();
            }
        }

        private void OnSearchWindowClosed(object sender, EventArgs e)
        {
            this.searchWindow = null;
        }

        public void ToggleSearchWindow(object sender, RoutedEventArgs e)
        {
            // Shared entry point for toolbar buttons and the Ctrl+F shortcut, which passes null
            // for both arguments.
            this.searchAction(sender, e);
        }

        private void SyntaxEditorCommandStrokes(object sender, KeyEventArgs e)
        {
            // Any held Shift key lets the stroke through untouched, so Ctrl+Shift+F reaches the
            // editor unchanged.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                return;

            if (e.Key == Key.F)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    this.ToggleSearchWindow(null, null);
                    // Marking the event handled keeps the editor from also acting on Ctrl+F.
                    e.Handled = true;
                }
            }
        }

        private void OnRefreshEntityClassClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                this.codeControlViewModel.RefreshEntitiesCommand.Execute(menuItem.Tag);
            }
        }

        private void ViewSrcButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button item = sender as Button;
                if (item == null) return;

                if (this.codeControlViewModel == null) return;
                // Each guard returns silently: no view model, no compiled class, an empty path or
                // a directory that does not exist all leave nothing to open.
                if (this.codeControlViewModel.ControlConfiguration.DynamicClass == null) return;
                string workingDir = this.codeControlViewModel.ControlConfiguration.DynamicClass.CompileDirectory;
                if (string.IsNullOrEmpty(workingDir)) return;
                if (!Directory.Exists(workingDir)) return;

                // Passes the compile directory path itself to Process.Start; failures are reported
                // through the dialog below.
                Process.Start(workingDir);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Operation Failed",
                                         true,
                                         MessageDialogStyle.Ok,
                                         "Operation Failed: {0}",
                                         ex.GetExceptionChain());
            }
        }

        private void SelectedCodeButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the whole text of the code editor, not the template editor.
            Clipboard.SetText(this.syntaxEditor.Text);
        }

        private void EventSubscriptionClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                if (item == null) return;
                var epaw = item.Tag as EventPublicationAttributeWrapper;
                if (epaw == null) return;

                // Building the snippet can also add an assembly reference as a side effect (see
                // BuildEventSubscriptionCode). Failures are only logged.
                string txt = this.BuildEventSubscriptionCode(epaw);
                Clipboard.SetText(txt);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5368, "Failed during event subscription code generation: {0}", ex.GetExceptionChain());
            }
        }

        private void EventSubscriptionClick2(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                if (item == null) return;
                var epaw = item.Tag as EventPublicationAttributeWrapper;
                if (epaw == null) return;

                // The reference is added only when no existing reference has a
                // DeviceDefinitionPluginClassName equal to the wrapper's PluginClassName.
                if (this.codeControlViewModel.ControlConfiguration.References.All(a => a.DeviceDefinitionPluginClassName != epaw.PluginClassName))
                {
                    ObservableCollection<AssemblyFile> references = this.codeControlViewModel.ControlConfiguration.References;
                    // The stored plugin class name is the simple name parsed from
                    // AssemblyNameString. For example, "Plugins.Pump, Culture=neutral" gives
                    // "Plugins.Pump".
                    AssemblyFile assembly = new AssemblyFile
                    {
                        AssemblyNameString = epaw.AssemblyNameString,
                        Include = true,
                        DeviceDefinitionPluginClassName = new AssemblyName(epaw.AssemblyNameString).Name
                    };

                    references.Add(assembly);

                    // Asks the view model to push the updated reference list to its resolver.
                    this.codeControlViewModel.AddReferencesToResolver();
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5494, "Failed to add event references: {0}", ex.GetExceptionChain());
            }
        }

        void OnEventSubscriptionMouseDoubleDown(object sender, MouseEventArgs e)
        {
            switch (e.LeftButton)
            {
                // Any press of the left button starts a drag, not just a double press. Dropping
                // the text snippet as a copy inserts the generated handler wherever it lands.
                case MouseButtonState.Pressed:
                    // The direct cast assumes the sender is a TextBlock and throws otherwise.
                    var epaw = ((TextBlock)sender).Tag as EventPublicationAttributeWrapper;
                    if (epaw != null)
                    {
                        string txt = this.BuildEventSubscriptionCode(epaw);
                        var dragObject = new DataObject(DataFormats.StringFormat, txt);
                        // DoDragDrop blocks until the drop finishes or is cancelled.
                        DragDrop.DoDragDrop((TextBlock)sender, dragObject, DragDropEffects.Copy);
                    }
                    break;
            }
        }

        private string BuildEventSubscriptionCode(EventPublicationAttributeWrapper wrapper)
        {
            string value;
            // Override code is returned verbatim, and no reference is added on that path.
            if (wrapper.OverrideCode != null)
            {
                value = wrapper.OverrideCode;
            }
            else
            {
                // Same reference check and entry shape as EventSubscriptionClick2, so copying or
                // dragging a snippet also makes the event's assembly available.
                if (!this.codeControlViewModel.ControlConfiguration.References.Any(a => a.DeviceDefinitionPluginClassName == wrapper.PluginClassName))
                {
                    this.codeControlViewModel.ControlConfiguration.References.Add(new AssemblyFile
                    {
                        AssemblyNameString = wrapper.AssemblyNameString,
                        Include = true,
                        DeviceDefinitionPluginClassName = new AssemblyName(wrapper.AssemblyNameString).Name
                    });

                    this.codeControlViewModel.AddReferencesToResolver();
                }

                // Handler name is "On" plus the last topic segment. For example,
                // "devices/pump/Started" gives "OnStarted". A topic with no slash gives
                // LastIndexOf -1, so the whole topic is used.
                string handler = "On" + wrapper.Event.Topic.Substring(wrapper.Event.Topic.LastIndexOf("/", StringComparison.Ordinal) + 1);
                // Any CodeLanguage other than CSharp gets Visual Basic syntax. The event argument
                // type is the first generic argument of the first parameter's type, for example
                // PumpArgs from EventHandler<PumpArgs>. In the C# template, doubled braces emit
                // literal braces.
                value = this.codeControlViewModel.CodeLanguage != Alrora.Share.Language.CSharp
                    ? $"<EventSubscription(\"{wrapper.Event.Topic}\")>\nPublic Sub {handler}(sender as Object, e as {wrapper.Parameters[0].ParameterType.GetGenericArguments()[0].FullName})\n\nEnd Sub\n"
                    : $"[EventSubscription(\"{wrapper.Event.Topic}\")]\npublic void {handler}(object sender, {wrapper.Parameters[0].ParameterType.GetGenericArguments()[0].FullName} e)\n{{\n\n}}\n";
            }
            return value;
        }

        private void OnUnlockButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.codeControlViewModel != null)
            {
                // A plain string comparison with the typed password. On a match, the file and the
                // code editor are unlocked; on a mismatch, only UnlockFailed is raised.
                if (this.codeControlViewModel.CurrentCodeFile.LockPassword == this.pwBox.Password)
                {
                    this.codeControlViewModel.CurrentCodeFile.IsLocked = false;
                    this.codeControlViewModel.CurrentCodeFile.UnlockFailed = false;
                    this.syntaxEditor.Document.IsReadOnly = false;
                }
                else
                {
                    this.codeControlViewModel.CurrentCodeFile.UnlockFailed = true;
                }
            }
        }

        private void OnLockMenuItemClick(object sender, RoutedEventArgs e)
        {
            InputPasswordDialog pwDialog = new InputPasswordDialog();

            // Sets only IsLockedAtLoad and the password. IsLocked and the editor's read-only state
            // are left as they are.
            if (pwDialog.ShowDialog() == true)
            {
                this.codeControlViewModel.CurrentCodeFile.IsLockedAtLoad = true;
                this.codeControlViewModel.CurrentCodeFile.LockPassword = pwDialog.Password;
            }
        }

        private void OnRemoveLockMenuItemClick(object sender, RoutedEventArgs e)
        {
            InputPasswordDialog pwDialog = new InputPasswordDialog();

            if (pwDialog.ShowDialog() == true)
            {
                // Removing the lock needs the current password. A mismatch or a cancelled dialog
                // changes nothing and gives no feedback.
                if (pwDialog.Password == this.codeControlViewModel.CurrentCodeFile.LockPassword)
                {
                    this.codeControlViewModel.CurrentCodeFile.IsLockedAtLoad = false;
                    this.codeControlViewModel.CurrentCodeFile.LockPassword = "";
                }
            }
        }

        private void EditorSnapshotChangingHandler(object sender, EditorSnapshotChangingEventArgs e)
        {
            // Runs on every snapshot change and passes the full new text each time, so the Razor
            // parse results always reflect the latest edit.
            this.codeControlViewModel.ResetRazorParseResults(e.NewSnapshot.Text);
        }

        private void OnUpdateServiceReferenceClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                this.codeControlViewModel.UpdateServiceReferenceCommand.Execute(menuItem.Tag);
            }
        }

        private void RecordTreeViewFocus(object sender, RoutedEventArgs e)
        {
            // OriginalSource is checked, rather than sender, to find the item that actually raised
            // the event. Any source that is not a TreeViewItem is ignored.
            var item = e.OriginalSource as TreeViewItem;
            if (item == null) return;

            item.BringIntoView();
        }

        private void IntelliPrompt_Sessions_ItemAdding(object sender, CollectionChangeEventArgs<IIntelliPromptSession> e)
        {
            if (this.codeControlViewModel == null)
            {
                return;
            }

            // Only completion sessions are adjusted; quick info and other sessions pass through
            // unchanged.
            if (!(e.Item is CompletionSession cpSession))
            {
                return;
            }

            // Lets the completion list hide items that do not match the typed text.
            cpSession.CanFilterUnmatchedItems = true;

            // remove the completion items that name the code files themselves

            this.codeControlViewModel.ControlConfiguration.CodeFiles.ForEach(cf => cpSession.Items.Remove(i => i.Text.Contains(cf.CodeFileName)));

            // Scans items in list order and stops at the first one whose Tag is not a member
            // resolver result. If the first item has no such tag, nothing is re-sorted.
            int cnt = 0;
            foreach (ITypeMemberResolverResult item in cpSession.Items.Select(i => i.Tag as ITypeMemberResolverResult))
            {
                if (item == null)
                {
                    break;
                }

                if (item.Member != null && !item.Member.IsExtension)
                {
                    cnt++;
                    // Only the first five non-extension members count. The prefix test ignores
                    // case and compares just the length of "Alrora.Core.HL7", so a declaring
                    // type below that namespace also matches.
                    if (cnt <= 5
                        && item.Member.DeclaringType != null
                        && string.Compare("Alrora.Core.HL7", 0, item.Member.DeclaringType.FullName, 0, "Alrora.Core.HL7".Length, true) == 0)
                    {
                        // Re-sorts the whole list, not just the member that matched. The scan ends
                        // as soon as one match is found.
                        cpSession.SortItems(new ItemSortComparer(cpSession));
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///     Sorter that orders completion items by the number after the last underscore of their pre-text
        ///     and otherwise falls back to Actipro's CompletionItemSortComparer
        /// </summary>
        public class ItemSortComparer : IComparer<ICompletionItem>
        {
            /// <summary>
            /// The session-aware ordering used whenever two items get the same number.
            /// </summary>
            private readonly CompletionItemSortComparer defaultSortComparer;

            public ItemSortComparer(ICompletionSession session)
            {
                this.defaultSortComparer = new CompletionItemSortComparer(session);
            }

            /// <summary>
            /// Items with a smaller trailing number come first. For example, "PID_3" sorts before
            /// "OBX_10", and both come before items without a number. Ties, including two items
            /// that both get int.MaxValue, fall back to the session's default ordering.
            /// </summary>
            public virtual int Compare(ICompletionItem x, ICompletionItem y)
            {
                int nx = ComputeOrderingValue(x.AutoCompletePreText);
                int ny = ComputeOrderingValue(y.AutoCompletePreText);

                if (nx != ny)
                {
                    return nx.CompareTo(ny);
                }

                return defaultSortComparer.Compare(x, y);
            }

            /// <summary>
            /// Returns int.MaxValue for null or empty text, text not ending in a digit, text with
            /// no underscore, or a tail that does not parse, such as "A_B1". "X_-1" gives -1 and
            /// sorts first. A tail too large for an int also fails to parse, so it gives
            /// int.MaxValue.
            /// </summary>
            private int ComputeOrderingValue(string preText)
            {
                if (string.IsNullOrEmpty(preText))
                    return int.MaxValue;
                bool startsWithDigit = char.IsDigit(preText.Last());
                if (!startsWithDigit)
                    return int.MaxValue;
                int index = preText.LastIndexOf('_');

                if (index < 0) return int.MaxValue;
                string num = preText.Substring(index + 1);
                if (int.TryParse(num, out int result)) return result;
                return int.MaxValue;
            }
        }
    }
}

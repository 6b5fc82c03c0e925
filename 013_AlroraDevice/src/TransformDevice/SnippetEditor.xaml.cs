/*
 * Hosts a syntax editor that shows a transform's generated code file but lets the user edit only
 * one snippet region inside it. The region is the expression after a start marker, or the return
 * expression of the condition method. GetCodeInfo finds the region on each use. The text-change,
 * selection and key handlers keep the caret and edits inside it and copy the snippet into the
 * transform's Condition or Expression. Completion sessions are trimmed of internal members.
 * Compiler errors are filtered to this transform and stored in the document properties.
 * LoadSnippedEditor must run once before the handlers fire, and PreDispose detaches them.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ActiproSoftware.Text.Languages.DotNet;


namespace Alrora.Device.TransformDevice
{
    /// <summary>
    /// Interaction logic for SnippetEditor.xaml
    /// </summary>
    public partial class SnippetEditor : UserControl
    {
        #region Fields

        private static readonly Alrora.Share.Logger.Logger log = Alrora.Share.Logger.LogManager.GetLogger("SnippetEditor");
        /// <summary>
        /// Comes from the DataContext of the nearest TransformDeviceUI ancestor, or from the
        /// argument to LoadSnippedEditor; SetLang, completion and compile-error handling all read
        /// it.
        /// </summary>
        private TransformViewModel transformVm;
        /// <summary>
        /// Guards LoadSnippedEditor so the Loaded event or an explicit call sets up services and
        /// handlers at most once.
        /// </summary>
        private bool isControlLoaded = false;
        /// <summary>
        /// Selects how GetCodeInfo locates the snippet, and whether edits go to transform.Condition
        /// (true) or transform.Expression (false).
        /// </summary>
        private readonly bool isCondition;
        private readonly Transform transform;
        /// <summary>
        /// Set when the text handler opens a completion session and cleared by Sessions_ItemAdding
        /// after it adds the local-members filter to that session.
        /// </summary>
        private bool isFirstCompletion = false;
        /// <summary>
        /// The language's project assembly, which receives the configuration's code files and
        /// assembly references for IntelliPrompt.
        /// </summary>
        private IProjectAssembly editorProject;

        #endregion Fields

        #region Constructors

        public SnippetEditor()
        {
            InitializeComponent();
            // Both scrollbars are hidden, so only the visible part of the document can be seen.
            this.snippetEditor.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.snippetEditor.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        /// <summary>
        /// The code file whose CodeFileName equals the TransformId becomes the DataContext, and its
        /// Code is what gets loaded; without such a file the editor is never loaded from the Loaded
        /// event.
        /// </summary>
        public SnippetEditor(Transform transform, bool isCondition) : this()
        {
            var file = transform.TransformDeviceConfiguration.BaseClassCode.CodeFiles.FirstOrDefault(f => f.CodeFileName == transform.TransformId);
            if (file != null)
            {
                this.DataContext = file;
            }
            // Loaded can only fire after construction, so transform and isCondition, assigned
            // after this handler, are already set when it runs.
            this.Loaded += (s, e) =>
            {
                if (isControlLoaded) return;
                var editor = WPFHelpers.GetParentOfType(this, typeof(TransformDeviceUI), false) as TransformDeviceUI;
                if (editor == null) return;
                this.transformVm = editor.DataContext as TransformViewModel;
                if (this.transformVm == null) return;
                if (file == null) return;

                this.LoadSnippedEditor(this.transformVm, file.Code);
            };
            this.transform = transform;
            this.isCondition = isCondition;
        }


        /// <summary>
        /// Order matters here: transformVm is assigned before SetLang reads its TransformLanguage,
        /// and the tagger provider is registered only after SetLang has replaced the document's
        /// language.
        /// </summary>
        public void LoadSnippedEditor(TransformViewModel parentVm, string code)
        {
            if (isControlLoaded) return;

            if (parentVm != null)
                this.transformVm = parentVm;
            SetLang(isCondition);

            snippetEditor.Document.Language.RegisterService(new CodeDocumentTaggerProvider<SnippetCollapser>(typeof(SnippetCollapser)));

            // Parses the given code rather than the editor text; the result may be null if the
            // markers cannot be found.
            var info = GetCodeInfo(code);
            if (!snippetEditor.Document.Properties.ContainsKey("CodeInfo"))
                snippetEditor.Document.Properties.Add("CodeInfo", info);
            else
                snippetEditor.Document.Properties["CodeInfo"] = info;
            if (!snippetEditor.Document.Properties.ContainsKey("Language"))
                snippetEditor.Document.Properties.Add("Language", this.transform.TransformDeviceConfiguration.BaseClassLanguage);
            else
                snippetEditor.Document.Properties["Language"] = this.transform.TransformDeviceConfiguration.BaseClassLanguage;

            editorProject = snippetEditor.Document.Language.GetService<IProjectAssembly>();
            // References are added only when the project has none yet. A failure while adding them
            // is logged and loading continues.
            if (editorProject.AssemblyReferences.Count == 0)
            {
                try
                {
                    editorProject.AssemblyReferences.AddMsCorLib();
                    editorProject.AssemblyReferences.Add("Alrora.Core");
                    if (parentVm != null)
                    {
                        foreach (var item in parentVm.DeviceConfiguration.BaseClassCode.References.ToList())
                        {
                            editorProject.AssemblyReferences.Add(item.AssemblyNameString);
                        }
                    }

                }
                catch (Exception ex)
                {
                    log.ErrorFormat(5378, "Error adding references {0}", ex.GetExceptionChain());
                }
            }

            snippetEditor.PreviewKeyDown += SnippetEditor_PreviewKeyDown;
            snippetEditor.ViewSelectionChanged += SnippetEditor_ViewSelectionChanged;
            snippetEditor.DocumentTextChanged += SnippetEditor_DocumentTextChanged;
            snippetEditor.Document.TextChanged += Document_TextChanged;
            snippetEditor.IntelliPrompt.Sessions.ItemAdding += Sessions_ItemAdding;
            // This subscription lets the compiler hold a reference to this control until
            // PreDispose removes it.
            transformVm.CustomCodeControlViewModel.Compiler.CodeCompiled += Compiler_CodeCompiled;

            // Queues the configuration's code files so completion can see the surrounding code
            // from the start.
            this.Document_TextChanged(editorProject, transform);

            isControlLoaded = true;
        }




        #endregion Constructors

        /// <summary>
        /// Detaches every handler attached in LoadSnippedEditor; it requires transformVm to be set,
        /// i.e. a completed load.
        /// </summary>
        public void PreDispose()
        {
            snippetEditor.PreviewKeyDown -= SnippetEditor_PreviewKeyDown;
            snippetEditor.ViewSelectionChanged -= SnippetEditor_ViewSelectionChanged;
            snippetEditor.DocumentTextChanged -= SnippetEditor_DocumentTextChanged;
            snippetEditor.Document.TextChanged -= Document_TextChanged;
            snippetEditor.IntelliPrompt.Sessions.ItemAdding -= Sessions_ItemAdding;
            transformVm.CustomCodeControlViewModel.Compiler.CodeCompiled -= Compiler_CodeCompiled;
        }

        private void Compiler_CodeCompiled(object sender, CompiledEventArgs e)
        {
            // Queues the error refresh on the control's dispatcher, because it reads and writes
            // the editor document.
            this.Dispatcher.BeginInvoke(new Action(Document_TextChanged));
        }

        public bool IsControlLoaded { get { return isControlLoaded; } }

        /// <summary>
        /// Runs for every new IntelliPrompt session and only alters completion sessions. It adds
        /// the local filter when the snippet is blank or a text change flagged a first completion.
        /// It then removes SnippetTokens entries and any item containing a TransformId.
        /// </summary>
        void Sessions_ItemAdding(object sender, ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession> e)
        {

            var session = e.Item as CompletionSession;
            if (session == null) return;
            var info = GetCodeInfo();

            if (info != null)
            {
                var codeBlock = info.Snippet;
                if (isFirstCompletion || string.IsNullOrWhiteSpace(codeBlock))
                {
                    // The predicate returns true for items whose text is not in LocalMembers, and
                    // false for all items while LocalMembers is null.
                    var filter = new CompletionFilter("local", delegate (ICompletionSession c, ICompletionItem i)
                    {
                        if (this.transformVm.LocalMembers == null)
                            return false;
                        return !this.transformVm.LocalMembers.Contains(i.Text);
                    });
                    filter.IsActive = true;
                    session.Filters.Add(filter);
                    isFirstCompletion = false;

                }
            }

            var itemsToRemove = session.Items.Where(i => SnippetTokens.Contains(i.Text)).ToList();
            itemsToRemove.ForEach(i => session.Items.Remove(i));

            var transformItems = this.transformVm.DeviceConfiguration.Transforms;
            transformItems.ForEach(item =>
            {
                // Uses a substring match, so a TransformId "Abc" also removes items such as
                // "AbcHelper".
                var line = session.Items.Where(i => i.Text.Contains(item.TransformId)).ToList();
                line.ForEach(i => session.Items.Remove(i));
            });
        }

        /// <summary>
        /// Rebuilds the error list from the latest compile, keeping only errors whose file name
        /// maps to this transform. It then updates HasValidationErrors and requeues the code files.
        /// </summary>
        private void Document_TextChanged()
        {
            //Compile Errors - Wrap code into codeFiles for Compiler
            if (!snippetEditor.Document.Properties.ContainsKey("CompileErrors")) snippetEditor.Document.Properties.Add("CompileErrors", null); //Initialize

            var compileErrors = new CompilerErrorCollection();
            foreach (var item in transformVm.CustomCodeControlViewModel.Compiler.CompileErrors)
            {
                var fileName = Path.GetFileNameWithoutExtension(item.Error.FileName);
                if (fileName == null) continue;
                // Cuts the name at its first dot: an error file "Xyz.Condition.cs" becomes
                // "Xyz.Condition" and then "Xyz". A name starting with a dot (index 0) is kept
                // whole.
                var index = fileName.IndexOf('.');
                if (index > 0)
                    fileName = fileName.Substring(0, index);
                var found = transform.TransformDeviceConfiguration.Transforms.FirstOrDefault(t => t.TransformId == fileName);
                // Compares references, so an error is kept only when the first transform with that
                // id is this very transform instance.
                if (found != transform) continue;//continue if this is not our transfor.

                // This warning is dropped by exact text match, so it never counts as a validation
                // error.
                if (item.Error.ErrorText == "Unreachable code detected") continue;

                compileErrors.Add(item.Error);
            }

            snippetEditor.Document.Properties["CompileErrors"] = compileErrors; //Set the new one.
            transform.HasValidationErrors = compileErrors.Count > 0;

            this.Document_TextChanged(editorProject, transform);
        }

        /// <summary>
        /// Reparses after every edit and stores the new bounds. It opens completion when the
        /// snippet is blank, or when the character before the caret inside the region is a space.
        /// Finally it writes the snippet back to the transform.
        /// </summary>
        private void SnippetEditor_DocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
            var info = GetCodeInfo();
            if (info != null)
            {
                if (!snippetEditor.Document.Properties.ContainsKey("CodeInfo"))
                    snippetEditor.Document.Properties.Add("CodeInfo", info);
                else
                    snippetEditor.Document.Properties["CodeInfo"] = info;

                // With StartIndex 47 and the caret at 52, the character at offset 51 is checked; a
                // caret at or before 47 only triggers on a blank snippet.
                if (string.IsNullOrWhiteSpace(info.Snippet) ||
                    (this.snippetEditor.ActiveView.Selection.StartOffset > info.StartIndex &&
                     info.Code.Substring(this.snippetEditor.ActiveView.Selection.StartOffset - 1, 1) == " "))
                {
                    isFirstCompletion = true;

                    this.snippetEditor.ActiveView.IntelliPrompt.RequestCompletionSession();
                }

                if (isCondition)
                    transform.Condition = info.Snippet;
                else
                    transform.Expression = info.Snippet;
            }
        }

        private void Document_TextChanged(object sender, TextSnapshotChangedEventArgs e)
        {
        }

        /// <summary>
        /// With no argument it parses the editor text with all "\n" removed, so the offsets refer
        /// to that text. Any exception, for example when a marker is missing, is logged as a
        /// warning and null is returned.
        /// </summary>
        private CodeInfo GetCodeInfo(string code = "")
        {
            try
            {
                if (string.IsNullOrEmpty(code))
                    code = this.snippetEditor.ActiveView.CurrentSnapshot.Text.Replace("\n", "");
                switch (transform.TransformDeviceConfiguration.BaseClassLanguage)
                {
                    case Alrora.Share.Language.CS:
                        {
                            // For a condition it searches for "return" after the last "bool C_"
                            // and skips 7 characters ("return" plus one); for an expression it
                            // skips "{start}" plus one, 8 characters. If "return" is at 40,
                            // StartIndex is 47.
                            int startIndex = isCondition ? code.IndexOf("return", code.LastIndexOf("bool C_", StringComparison.Ordinal), StringComparison.Ordinal) + 7 : code.IndexOf("{start}", StringComparison.Ordinal) + 8;
                            // EndIndex is exclusive: with EndTag found at 60 and EndTagExtraChars
                            // 2, EndIndex is 58 and the snippet is characters 47 to 57.
                            int endIndex = code.IndexOf(this.transformVm.EndTag, startIndex, StringComparison.Ordinal) - this.transformVm.EndTagExtraChars;
                            var codeInfo = new CodeInfo
                            {
                                Code = code,
                                Snippet = code.Substring(startIndex, endIndex - startIndex),
                                StartIndex = startIndex,
                                EndIndex = endIndex
                            };
                            return codeInfo;
                        }
                    // Any language other than CS is parsed with the "Return" and "As Boolean"
                    // keywords; the offsets are computed the same way.
                    default:
                        {
                            int startIndex = isCondition ? code.IndexOf("Return", code.LastIndexOf("As Boolean", StringComparison.Ordinal), StringComparison.Ordinal) + 7 : code.IndexOf("{start}", StringComparison.Ordinal) + 8;
                            int endIndex = code.IndexOf(this.transformVm.EndTag, startIndex, StringComparison.Ordinal) - this.transformVm.EndTagExtraChars;
                            var codeInfo = new CodeInfo
                            {
                                Code = code,
                                Snippet = code.Substring(startIndex, endIndex - startIndex),
                                StartIndex = startIndex,
                                EndIndex = endIndex
                            };
                            return codeInfo;
                        }
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat(5131, "Failed to parse snippet code. Possible version mismatch: {0}", ex);
                return null;
            }
        }

        /// <summary>
        /// Deferred through the dispatcher so the correction applies after the editor finishes its
        /// own selection update. Select-all shrinks to the snippet. A start or end at 0 moves to
        /// StartIndex. An end past EndIndex is clamped: with EndIndex 58, 50..70 becomes 50..58 and
        /// 65..70 becomes 58..58.
        /// </summary>
        void SnippetEditor_ViewSelectionChanged(object sender, EditorViewSelectionEventArgs e)
        {
            this.snippetEditor.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The text may no longer parse; then there are no snippet bounds to correct to.
                var codeInfo = GetCodeInfo();
                if (codeInfo == null) return;
                if (this.snippetEditor.ActiveView.Selection.StartOffset == 0 &&
                    this.snippetEditor.ActiveView.Selection.EndOffset == codeInfo.Code.Length)
                {
                    this.snippetEditor.ActiveView.Selection.StartOffset = codeInfo.StartIndex;
                    this.snippetEditor.ActiveView.Selection.EndOffset = codeInfo.EndIndex;
                    return;
                }
                if (this.snippetEditor.ActiveView.Selection.StartOffset == 0)
                    this.snippetEditor.ActiveView.Selection.StartOffset = codeInfo.StartIndex;
                if (this.snippetEditor.ActiveView.Selection.EndOffset == 0)
                    this.snippetEditor.ActiveView.Selection.EndOffset = codeInfo.StartIndex;

                if (this.snippetEditor.ActiveView.Selection.EndOffset > codeInfo.EndIndex)
                {
                    this.snippetEditor.ActiveView.Selection.StartOffset = this.snippetEditor.ActiveView.Selection.StartOffset > codeInfo.EndIndex ? codeInfo.EndIndex : this.snippetEditor.ActiveView.Selection.StartOffset;
                    this.snippetEditor.ActiveView.Selection.EndOffset = codeInfo.EndIndex;
                }
            }));
        }

        /// <summary>
        /// Cancels Backspace when the caret sits at StartIndex with an empty selection, and Delete
        /// when the selection starts at EndIndex, so the region boundaries cannot be eaten into.
        /// </summary>
        void SnippetEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Back && e.Key != Key.Delete)
                return;

            var info = GetCodeInfo();
            if (info == null) return;
            if (this.snippetEditor.ActiveView.Selection.StartOffset == info.StartIndex &&
                e.Key == Key.Back && (this.snippetEditor.ActiveView.Selection.EndOffset == info.StartIndex))
                e.Handled = true;
            if (e.Key == Key.Delete && this.snippetEditor.ActiveView.Selection.StartOffset == info.EndIndex && (this.snippetEditor.ActiveView.Selection.EndOffset >= this.snippetEditor.ActiveView.Selection.StartOffset))
                e.Handled = true;
        }

        /// <summary>
        /// IsCondition is stored in the document properties before the language from transformVm is
        /// assigned.
        /// </summary>
        public void SetLang(bool isCondition)
        {
            if (!snippetEditor.Document.Properties.ContainsKey("IsCondition"))
                snippetEditor.Document.Properties.Add("IsCondition", isCondition);
            else
                snippetEditor.Document.Properties["IsCondition"] = isCondition;

            snippetEditor.Document.Language = this.transformVm.TransformLanguage;
        }

        /// <summary>
        /// Queues each code file the project does not already contain under its file name. Internal
        /// files are skipped unless they are primary code or their name starts with "__". The
        /// parameters shadow the fields of the same names.
        /// </summary>
        private void Document_TextChanged(IProjectAssembly editorProject, Transform transform)
        {
            //add code files.
            foreach (var item in transform.TransformDeviceConfiguration.BaseClassCode.CodeFiles)
            {
                if (item.IsInternal && !item.IsPrimaryCode && !item.CodeFileName.StartsWith("__"))
                    continue;

                // The check passes the file's code text, not its name, to SourceFiles.Contains.
                if (editorProject.SourceFiles.Contains(item.Code))
                    continue;

                editorProject.SourceFiles.QueueCode(this.transformVm.TransformLanguage, item.CodeFileName, item.Code);
            }
        }

        /// <summary>
        /// Completion items whose text exactly equals one of these names are removed by
        /// Sessions_ItemAdding.
        /// </summary>
        private static readonly List<string> SnippetTokens = new List<string>
        {
            "PathLoop",
            "ProcessMessage",
            "InternalCurrentSegmentIndex",
            "InternalCurrentFieldRepeatIndex",
            "InternalHasStartupRun",
            "Context",
            "Message",
            "MemberwiseClone",
            "Equals",
            "Finalize",
            "GetHashCode",
            "GetType",
            "OnDeviceStart",
            "OnDeviceStop"
        };
    }

    /// <summary>
    /// Result of GetCodeInfo: Code is the parsed text, and Snippet is Code from StartIndex up to
    /// the exclusive EndIndex. The selection and key handlers use these bounds to confine the caret
    /// and edits.
    /// </summary>
    public class CodeInfo
    {
        private string code;
        private string snippet;
        private int startIndex;
        private int endIndex;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Snippet
        {
            get { return snippet; }
            set { snippet = value; }
        }

        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }

        public int EndIndex
        {
            get { return endIndex; }
            set { endIndex = value; }
        }
    }
}

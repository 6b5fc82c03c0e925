/*
 * Binds one CodeFile to an editor document and keeps the shared editor project in step with it.
 * Editor edits are written back into CodeFile.Code. A Code change then reparses templates,
 * requeues the source and asks the parent view model to compile and write files. A rename moves
 * the queued source to the new name, and a lock change is mirrored onto the document's read-only
 * flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using Alrora.Device.Razor;
using Alrora.Share;
using System.Web.Razor;
using ActiproSoftware.Text.Languages.Xml;
using Alrora.Core;

namespace Alrora.Device
{
    public class CodeFileDocument : NotifyBase
    {
        readonly CodeFile _codeFile;
        private readonly CustomCodeControlViewModel _parentVm;
        private EditorDocument _document;
        private ParserResults _parseResults;
        private string _modelType;
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isRenaming;
        private readonly object _lockObject = new object();

        public CodeFileDocument(CodeFile codeFile, CustomCodeControlViewModel customCodeControlVm)
        {
            _codeFile = codeFile;
            _parentVm = customCodeControlVm;

            // CreateDoc is not awaited, so this handler can be registered before _document is
            // assigned; that is why the lock branch checks Document for null.
            CreateDoc();
            
            CodeFile.PropertyChanged += (o, s) =>
            {
                if (s.PropertyName == nameof(CodeFile.Code))
                {
                    if (CodeFile.IsTemplate)
                    {
                        ParseRazorTree();
                    }
                    QueueCode();

                    // These run on every Code change, whether it came from the editor or from
                    // elsewhere; the meaning of 1000 is left to QueueCompile.
                    _parentVm.QueueCompile(1000);
                    _parentVm.IsCodeFileWriteRequired = true;
                }
                if (s.PropertyName == nameof(CodeFile.CodeFileName))
                {
                    ReloadSolution();
                }
                if (s.PropertyName == nameof(CodeFile.IsLocked))
                {
                    if (Document != null)
                        Document.IsReadOnly = _codeFile.IsLocked;
                }
            };
        }

        /// <summary>
        /// For templates the parse runs while _document is still unset, so ParseRazorTree only
        /// stores the results and the tree is attached below with Add. The template language is
        /// built only when it does not exist yet.
        /// </summary>
        public async Task CreateDoc()
        {
            if (CodeFile.IsTemplate)
            {
                ParseRazorTree();
            }

            if (CodeFile.IsTemplate && _parentVm.TemplateLanguage == null)
            {
                await _parentVm.InitTemplateLanguageAsync(false);
            }
            _document = new EditorDocument();
            _document.Language = CodeFile.IsTemplate ? _parentVm.TemplateLanguage : _parentVm.EditorLanguage;

            _document.AutoConvertTabsToSpaces = true;
            _document.TabSize = 2;
            _document.Text = CodeFile.Code;
            // The chained assignment resets the lock to its load-time state and gives the document
            // the same read-only value.
            _document.IsReadOnly = CodeFile.IsLocked = CodeFile.IsLockedAtLoad;

            if (CodeFile.IsTemplate)
                _document.Properties.Add("RazorTree", _parseResults);

            _document.Properties.Add("CodeFileDocument", this);
            // Subscribing after Text is assigned keeps the initial load from being written back
            // into CodeFile.Code.
            _document.TextChanged += OnDocumentTextChanged;
            QueueCode(); //lets put the source file into currentroject
        }

        /// <summary>
        /// Drops the entry kept under the previous name before queuing the current text under the
        /// new one, then flags the solution for reload.
        /// </summary>
        private void ReloadSolution()
        {
            var type = _parentVm.EditorProject.SourceFiles.Remove(CodeFile.PreviousCodeFileName);

            _parentVm.EditorProject.SourceFiles.QueueCode(_document.Language, CodeFile.CodeFileName, CodeFile.Code);
            _parentVm.IsSolutionReloadRequired = true;
        }

        private void QueueCode()
        {
            _parentVm.EditorProject.SourceFiles.QueueCode(_document.Language, CodeFile.CodeFileName, CodeFile.Code);
        }

        /// <summary>
        /// Copies the whole new snapshot text, not just the change, and this feeds the Code branch
        /// of the constructor's handler.
        /// </summary>
        private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs args)
        {
            CodeFile.Code = args.NewSnapshot.Text;
        }

        public EditorDocument Document { get { return _document; } }
        public CodeFile CodeFile { get { return _codeFile; } }
        public CustomCodeControlViewModel ParentVm { get { return _parentVm; } }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsRenaming
        {
            get { return _isRenaming; }
            set
            {
                if (_isRenaming == value) return;
                _isRenaming = value;
                RaisePropertyChanged(nameof(IsRenaming));
            }
        }

        #region Razor

        private void ParseRazorTree()
        {
            try
            {
                // The lock keeps parses from interleaving their updates of _modelType,
                // _parseResults and the document property.
                lock (_lockObject)
                {
                    _modelType = RazorUtilities.GetTemplateModelType(CodeFile.Code);
                    // The template is parsed as written, and the model type is read from the same
                    // text.
                    _parseResults = _parentVm.RazorEngine.ParseTemplate(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(CodeFile.Code))));
                    // This replaces an existing entry rather than calling Add again, because
                    // CreateDoc may already have added "RazorTree".
                    if (Document != null)
                        if (Document.Properties.ContainsKey("RazorTree"))
                            Document.Properties["RazorTree"] = _parseResults;
                        else
                            Document.Properties.Add("RazorTree", _parseResults);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so anything assigned before the throw stays. For
                // example, if ParseTemplate throws, _modelType is new while _parseResults keeps
                // the old tree.
                CustomCodeControlViewModel.Logger.WarnFormat(5614, ex.GetExceptionChain(false));
            }

        }

        public ParserResults ParseResults
        {
            get { return _parseResults; }
        }

        public string ModelType
        {
            get { return _modelType; }
        }
        #endregion
    }
}

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Razor;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.VB.Implementation;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Microsoft.Win32;

namespace Alrora.Device
{
    /// <summary>
    /// View model of the custom code editor (CustomCodeControl): the code files, templates and
    /// resources of a custom-code configuration, the compiler that builds them into the custom
    /// class, and the editor language the documents use.
    /// </summary>
    public partial class CustomCodeControlViewModel : ViewModelBase
    {
        public static readonly ILogger Logger = LogManager.GetLogger("CustomCodeControlViewModel");

        private readonly WPFCustomCodeControlConfiguration _config;
        private readonly IDeviceUIParams _deviceUiParams;
        private readonly BaseCustomDeviceCompiler projectManager;
        private readonly ObservableCollection<CodeFileDocument> _codeFileDocuments = new ObservableCollection<CodeFileDocument>();
        private CodeFileDocument _editorDocument;
        private object _selectedTreeItem;
        private int _selectedToolWindowIndex;
        private RelayCommand _removeResourceCommand;
        private RelayCommand _removeCodeFileCommand;

        public CustomCodeControlViewModel(WPFCustomCodeControlConfiguration config, IDeviceUIParams deviceUiParams, bool isCustomDevice, string customClassType = "Alrora.Device.CustomDevice", bool autoSaveOnInitialCodeGeneration = true)
            : this(config, deviceUiParams, false, null, null, false, false, customClassType, typeof(BaseCustomDevice))
        {
            IsCustomDevice = isCustomDevice;
        }

        public CustomCodeControlViewModel(WPFCustomCodeControlConfiguration customCodeConfiguration, IDeviceUIParams deviceUiParams, bool isMaximized, string primaryClassCode, string secondaryClassCode, bool wrapLines, bool isStartupCodeFolded, string customClassFullyQualifiedName, Type baseType)
        {
            _config = customCodeConfiguration;
            _deviceUiParams = deviceUiParams;
            PrimaryClassCode = primaryClassCode;
            SecondaryClassCode = secondaryClassCode;
            projectManager = new BaseCustomDeviceCompiler(customCodeConfiguration, deviceUiParams == null || deviceUiParams.DeviceKey == Guid.Empty ? Guid.NewGuid() : deviceUiParams.DeviceKey, baseType, customClassFullyQualifiedName);

            if (!_config.CodeFiles.Any() && !string.IsNullOrEmpty(primaryClassCode))
            {
                _config.CodeFiles.Add(new CodeFile { CodeFileName = "CustomCode", Code = primaryClassCode, IsPrimaryCode = true });
            }

            SetEditorLanguage(_config.Language);
            foreach (var file in _config.CodeFiles.Concat(_config.Templates))
            {
                _codeFileDocuments.Add(new CodeFileDocument(file, this));
            }
            _config.CodeFiles.CollectionChanged += (s, e) => SyncDocuments();
            _config.Templates.CollectionChanged += (s, e) => SyncDocuments();
            _editorDocument = _codeFileDocuments.FirstOrDefault();
        }

        public event LanguageChangedEventHandler LanguageChanged;

        public WPFCustomCodeControlConfiguration Config => _config;

        public IDeviceUIParams DeviceUiParams => _deviceUiParams;

        public bool IsCustomDevice { get; private set; }

        public BaseCustomDeviceCompiler Compiler => projectManager;

        public string PrimaryClassCode { get; set; }

        public string SecondaryClassCode { get; set; }

        public ObservableCollection<CodeFileDocument> CodeFileDocuments => _codeFileDocuments;

        /// <summary>The document shown in the editor.</summary>
        public CodeFileDocument EditorDocument
        {
            get { return _editorDocument; }
            set { if (_editorDocument != value) { _editorDocument = value; RaisePropertyChanged("EditorDocument"); } }
        }

        public IProjectAssembly EditorProject { get; private set; }

        public ISyntaxLanguage EditorLanguage { get; private set; }

        public ISyntaxLanguage TemplateLanguage { get; private set; }

        /// <summary>Parses the Razor templates of the configuration.</summary>
        public RazorTemplateEngine RazorEngine { get; } = new RazorTemplateEngine(new RazorEngineHost(new CSharpRazorCodeLanguage()));

        public Window OwnerWindow { get; set; }

        public object SelectedTreeItem
        {
            get { return _selectedTreeItem; }
            set { _selectedTreeItem = value; RaisePropertyChanged("SelectedTreeItem"); }
        }

        public bool IsSolutionReloadRequired { get; set; }

        public bool IsCodeFileWriteRequired { get; set; }

        public int SelectedToolWindowIndex
        {
            get { return _selectedToolWindowIndex; }
            set { if (_selectedToolWindowIndex != value) { _selectedToolWindowIndex = value; RaisePropertyChanged("SelectedToolWindowIndex"); } }
        }

        public bool IsSearchVisible { get; set; } = true;
        public bool IsInOutMessageViewersVisible { get; set; } = true;
        public bool IsDebugOutputVisible { get; set; } = true;
        public bool IsCompileErrorsVisible { get; set; } = true;
        public bool IsBuildOutputVisible { get; set; } = true;
        public bool IsAttachmentsVisible { get; set; } = true;

        /// <summary>Compiles the code files after the delay (milliseconds) unless they change again.</summary>
        public void QueueCompile(int delay)
        {
            projectManager.QueueCompile(delay);
        }

        /// <summary>Switches the code language without asking (the transform editors follow their configuration); the primary code file is replaced when it still holds the default code. The user's switch goes through UpdateLanguage.</summary>
        public void ChangeLanguage(Language language)
        {
            var args = new LanguageChangedEventArgs { NewLanguage = language };
            LanguageChanged?.Invoke(this, args);
            if (!args.DocumentChangeHandled && _config.CodeFiles.Count == 1 && _config.CodeFiles.First().Code == PrimaryClassCode)
            {
                _config.CodeFiles.Clear();
            }
            _config.Language = language;
            projectManager.ChangeLanguage(language);
            SetEditorLanguage(language);
            if (!args.DocumentChangeHandled && !_config.CodeFiles.Any() && !string.IsNullOrEmpty(PrimaryClassCode))
            {
                _config.CodeFiles.Add(new CodeFile { CodeFileName = "CustomCode", Code = PrimaryClassCode, IsPrimaryCode = true });
            }
            QueueCompile(1000);
        }

        public ICommand RemoveResourceCommand
        {
            get { return _removeResourceCommand ?? (_removeResourceCommand = new RelayCommand(o => _config.Resources.Remove(o as AssemblyFile), o => o is AssemblyFile)); }
        }

        public ICommand RemoveCodeFileCommand
        {
            get
            {
                return _removeCodeFileCommand ?? (_removeCodeFileCommand = new RelayCommand(o =>
                {
                    var document = (CodeFileDocument)o;
                    _config.CodeFiles.Remove(document.CodeFile);
                    _config.Templates.Remove(document.CodeFile);
                    QueueCompile(1000);
                }, o => o is CodeFileDocument && !((CodeFileDocument)o).CodeFile.IsPrimaryCode));
            }
        }

        /// <summary>Writes the resource to a temp file and opens it with its registered program.</summary>
        public void OpenResource(AssemblyFile resource)
        {
            var path = Path.Combine(Path.GetTempPath(), resource.Name);
            File.WriteAllBytes(path, resource.GetFileBytes());
            System.Diagnostics.Process.Start(path);
        }

        public void SaveResource(AssemblyFile resource)
        {
            var dialog = new SaveFileDialog { FileName = resource.Name };
            if (dialog.ShowDialog(OwnerWindow) == true)
            {
                File.WriteAllBytes(dialog.FileName, resource.GetFileBytes());
            }
        }

        /// <summary>The code of a handler subscribing to the published event.</summary>
        public string GetEventCode(EventPublicationAttributeWrapper wrapper)
        {
            if (!string.IsNullOrEmpty(wrapper.OverrideCode)) return wrapper.OverrideCode;
            var parameters = string.Join(", ", (wrapper.Parameters ?? new System.Reflection.ParameterInfo[0]).Select(p => p.ParameterType.Name + " " + p.Name));
            return _config.Language == Language.CSharp
                ? string.Format("[EventSubscription(\"{0}\", typeof(OnPublisher))]\r\npublic void On{1}({2})\r\n{{\r\n}}\r\n", wrapper.Event.Topic, EventName(wrapper), parameters)
                : string.Format("<EventSubscription(\"{0}\", GetType(OnPublisher))>\r\nPublic Sub On{1}({2})\r\nEnd Sub\r\n", wrapper.Event.Topic, EventName(wrapper), parameters);
        }

        public void CopyEventSubscriptionCode(EventPublicationAttributeWrapper wrapper)
        {
            Clipboard.SetText(GetEventCode(wrapper));
        }

        /// <summary>Adds the assembly of the publishing plug-in to the references.</summary>
        public void AddEventSubscriptionReferences(EventPublicationAttributeWrapper wrapper)
        {
            if (string.IsNullOrEmpty(wrapper.AssemblyNameString)) return;
            if (_config.References.Any(r => r.AssemblyNameString == wrapper.AssemblyNameString)) return;
            _config.References.Add(AssemblyFile.CreateFrom(AssemblyResolver.LoadAssembly(new System.Reflection.AssemblyName(wrapper.AssemblyNameString), false).Location, false));
            QueueCompile(1000);
        }

        /// <summary>Database models are generated from an EDMX; the plain editor keeps the file as it is.</summary>
        public void AddOrRefreshDatabaseConnection(CodeFile codeFile)
        {
            QueueCompile(1000);
        }

        #region Debugging and templates (members the partial files use)

        private RelayCommand _hideDebugBarCommand;
        private bool _isDebugBarVisible;
        private bool _isDebuggerAttaching;
        private SafeObservable<SnippetMenuItem> _codeSnippets;

        /// <summary>The Visual Studio automation object (DTE, late bound) the debugger runs in; null when none is attached.</summary>
        public object Dte { get; set; }

        public bool IsTargetingClient { get; set; }

        public int RemoteDebuggingPort { get; set; }

        public bool IsDebuggerAttaching
        {
            get { return _isDebuggerAttaching; }
            set { if (_isDebuggerAttaching != value) { _isDebuggerAttaching = value; RaisePropertyChanged("IsDebuggerAttaching"); } }
        }

        /// <summary>The snippet menu (folders of the snippet provider).</summary>
        public SafeObservable<SnippetMenuItem> CodeSnippets => _codeSnippets ?? (_codeSnippets = new SafeObservable<SnippetMenuItem>(Dispatcher));

        /// <summary>The breakpoints of the open files, as handed to the debugger.</summary>
        public System.Collections.Generic.IEnumerable<Breakpoint> Breakpoints => GetBreakpointsForAllOpenFiles();

        public System.Collections.Generic.IEnumerable<CodeFileDocument> TemplateDocuments => _codeFileDocuments.Where(d => d.CodeFile.IsTemplate);

        private string DebugDirectory => Path.Combine(AssemblyResolver.RootDirectory, Path.Combine("Temp", (IsTargetingClient ? "Alrora.Client" : "Alrora")), DeviceUiParams.DeviceKey.ToString("N"));

        private string DebugProjectFile => Path.Combine(DebugDirectory, Config.Language == Language.CSharp ? "EldetorDebug.csproj" : "EldetorDebug.vbproj");

        private PdbLoader assemblyResolver => new PdbLoader(this);

        /// <summary>Without an attached debugger the breakpoints stay with the documents; the view is told they changed.</summary>
        private void ToggleBreakpoint()
        {
            RaisePropertyChanged("Breakpoints");
        }

        private System.Collections.Generic.IEnumerable<Breakpoint> GetCodeBreakpoints(CodeFileDocument document, System.Collections.Generic.IEnumerable<ActiproSoftware.Text.Tagging.TagVersionRange<ActiproSoftware.Text.Tagging.Implementation.BreakpointIndicatorTag>> tags)
        {
            return GetBreakpointsForDocument(document, tags);
        }

        /// <summary>Sets the breakpoints of the shown document in Visual Studio.</summary>
        private void AddBreakpointInDevenv()
        {
            VsAutomation.AddBreakpoints(Dte, DebugDirectory, GetCodeBreakpoints(EditorDocument, EditorDocument.Document.IndicatorManager.Breakpoints.GetInstances()));
        }

        /// <summary>Removes from Visual Studio the breakpoints of the shown document that the editor no longer has.</summary>
        private void RemoveBreakpointInDevenv()
        {
            var current = GetCodeBreakpoints(EditorDocument, EditorDocument.Document.IndicatorManager.Breakpoints.GetInstances()).ToList();
            VsAutomation.RemoveBreakpointsExcept(Dte, EditorDocument.CodeFile.CodeFileName + (Config.Language == Language.CSharp ? ".cs" : ".vb"), current);
        }

        private Task InitializeVisualStudio()
        {
            return InitializeVisualStudioForClient(0);
        }

        /// <summary>Writes the code files and the project file of the debug project.</summary>
        private void CreateDebugProject()
        {
            var extension = Config.Language == Language.CSharp ? ".cs" : ".vb";
            Directory.CreateDirectory(DebugDirectory);
            foreach (var cf in Config.CodeFiles)
            {
                File.WriteAllText(Path.Combine(DebugDirectory, cf.CodeFileName + extension), cf.Code);
            }
            File.WriteAllText(DebugProjectFile, GetTargets(DebugProjectFile, Config.Language));
        }

        /// <summary>Attaches the Visual Studio debugger to the process running the code and sets the breakpoints.</summary>
        private void AttachVisualStudioDebugger()
        {
            if (IsTargetingClient)
                VsAutomation.Attach(Dte, System.Diagnostics.Process.GetCurrentProcess().Id);
            else if (DeviceUiParams.IsRunningOnServer)
                VsAutomation.Attach(Dte, DeviceUiParams.ProcessId);
            else
                VsAutomation.AttachRemote(Dte, string.Format("{0}:{1}", DeviceUiParams.ProcessHost, RemoteDebuggingPort), DeviceUiParams.ProcessId);
            VsAutomation.AddBreakpoints(Dte, DebugDirectory, GetBreakpointsForAllOpenFiles());
        }

        /// <summary>A device assembly was compiled again: its symbols are fetched for the debugger.</summary>
        private void DcWatcherOnCreated(object sender, FileSystemEventArgs e)
        {
            assemblyResolver.GetPdbInformation();
        }

        private void OnEditorInitialized(Task task)
        {
            DispatchBackground(() =>
            {
                foreach (var document in _codeFileDocuments.ToList())
                {
                    document.CreateDoc();
                }
                RaisePropertyChanged("EditorLanguage");
            });
        }

        private void AddReferencesToProject()
        {
            UpdateEditorProjectReferences();
        }

        /// <summary>The Razor parse of the selected template and its model type.</summary>
        private Tuple<ParserResults, string> GetSelectedTemplateParserResults(ActiproSoftware.Text.Parsing.IParseRequest request)
        {
            var document = TemplateDocuments.FirstOrDefault(d => d.CodeFile.IsSelected) ?? TemplateDocuments.FirstOrDefault();
            return document == null ? null : Tuple.Create(document.ParseResults, document.ModelType);
        }

        private string GetDefaultTemplateName()
        {
            var i = 1;
            while (Config.Templates.Any(t => t.CodeFileName == "Template" + i)) i++;
            return "Template" + i;
        }

        /// <summary>Fetches the debug symbols of the device compiled on the server into the debug folder.</summary>
        private class PdbLoader
        {
            private readonly CustomCodeControlViewModel vm;

            public PdbLoader(CustomCodeControlViewModel vm) { this.vm = vm; }

            public void GetPdbInformation()
            {
                var device = vm.DeviceUiParams.GetServerDeviceProxy<IDebuggable>();
                var pdb = device == null ? null : device.GetPdbInformation();
                if (pdb == null || pdb.PdbBytes == null) return;
                Directory.CreateDirectory(vm.DebugDirectory);
                File.WriteAllBytes(Path.Combine(vm.DebugDirectory, Path.GetFileName(pdb.PdbName)), pdb.PdbBytes);
            }
        }

        #endregion

        private static string EventName(EventPublicationAttributeWrapper wrapper)
        {
            var topic = wrapper.Event.Topic ?? string.Empty;
            return new string(topic.Substring(topic.LastIndexOf('/') + 1).Where(char.IsLetterOrDigit).ToArray());
        }

        private void SetEditorLanguage(Language language)
        {
            EditorLanguage = language == Language.CSharp ? (ISyntaxLanguage)new CSharpSyntaxLanguage() : new VBSyntaxLanguage();
            EditorProject = EditorLanguage.GetService<IProjectAssembly>();
            EditorProject.AssemblyReferences.AddMsCorLib();
            TemplateLanguage = null;
        }

        private void SyncDocuments()
        {
            var files = _config.CodeFiles.Concat(_config.Templates).ToList();
            foreach (var document in _codeFileDocuments.Where(d => !files.Contains(d.CodeFile)).ToList())
            {
                _codeFileDocuments.Remove(document);
            }
            foreach (var file in files.Where(f => _codeFileDocuments.All(d => d.CodeFile != f)))
            {
                _codeFileDocuments.Add(new CodeFileDocument(file, this));
            }
        }
    }
}

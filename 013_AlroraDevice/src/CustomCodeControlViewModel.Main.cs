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
        private readonly BaseCustomDeviceCompiler _compiler;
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
            _compiler = new BaseCustomDeviceCompiler(customCodeConfiguration, deviceUiParams == null || deviceUiParams.DeviceKey == Guid.Empty ? Guid.NewGuid() : deviceUiParams.DeviceKey, baseType, customClassFullyQualifiedName);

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

        public BaseCustomDeviceCompiler Compiler => _compiler;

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
            _compiler.QueueCompile(delay);
        }

        /// <summary>The template language shares the code language; templates are edited as plain text.</summary>
        public Task InitTemplateLanguageAsync(bool force)
        {
            if (TemplateLanguage == null || force)
            {
                TemplateLanguage = EditorLanguage;
            }
            return Task.FromResult(0);
        }

        /// <summary>Switches the code language; the primary code file is replaced when it still holds the default code.</summary>
        public void ChangeLanguage(Language language)
        {
            var args = new LanguageChangedEventArgs { NewLanguage = language };
            LanguageChanged?.Invoke(this, args);
            if (!args.DocumentChangeHandled && _config.CodeFiles.Count == 1 && _config.CodeFiles.First().Code == PrimaryClassCode)
            {
                _config.CodeFiles.Clear();
            }
            _config.Language = language;
            _compiler.ChangeLanguage(language);
            SetEditorLanguage(language);
            if (!args.DocumentChangeHandled && !_config.CodeFiles.Any() && !string.IsNullOrEmpty(PrimaryClassCode))
            {
                _config.CodeFiles.Add(new CodeFile { CodeFileName = "CustomCode", Code = PrimaryClassCode, IsPrimaryCode = true });
            }
            QueueCompile(1000);
        }

        /// <summary>Breakpoints need an attached debugger; the plain editor keeps none.</summary>
        public void ToggleBreakpoint(int offset)
        {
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

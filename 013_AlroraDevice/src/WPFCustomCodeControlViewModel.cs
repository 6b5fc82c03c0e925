#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Web.Razor;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Languages.VB.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

using Alrora.Core;
using Alrora.Core.GenericDatabaseConnection;

using Alrora.EdmGenerator;

using Alrora.Share;
using Alrora.Share.Entity;

#endregion Imports

namespace Alrora.Device
{
    /// <summary>
    /// Most of the editable state lives in m_Config. This class adds the editor language, the
    /// IntelliSense project, the Razor engine, search results and UI-only state such as the
    /// toolbar, the selected file and the admin mode.
    /// </summary>
    public class WPFCustomCodeControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Prefixes for generated names. GetSafeTemplateFileName and GetSafeCodeFileName append a
        /// counter to them, giving names such as Template1 or Class2.
        /// </summary>
        private const string TemplateString = "Template";
        private const string ClassString = "Class";

        /// <summary>
        /// Set once in the constructor and never replaced, so the event subscriptions made there
        /// stay attached to the same object for the view model's lifetime.
        /// </summary>
        private readonly WPFCustomCodeControlConfiguration m_Config;
        private readonly IDeviceUIParams m_DeviceUIParams;
        /// <summary>
        /// May be a shared language passed to the constructor. The language-change handler sets it
        /// to null so that InitializeEditorLangAndProj builds a new C# or VB language.
        /// </summary>
        private ISyntaxLanguage m_editorLanguage;
        private ISyntaxLanguage m_editorTemplateLanguage;
        /// <summary>
        /// Project service taken from the editor language. It holds the queued source files and the
        /// assembly references used for IntelliSense, and it is null until
        /// InitializeEditorLangAndProj runs.
        /// </summary>
        private IProjectAssembly m_editorProject;
        private readonly IProxyHost m_ProxyHost;
        /// <summary>
        /// Snapshot of the source references taken after the last upload. Each entry is an assembly
        /// name plus a build stamp from AsString, and the channel-saved handler compares against it
        /// to skip an upload when nothing changed.
        /// </summary>
        private List<string> m_lastKnownReferences;

        /// <summary>
        /// Raised after the configuration switches between C# and VB and the editor language and
        /// project have been rebuilt. It is raised with null event args.
        /// </summary>
        public event LanguageChangedEventHandler LanguageChanged;

        /// <summary>
        /// Steps run in this order: refresh device references, store the default code, set the
        /// language, build the editor language and project, restore lock flags, attach event
        /// handlers, start the background topic scan, then take the reference baseline.
        /// </summary>
        public WPFCustomCodeControlViewModel(IDeviceUIParams deviceUIParams, WPFCustomCodeControlConfiguration deviceConfig, Language codeLang, string primaryDefaultCode, string secondaryDefaultCode, ISyntaxLanguage sharedLanguage)
        {
            m_Config = deviceConfig;
            m_DeviceUIParams = deviceUIParams;
            m_editorLanguage = sharedLanguage;

            m_ProxyHost = ServiceProvider.GetInstance<IProxyHost>();

            // A failure is shown to the user and logged with its exception chain, but construction
            // goes on with whatever references the configuration already has.
            try
            {
                AssemblyFile.UpdateDeviceReferences(m_Config.References, deviceUIParams.DeviceKey);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
                LOG.ErrorFormat(5398, "Unable to update internal references. Most likely this system is missing a custom device or has orphaned references: {0}", ex.GetExceptionChain());
            }

            PrimaryClassCode = primaryDefaultCode;
            SecondaryClassCode = secondaryDefaultCode;

            CodeLanguage = codeLang;

            InitializeEditorLangAndProj(CodeLanguage);

            // Restores each code file's lock state to the value it had when the configuration was
            // loaded, dropping lock changes made since.
            foreach (var x in ControlConfiguration.CodeFiles)
                x.IsLocked = x.IsLockedAtLoad;

            ControlConfiguration.CodeCompiled += ControlConfiguration_CodeCompiled;
            deviceConfig.PropertyChanged += ControlConfiguration_PropertyChanged;

            // deviceUIParams is checked for null only here. Earlier, the constructor has already
            // read DeviceKey from it.
            if (deviceUIParams != null)
                deviceUIParams.OnAfterChannelSaved += OwnerChannel_OnAfterChannelSaved;

            // The event-topic scan calls the server, so it runs on a thread-pool task. When it
            // finishes it clears the device cache and raises Devices.
            var taskFactory = new TaskFactory();
            taskFactory.StartNew(new Action(PerformEventPublicationScan));

            // Taken last, so the baseline reflects the references after UpdateDeviceReferences.
            // The first channel save compares against it.
            UpdateLastKnownReferences();
        }

        /// <summary>
        /// Keeps only references with no plugin class name, no service URL and not in the GAC,
        /// which are the assemblies OwnerChannel_OnAfterChannelSaved uploads. It stores their
        /// AsString keys as the new baseline.
        /// </summary>
        private void UpdateLastKnownReferences()
        {
            m_lastKnownReferences = ControlConfiguration.References.Where(f => string.IsNullOrEmpty(f.DeviceDefinitionPluginClassName) && string.IsNullOrEmpty(f.ServiceReferenceUrl) && !f.IsGac).Select(g => AsString(g)).ToList();
        }

        /// <summary>
        /// Uses the same filter and formatting as UpdateLastKnownReferences, but returns the list
        /// instead of storing it. The channel-saved handler can therefore compare current against
        /// last known and update the baseline only when they differ.
        /// </summary>
        private List<string> GetCurrentSourceReferences()
        {
            var result = ControlConfiguration.References.Where(f => string.IsNullOrEmpty(f.DeviceDefinitionPluginClassName) && string.IsNullOrEmpty(f.ServiceReferenceUrl) && !f.IsGac).Select(g => AsString(g)).ToList();

            return result;
        }

        /// <summary>
        /// Builds a key that changes when an assembly is rebuilt: the full assembly name, a dot,
        /// then the build time as a 17-digit yyyyMMddHHmmssfff stamp. With no build time the key is
        /// just the name followed by a bare dot.
        /// </summary>
        private string AsString(AssemblyFile file)
        {
            return $"{file.AssemblyNameString}.{(file.BuildDateTime.HasValue ? file.BuildDateTime.Value.ToString("yyyyMMddHHmmssfff") : "")}";
        }

        /// <summary>
        /// Exposed for views that need the same project the code files are queued into.
        /// </summary>
        public IProjectAssembly SyntaxEditorProject
        {
            get { return m_editorProject; }
        }
        /// <summary>
        /// Builds a language only when none is set, so a language shared through the constructor is
        /// reused. After a language switch the handler clears m_editorLanguage first, so a new one
        /// of the right kind is created here.
        /// </summary>
        public void InitializeEditorLangAndProj(Language editorLanguage)
        {
            if (m_editorLanguage == null)
            {
                if (editorLanguage == Language.CSharp)
                    m_editorLanguage = new CSharpSyntaxLanguage();
                else
                    m_editorLanguage = new VBSyntaxLanguage();
            }

            // The project comes from the language's service registry, so a new language also means
            // a new, empty project that must be filled again below.
            m_editorProject = m_editorLanguage.GetService<IProjectAssembly>();

            // A new Razor language is created on every call and is handed this view model.
            m_editorTemplateLanguage = new Alrora.Device.Razor.RazorSyntaxLanguage(this);

            // Reference loading runs in the background, so it may still be going when the source
            // files below are queued and when this method returns.
            AddReferencesToResolver();

            // Only non-template files go to the C# or VB project. Razor templates are handled by
            // the template language.
            ControlConfiguration.CodeFiles.Where(cf => !cf.IsTemplate).ForEach(cf => m_editorProject.SourceFiles.QueueCode(m_editorLanguage, cf.CodeFileName, cf.Code));

            // The parse-error tagger provider is removed and the squiggle provider is unregistered
            // before a fresh one is registered. Repeated calls on a shared language therefore
            // replace the provider rather than adding another.
            m_editorLanguage.UnregisterService<CodeDocumentTaggerProvider<ParseErrorTagger>>();
            m_editorLanguage.UnregisterService<CodeDocumentTaggerProvider<ErrorSquiggleTagger>>();
            m_editorLanguage.RegisterService<CodeDocumentTaggerProvider<ErrorSquiggleTagger>>(new CodeDocumentTaggerProvider<ErrorSquiggleTagger>(typeof(ErrorSquiggleTagger)));
        }

        /// <summary>
        /// Rebuilds the project's reference list from scratch on a BackgroundWorker. The order is
        /// clear, mscorlib, GAC references by name, other references by resolved file path, then
        /// the common references. Each failing reference is logged with its own code and skipped,
        /// so one bad assembly does not stop the rest.
        /// </summary>
        public void AddReferencesToResolver()
        {
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, args) =>
            {
                var assemblyRefs = m_editorProject.AssemblyReferences;

                assemblyRefs.Clear();
                m_editorProject.AssemblyReferences.AddMsCorLib();

                // ToList takes a snapshot of References, so this loop walks a copy while the list
                // may be changed on the UI thread.
                foreach (var file in ControlConfiguration.References.ToList().Where(f => f.IsGac))
                {
                    try
                    {
                        m_editorProject.AssemblyReferences.Add(file.AssemblyNameString);
                    }
                    catch (Exception x)
                    {
                        LOG.ErrorFormat(5331, "Error loading assembly {0}. {1}", file.AssemblyNameString, x.GetExceptionChain());
                    }
                }

                foreach (var file in ControlConfiguration.References.Where(f => !f.IsGac))
                {
                    try
                    {
                        // A non-GAC reference is found through AssemblyResolver. An empty or blank
                        // path is turned into an exception so that it is logged the same way as a
                        // load failure.
                        string path = AssemblyResolver.Instance.GetAssemblyPath(file.AssemblyName);
                        if (string.IsNullOrWhiteSpace(path))
                            throw new Exception(string.Format("Couldn't resolve '{0}'", file.AssemblyName));

                        // Assembly.LoadFrom loads the file into the current process, so the editor
                        // reflects the actual assembly resolved from that path.
                        Assembly assembly = Assembly.LoadFrom(path);
                        if (assembly != null)
                            m_editorProject.AssemblyReferences.Add(assembly);
                    }
                    catch (Exception x)
                    {
                        LOG.ErrorFormat(5332, "Error loading assembly {0}. {1}", file.AssemblyNameString, x.GetExceptionChain());
                    }
                }

                // The common references are file paths, not assembly names, and are loaded after
                // the configuration's own references.
                foreach (var reference in DynamicClassHelper.GetCommonReferences())
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(reference);
                        if (assembly != null)
                            m_editorProject.AssemblyReferences.Add(assembly);
                    }
                    catch (Exception x)
                    {
                        LOG.ErrorFormat(5333, "Error loading assembly file '{0}'. {1}", reference, x.GetExceptionChain());
                    }
                }
            };
            // Returns at once. Callers such as AddLocalReference and AddServiceReference go on to
            // queue a compile while the editor references are still being loaded.
            bw.RunWorkerAsync();
        }

        ///<summary>Window to show dialog over.</summary>
        public Window ParentWindow { get; set; }

        /// <summary>
        /// Default code for a new code file while no primary file exists. The file built from it
        /// becomes the primary one.
        /// </summary>
        public string PrimaryClassCode { get; set; }

        /// <summary>
        /// Default code for each code file added once a primary file already exists.
        /// </summary>
        public string SecondaryClassCode { get; set; }

        /// <summary>
        /// Passed to every compile request and used to pick C# or VB output. The PropertyChanged
        /// handler updates it when the configuration switches language.
        /// </summary>
        public Language CodeLanguage { get; set; }

        public ISyntaxLanguage SyntaxLanguage => m_editorLanguage;

        public ISyntaxLanguage TemplateLanguage => m_editorTemplateLanguage;

        public IDeviceUIParams DeviceUIParams => m_DeviceUIParams;

        private Window m_RootWindow;

        /// <summary>
        /// Caches the application's main window on first access. Outside a running WPF application
        /// it returns null, and because a null is not stored, a later access tries again.
        /// </summary>
        public Window RootWindow
        {
            get
            {
                return m_RootWindow ??
                       (m_RootWindow = ((Application.Current) != null) ? Application.Current.MainWindow : null);
            }
        }

        /// <summary>
        /// Starts collapsed. The setter raises a change notification only when the value actually
        /// changes.
        /// </summary>
        private Visibility m_toolbarVisibility = Visibility.Collapsed;
        public Visibility ToolbarVisibility
        {
            get { return m_toolbarVisibility; }
            set
            {
                if (m_toolbarVisibility != value)
                {
                    m_toolbarVisibility = value;
                    RaisePropertyChanged("ToolbarVisibility");
                }
            }
        }

        private SyntaxEditor m_CurrentCodeEditor;
        /// <summary>
        /// The editor instance set from the view. A notification is raised only when a different
        /// instance is assigned.
        /// </summary>
        public SyntaxEditor CurrentCodeEditor
        {
            get { return m_CurrentCodeEditor; }
            set
            {
                if (!Equals(m_CurrentCodeEditor, value))
                {
                    m_CurrentCodeEditor = value;
                    RaisePropertyChanged("CurrentCodeEditor");
                }
            }
        }

        private SyntaxEditor m_TemplateEditor;
        /// <summary>
        /// The editor instance that shows templates, with the same change-only notification as
        /// CurrentCodeEditor.
        /// </summary>
        public SyntaxEditor TemplateEditor
        {
            get { return m_TemplateEditor; }
            set
            {
                if (!Equals(m_TemplateEditor, value))
                {
                    m_TemplateEditor = value;
                    RaisePropertyChanged("TemplateEditor");
                }
            }
        }

        private bool m_isInAdminMode;
        public bool IsInAdminMode
        {
            get
            {
                return m_isInAdminMode;
            }
            set
            {
                if (m_isInAdminMode != value)
                {
                    m_isInAdminMode = value;

                    // An empty property name tells WPF bindings that every property may have
                    // changed, so all bindings on this view model refresh when admin mode flips.
                    RaisePropertyChanged("");
                }
            }
        }

        public WPFCustomCodeControlConfiguration ControlConfiguration
        {
            get { return m_Config; }
        }

        private CodeFile m_currentCodeFile;
        /// <summary>
        /// Setting a file also syncs the IsSelected flags and drops the cached template parse.
        /// Assigning the same instance again does nothing.
        /// </summary>
        public CodeFile CurrentCodeFile
        {
            get
            {
                return m_currentCodeFile;
            }
            set
            {
                if (m_currentCodeFile != value)
                {
                    m_currentCodeFile = value;
                    RaisePropertyChanged("CurrentCodeFile");

                    //Makes it easier to cycle through code and templates:
                    if (m_currentCodeFile != null)
                    {
                        // Clears IsSelected on every other entry in CodeFiles before marking the
                        // new one, so exactly one of them is flagged. Setting null leaves the
                        // flags as they were.
                        ControlConfiguration.CodeFiles.Where(items => items != m_currentCodeFile).ForEach(
                            item => item.IsSelected = false);

                        m_currentCodeFile.IsSelected = true;
                    }

                    // The cached Razor parse belongs to the previous file, so it is dropped and
                    // the next ParseTemplate call parses again.
                    _templateDoc = null;
                }
            }
        }

        private RelayCommand m_addTemplateCommand;
        public ICommand AddTemplateCommand
        {
            get
            {
                // Created on first access and then reused. The command can always execute.
                return m_addTemplateCommand ??
                       (m_addTemplateCommand = new RelayCommand(o => AddTemplate(), x => true));
            }
        }

        /// <summary>
        /// A new template starts from the built-in default template resource and is selected. It is
        /// added to Templates only and is not queued to the C# or VB editor project.
        /// </summary>
        private void AddTemplate()
        {
            var file = new CodeFile
            {
                Code = Properties.Resources.default_template,
                CodeFileName = GetSafeTemplateFileName(),
                IsSelected = true,
                IsTemplate = true
            };

            ControlConfiguration.Templates.Add(file);

            ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
        }

        private RelayCommand m_addCodeFileCommand;
        public ICommand AddCodeFileCommand
        {
            get
            {
                // Created lazily like the other commands, and always executable.
                return m_addCodeFileCommand ??
                       (m_addCodeFileCommand = new RelayCommand(o => AddCodeFile(), x => true));
            }
        }

        /// <summary>
        /// Creates a code file with a unique name and queues it to the editor project so
        /// IntelliSense sees it. It then adds the file to the configuration and requests a compile.
        /// </summary>
        private void AddCodeFile()
        {
            var file = new CodeFile
            {
                Code = GetDefaultCodeForRefrence(),
                CodeFileName = GetSafeCodeFileName(),
                IsSelected = true,
                IsPrimaryCode = !ControlConfiguration.CodeFiles.Any(e => e.IsPrimaryCode)
            };

            m_editorProject.SourceFiles.QueueCode(m_editorLanguage, file.CodeFileName, file.Code);

            ControlConfiguration.CodeFiles.Add(file);

            ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
        }

        private RelayCommand m_addResourceCommand;
        public ICommand AddResourceCommand
        {
            get
            {
                return m_addResourceCommand ??
                       (m_addResourceCommand = new RelayCommand(o => AddResourceCodeFile(), x => true));
            }
        }

        /// <summary>
        /// Uses the WinForms open-file dialog. The chosen file's bytes are read whole and stored as
        /// a resource named by the file name without its folder.
        /// </summary>
        private void AddResourceCodeFile()
        {
            System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
            var dialogResult = fd.ShowDialog();
            if (dialogResult.HasFlag(System.Windows.Forms.DialogResult.OK))
            {
                ControlConfiguration.Resources.Add(new AssemblyFile(Path.GetFileName(fd.FileName), File.ReadAllBytes(fd.FileName)));
                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
            }
        }

        ///<summary>Returns the default code for a new code file</summary>
        private string GetDefaultCodeForRefrence()
        {
            // Mirrors the IsPrimaryCode rule in AddCodeFile: primary code is used only while no
            // code file is primary.
            if (ControlConfiguration.CodeFiles.Any(e => e.IsPrimaryCode))
            {
                return SecondaryClassCode;
            }
            return PrimaryClassCode;
        }

        ///<summary>Returns a file name that can be used that does not already exist</summary>
        private string GetSafeCodeFileName()
        {
            // Tries Class1, Class2 and so on, comparing case-insensitively against the existing
            // code file names. Once Class101 is found taken it stops and returns NewClass, which
            // is not itself checked against existing names.
            int count = 1;
            while (true)
            {
                string codeFileName = ClassString + count.ToString(CultureInfo.InvariantCulture);
                if (!ControlConfiguration.CodeFiles.Any(e => String.Compare(e.CodeFileName, codeFileName, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return codeFileName;
                }
                if (count > 100)
                    break;
                count++;
            }
            return "NewClass";
        }

        ///<summary>Returns a file name that can be used that does not already exist</summary>
        private string GetSafeTemplateFileName()
        {
            // Same search over Templates, from Template1 to Template101. If all of those are taken
            // it returns the bare prefix Template.
            int count = 1;
            while (true)
            {
                string templateFileName = TemplateString + count.ToString(CultureInfo.InvariantCulture);
                if (!ControlConfiguration.Templates.Any(e => String.Compare(e.CodeFileName, templateFileName, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return templateFileName;
                }
                if (count > 100)
                    break;
                count++;
            }
            return TemplateString;
        }

        private ICommand m_removeCommand;
        public ICommand RemoveItemCommand
        {
            get
            {
                // The command passes its parameter to RemoveItem, which may be null. The command
                // can always execute.
                return m_removeCommand ??
                       (m_removeCommand = new RelayCommand(RemoveItem, b => true));
            }
        }

        /// <summary>
        /// With a null argument the target is the first selected item, searched in this order: code
        /// files, references, resources, templates. Nothing happens if no item is found or the user
        /// answers No.
        /// </summary>
        private void RemoveItem(object item)
        {
            if (item == null)
                item = ControlConfiguration.CodeFiles.FirstOrDefault(e => e.IsSelected);

            if (item == null)
                item = ControlConfiguration.References.FirstOrDefault(e => e.IsSelected);

            if (item == null)
                item = ControlConfiguration.Resources.FirstOrDefault(e => e.IsSelected);

            if (item == null)
                item = ControlConfiguration.Templates.FirstOrDefault(e => e.IsSelected);

            // Set only when a removal affects compiled output, meaning a non-template code file, a
            // reference or a resource.
            bool requeue = false;

            if (item is CodeFile)
            {
                CodeFile codeFile = item as CodeFile;
                if (MessageBox.Show($"Remove File {codeFile.CodeFileName}?", "Remove?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Templates are only taken out of the list. They were never in the editor
                    // project, and removing one does not trigger a compile.
                    if (codeFile.IsTemplate)
                    {
                        ControlConfiguration.Templates.Remove(codeFile);
                    }
                    else
                    {
                        ControlConfiguration.CodeFiles.Remove(codeFile);
                        // The editor project tracks sources by file name, so the same name is used
                        // to drop the deleted class from IntelliSense.
                        m_editorProject.SourceFiles.Remove(codeFile.CodeFileName);
                        requeue = true;
                    }
                }
            }
            else if (item is AssemblyFile)
            {
                AssemblyFile assemblyFace = item as AssemblyFile;
                if (MessageBox.Show($"Remove file {assemblyFace.AssemblyNameString}?", "Remove?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // An AssemblyFile counts as a reference if References contains it. Otherwise
                    // it is treated as a resource.
                    if (ControlConfiguration.References.Contains(assemblyFace))
                    {
                        ControlConfiguration.References.Remove(assemblyFace);
                        // Editor references are matched on the simple assembly name, so every
                        // editor reference with that name is removed, whatever its version.
                        m_editorProject.AssemblyReferences.Remove(e => e.Assembly.Name == assemblyFace.AssemblyName.Name);
                    }
                    else
                        ControlConfiguration.Resources.Remove(assemblyFace);

                    requeue = true;
                }
            }

            if (requeue)
            {
                // After a removal, the first ordinary user file (not service, entity, internal or
                // transient) is marked selected. Nothing is selected if there is no such file.
                var codeFileToSelect = ControlConfiguration.CodeFiles.FirstOrDefault(e => !e.IsServiceCode && !e.IsEntity && !e.IsInternal && !e.IsTransient);

                if (codeFileToSelect != null)
                    codeFileToSelect.IsSelected = true;

                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
            }
        }

        private RelayCommand m_renameCommand;
        public ICommand RenameItemCommand
        {
            get
            {
                // The command parameter goes straight to RenameItem, which ignores anything that
                // is not a CodeFile.
                return m_renameCommand ??
                       (m_renameCommand = new RelayCommand(RenameItem, o => true));
            }
        }

        /// <summary>
        /// Nothing changes if the dialog is cancelled or the new name is blank. Templates are only
        /// renamed; code files are also moved to the new name in the editor project and recompiled.
        /// </summary>
        private void RenameItem(object input)
        {
            CodeFile item = input as CodeFile;
            if (item != null)
            {
                RenameDialog dialog = new RenameDialog();
                dialog.Owner = ParentWindow;
                bool? res = dialog.ShowDialog();
                if (res.HasValue && res.Value && !string.IsNullOrWhiteSpace(dialog.ReplacementName))
                {
                    // The old name is kept because the editor project is keyed by name. The old
                    // entry is removed, then the code is queued again under the new name.
                    var oldName = item.CodeFileName;
                    item.CodeFileName = dialog.ReplacementName;
                    if (!item.IsTemplate)
                    {
                        m_editorProject.SourceFiles.Remove(oldName);

                        m_editorProject.SourceFiles.QueueCode(m_editorLanguage, item.CodeFileName, item.Code);

                        ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
                    }
                }
            }
        }

        private RelayCommand m_addLocalReferenceCommand;
        public ICommand AddLocalReferenceCommand
        {
            get
            {
                return m_addLocalReferenceCommand ??
                (m_addLocalReferenceCommand = new RelayCommand(o => AddLocalReference(), x => true));
            }
        }

        /// <summary>
        /// This is async void so it can await the channel save. All exceptions are caught inside,
        /// because an async void method has no caller that could observe them.
        /// </summary>
        public async void AddLocalReference()
        {
            try
            {
                var proxy = ServiceProvider.GetInstance<IProxyHost>();
                var dlg = new AddReference(
                        ControlConfiguration.References.ToList(),
                        DeviceUIParams.DeviceKey);

                if (dlg.ShowDialog() != true)
                    return;

                // If the dialog returns the same references in the same order, nothing has
                // changed, and no import or compile is done.
                if (ControlConfiguration.References.SequenceEqual(dlg.ReferencedAssemblies))
                    return;

                // Only assemblies that are not from the GAC, not Alrora DLLs and not devices go
                // through the import step. If the user cancels the import dialog, the references
                // are left unchanged.
                var resolvableAssemblies = dlg.ReferencedAssemblies.Where(r => !r.IsGac && !AssemblyResolver.IsAlroraAssembly(r) && !r.IsDevice).ToList();

                AssemblyImporter importInfo = null;
                if (resolvableAssemblies.Any())
                {
                    // The importer receives the channel's device definitions from the server. Its
                    // dialog is shown only when there is something to import, and cancelling it
                    // returns before References is touched.
                    importInfo = new AssemblyImporter(DeviceUIParams, resolvableAssemblies, proxy.GetDeviceDefinitions(DeviceUIParams.DeviceKey), true, false);
                    if (importInfo.ImportAssemblies.Count > 0 && importInfo.ShowDialog() != true)
                        return;
                }

                //Add the assemblies we've resolved
                ControlConfiguration.References.Remove(e => string.IsNullOrEmpty(e.ServiceReferenceUrl));
                // All references without a service URL were removed just above and the dialog's
                // full list is added here. Service references survive, and the rest are replaced
                // wholesale.
                ControlConfiguration.References.AddRange(dlg.ReferencedAssemblies);

                // An import flagged for reboot saves the channel first. If a WPF application is
                // running, the method then sets restart parameters, closes the main window and
                // returns, skipping the caching and compile below.
                if (importInfo != null && importInfo.ImportAssemblies.Any(a => a.Reboot))
                {
                    await DeviceUIParams.OwnerChannel.SaveChannelAsync(true);

                    // if we've gotta restart, set the restart params and close down the wpf app
                    // we're not doing any SQL inserts/updates so this is safe
                    if (importInfo.ImportAssemblies.Any(a => a.Reboot))
                    {
                        DeviceUIParams.SetRestartParameters(true, false, null);
                        if (System.Windows.Application.Current != null)
                        {
                            System.Windows.Application.Current.MainWindow.Close();
                            return;
                        }
                    }
                }

                // The final reference list is cached by the resolver and reloaded into the editor
                // project. Each reference's compressed bytes are then set to null before a compile
                // is queued.
                AssemblyResolver.Instance.CacheAssemblies(ControlConfiguration.References);

                AddReferencesToResolver();
                ControlConfiguration.References.ForEach(e => e.CompressedFileBytes = null);
                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
            }
            catch (Exception ex)
            {
                MessageDialog.Show(string.Format("An error occurred when adding ControlConfiguration.References:\n\n{0}", ex.GetExceptionChain()), "ControlConfiguration.References Error", true, MessageDialogStyle.Ok);
            }
        }

        private RelayCommand m_addServiceReferenceCommand;
        public ICommand AddServiceReferenceCommand
        {
            get
            {
                return m_addServiceReferenceCommand ??
                (m_addServiceReferenceCommand = new RelayCommand(o => AddServiceReference(null), x => true));
            }
        }

        /// <summary>
        /// Create a reference to a details service, get the exe content and update the state of the config object
        /// </summary>
        public void AddServiceReference(CodeFile refToRefresh)
        {
            // With refToRefresh null, a new service code file is created. Otherwise the given
            // file's code and URI are replaced. Cancelling the dialog changes nothing.
            var serviceReferenceDialog = new AddServiceReference(ControlConfiguration.References, this.CodeLanguage) { Owner = ParentWindow };
            AddServiceReferenceVm vm = (AddServiceReferenceVm)serviceReferenceDialog.DataContext;

            vm.ServiceToRefresh = refToRefresh;

            if (serviceReferenceDialog.ShowDialog().GetValueOrDefault())
            {
                //add a factory class to the code to instantiate and close this thing

                //skip past the "public interface " declaration to find the interface name
                int idxOfInterface = vm.ServiceReferenceCode.IndexOf("public interface ", 0, StringComparison.InvariantCultureIgnoreCase);
                // The interface name is the text between "public interface " and the next space,
                // with line breaks stripped. For example, "public interface IOrders : ..." gives
                // IOrders. The search ignores case, so VB's "Public Interface" also matches.
                idxOfInterface += "public interface ".Length;

                int idxOfSpace = vm.ServiceReferenceCode.IndexOf(" ", idxOfInterface, StringComparison.Ordinal);
                string interfaceName = vm.ServiceReferenceCode.Substring(idxOfInterface, idxOfSpace - idxOfInterface).Replace("\r\n", "");

                string amendedCode;
                try
                {
                    // The binding follows the URI scheme: https gives WSHttpBinding, net.tcp gives
                    // NetTcpBinding and net.pipe gives NetNamedPipeBinding. Anything else, such as
                    // plain http, gives BasicHttpBinding.
                    var uri = new Uri(vm.ServiceUri);
                    string bindingType;
                    switch (uri.Scheme.ToLowerInvariant())
                    {
                        case "https":
                            bindingType = "WSHttpBinding";
                            break;
                        case "net.tcp":
                            bindingType = "NetTcpBinding";
                            break;
                        case "net.pipe":
                            bindingType = "NetNamedPipeBinding";
                            break;
                        default:
                            bindingType = "BasicHttpBinding";
                            break;
                    }
                    if (this.CodeLanguage == Language.CSharp)
                    {
                        // The generated factory keeps one static ChannelFactory for the interface
                        // and binding, creates a channel from it on each CreateService call, and
                        // has CloseService close it and clear it while ignoring errors.
                        string code = String.Format("public class {0}Factory\r\n{{\r\n  private static ChannelFactory<{0}> m_Factory;  \r\n\tpublic static {0} CreateService()\r\n\t{{\r\n    if(m_Factory == null)\r\n    {{\r\n\t\t  var binding = new {1}();\r\n      var endpoint = new EndpointAddress(\"{2}\");\r\n      m_Factory = new ChannelFactory<{0}>(binding, endpoint);\r\n    }}\r\n    return m_Factory.CreateChannel();\r\n\t}}\r\n\r\n  public static void CloseService()\r\n  {{\r\n    try\r\n    {{\r\n      if(m_Factory != null)\r\n      {{\r\n        m_Factory.Close();\r\n        m_Factory = null;\r\n      }}\r\n    }}\r\n    catch {{ /* ignore */ }}\r\n  }}\r\n}}", interfaceName, bindingType, vm.ServiceUri);

                        // The proxy code is wrapped in a region headed by a System.ServiceModel
                        // using, and the factory class is appended after the region.
                        amendedCode = String.Format("#region Auto-Generated References\n\nusing System.ServiceModel;\n\n{0}\n\n#endregion\n\n{1}",
                            vm.ServiceReferenceCode, code);
                    }
                    else
                    {
                        string code = String.Format("Public Class {0}Factory\r\n  Private Shared m_Factory As ChannelFactory(Of {0})\r\n\tPublic Shared Function CreateService() As {0}\r\n    If (m_Factory Is Nothing) Then\r\n\t\t  Dim binding As New {1}()\r\n      Dim endpoint As New EndpointAddress(\"{2}\")\r\n      m_Factory = New ChannelFactory(Of {0})(binding, endpoint)\r\n    End If\r\n    Return m_Factory.CreateChannel()\r\n\tEnd Function\r\n\r\n  Public Shared Sub CloseService()\r\n    Try\r\n      If (m_Factory IsNot Nothing) Then\r\n        m_Factory.Close()\r\n        m_Factory = Nothing\r\n      End If\r\n    Catch\r\n    End Try\r\n  End Sub\r\nEnd Class", interfaceName, bindingType, vm.ServiceUri);
                        // VB allows Imports only after the Option statements, so the import is
                        // inserted right after "Option Explicit On". If that text is missing or
                        // starts the file, the proxy code is used as is, without the factory
                        // class.
                        amendedCode = vm.ServiceReferenceCode;

                        // VB Only has namespace import directives/statements at the top of the file
                        var idx = amendedCode.IndexOf("Option Explicit On", StringComparison.Ordinal);

                        if (idx > 0)
                        {
                            var directives = amendedCode.Insert(idx + "Option Explicit On".Length, "\nImports System.ServiceModel\n");

                            amendedCode = String.Format("#Region \"Auto-Generated References\"\n\n{0}\n\n#End Region\n\n{1}",
                            directives, code);
                        }
                    }

                }
                catch
                {
                    // If the URI cannot be parsed or formatting throws, the raw proxy code is
                    // stored without a factory class.
                    amendedCode = vm.ServiceReferenceCode;
                }

                // add or refresh the code file
                if (refToRefresh == null)
                {
                    // add the code file to the config
                    var fileCode = new CodeFile { Code = amendedCode, CodeFileName = vm.ReferenceName, IsServiceCode = true, ServiceUri = vm.ServiceUri };

                    // The new service file takes the reference name from the dialog and is flagged
                    // IsServiceCode, which keeps it out of SearchSource.
                    ControlConfiguration.CodeFiles.Add(fileCode);

                    m_editorProject.SourceFiles.QueueCode(m_editorLanguage, fileCode.CodeFileName, fileCode.Code);
                }
                else
                {
                    // A refreshed file keeps its name. Only its code and service URI change here.
                    refToRefresh.Code = amendedCode;
                    refToRefresh.ServiceUri = vm.ServiceUri;
                }

                // see if we need to add a reference to the WCF service libraries
                var hasAssembliesBeenAdded = false;

                // The full names of the System.ServiceModel and System.Runtime.Serialization
                // assemblies are read from known types. The GAC references added therefore match
                // the framework the editor itself runs on.
                var sysSeviceModelLibraryName = typeof(BasicHttpBinding).Assembly.FullName;
                if (!ControlConfiguration.References.Any(e => e.AssemblyNameString == sysSeviceModelLibraryName))
                {
                    ControlConfiguration.References.Add(new AssemblyFile { Include = true, AssemblyNameString = sysSeviceModelLibraryName, IsGac = true });
                    hasAssembliesBeenAdded = true;
                }

                var dataContractLibraryName = typeof(DataContractAttribute).Assembly.FullName;
                if (!ControlConfiguration.References.Any(e => e.AssemblyNameString == dataContractLibraryName))
                {
                    ControlConfiguration.References.Add(new AssemblyFile { Include = true, AssemblyNameString = dataContractLibraryName, IsGac = true });
                    hasAssembliesBeenAdded = true;
                }

                // Editor references are rebuilt only when a reference was actually added. The
                // compile is requested either way.
                if (hasAssembliesBeenAdded)
                {
                    this.AddReferencesToResolver();
                }
                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);

            }
        }

        private RelayCommand m_UpdateServiceReferenceCommand;
        public ICommand UpdateServiceReferenceCommand
        {
            // The command parameter is cast directly to CodeFile, so another type throws. A null
            // parameter makes AddServiceReference create a new service reference instead.
            get { return m_UpdateServiceReferenceCommand ?? (m_UpdateServiceReferenceCommand = new RelayCommand(o => AddServiceReference((CodeFile)o), x => true)); }
        }

        private RelayCommand m_AddDBConnectionCommand;
        public ICommand AddDBConnectionCommand
        {
            get
            {
                return m_AddDBConnectionCommand ??
                       (m_AddDBConnectionCommand = new RelayCommand(o => AddDBConnection(null), x => true));
            }
        }
        /// <summary>
        /// Adds or refreshes Entity Framework code. For a new connection the user picks provider,
        /// connection string and model name; a refresh reuses the values stored on the entity file.
        /// The EDMX is then fetched from the server and tables are chosen. Function imports are
        /// added, the metadata parts are stored as resources, and model and factory code files are
        /// generated.
        /// </summary>
        private void AddDBConnection(CodeFile refToRefresh)
        {
            try
            {
                string defaultConnection, defaultProvider;
                {
                    // The last used connection string and provider prefill the dialog. Without
                    // them, a built-in default connection string and System.Data.SqlClient are
                    // offered.
                    defaultConnection = !string.IsNullOrEmpty(ControlConfiguration.LastConnectionString) ? ControlConfiguration.LastConnectionString : "Data Source=.\\SqlExpress;Initial Catalog=Alrora;Integrated Security=true;";
                    defaultProvider = string.IsNullOrEmpty(ControlConfiguration.LastProvider) ? "System.Data.SqlClient" : ControlConfiguration.LastProvider;
                }

                GenericConnectionStringDialog connectionStringDialog = null;
                if (refToRefresh == null)
                {
                    connectionStringDialog = new GenericConnectionStringDialog(DeviceUIParams) { WindowStartupLocation = WindowStartupLocation.CenterOwner };

                    WPFHelpers.SetWindowOwner(connectionStringDialog, null);
                    connectionStringDialog.DatabaseConnectionControl.SetConnectionString(defaultProvider, defaultConnection);
                    if (connectionStringDialog.ShowDialog() != true)
                        return;

                    // Repeats until the model name does not clash with an existing entity file
                    // named name plus Model, or a non-entity file named name plus ContextFactory,
                    // or until the user agrees to overwrite. On No, a fresh dialog opens prefilled
                    // with the last connection string and provider.
                    while (true)
                    {
                        var hasModels =
                            ControlConfiguration.CodeFiles.Where(e => e.IsEntity)
                                .Any(
                                    e =>
                                        string.CompareOrdinal(e.CodeFileName, connectionStringDialog.ModelName + "Model") ==
                                        0);

                        var hasContextFactories =
                            ControlConfiguration.CodeFiles.Where(e => !e.IsEntity)
                                .Any(
                                    e =>
                                        string.CompareOrdinal(e.CodeFileName,
                                            connectionStringDialog.ModelName + "ContextFactory") == 0);

                        var hasFiles = hasModels || hasContextFactories;

                        if (!hasFiles ||
                            MessageBox.Show(
                                "Code files with the same database name already exist. Continuing will overwrite existing model and factory class files. Continue?",
                                "Overwrite?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) ==
                            MessageBoxResult.Yes)
                        {
                            break;
                        }
                        var x = connectionStringDialog.DatabaseConnectionControl.ConnectionString;
                        var y = connectionStringDialog.DatabaseConnectionControl.SelectedProvider;

                        connectionStringDialog = new GenericConnectionStringDialog(DeviceUIParams) { WindowStartupLocation = WindowStartupLocation.CenterOwner };

                        connectionStringDialog.DatabaseConnectionControl.SetConnectionString(y, x);
                        WPFHelpers.SetWindowOwner(connectionStringDialog, null);

                        if (connectionStringDialog.ShowDialog() != true)
                            return;
                    }

                    // Only a new connection updates the remembered defaults. A refresh leaves them
                    // alone.
                    ControlConfiguration.LastConnectionString = connectionStringDialog.DatabaseConnectionControl.ConnectionString;
                    ControlConfiguration.LastProvider = connectionStringDialog.DatabaseConnectionControl.SelectedProvider;
                }
                else
                {
                    connectionStringDialog = null;
                }

                // get the edmx
                Mouse.OverrideCursor = Cursors.Wait;

                // Each framework assembly needed by generated EF code is added, if missing, both
                // to the configuration and straight to the editor project, without rebuilding all
                // editor references.
                var systemRuntimeLibraryName = typeof(DataMemberAttribute).Assembly.FullName;
                if (!ControlConfiguration.References.Any(e => e.AssemblyNameString == systemRuntimeLibraryName))
                {
                    ControlConfiguration.References.Add(new AssemblyFile { Include = true, AssemblyNameString = systemRuntimeLibraryName, IsGac = true });
                    m_editorProject.AssemblyReferences.Add(systemRuntimeLibraryName);
                }

                var systemDataLibraryName = typeof(IDbConnection).Assembly.FullName;
                if (!ControlConfiguration.References.Any(e => e.AssemblyNameString == systemDataLibraryName))
                {
                    ControlConfiguration.References.Add(new AssemblyFile { Include = true, AssemblyNameString = systemDataLibraryName, IsGac = true });
                    m_editorProject.AssemblyReferences.Add(systemDataLibraryName);
                }

                var systemEntityFrameworkLibraryName = typeof(System.Data.Entity.Core.Objects.DataClasses.EntityObject).Assembly.FullName;
                if (!ControlConfiguration.References.Any(e => e.AssemblyNameString == systemEntityFrameworkLibraryName))
                {
                    ControlConfiguration.References.Add(new AssemblyFile { Include = true, AssemblyNameString = systemEntityFrameworkLibraryName, IsGac = true });
                    m_editorProject.AssemblyReferences.Add(systemEntityFrameworkLibraryName);
                }

                // Make sure we check if defaults were passed in
                string connectionString;
                string provider;
                string modelName;

                if (refToRefresh == null && connectionStringDialog != null)
                {
                    connectionString = connectionStringDialog.DatabaseConnectionControl.ConnectionString;
                    provider = connectionStringDialog.DatabaseConnectionControl.SelectedProvider;
                    modelName = connectionStringDialog.ModelName;
                }
                else
                {
                    // On refresh, the model name is the entity file name with "Model" removed. For
                    // example, SalesModel gives Sales.
                    connectionString = refToRefresh.ConnectionString;
                    provider = refToRefresh.Provider;
                    modelName = refToRefresh.CodeFileName.Replace("Model", "");
                }
                // A blank model name falls back to DatabaseEntities, which then prefixes every
                // generated file and resource name.
                if (string.IsNullOrWhiteSpace(modelName))
                {
                    modelName = "DatabaseEntities";
                }

                // The proxy is checked for null here and nowhere else in this method, so a missing
                // proxy fails with a clear message through the catch below.
                var proxy = ServiceProvider.GetInstance<IProxyHost>();
                if (proxy == null)
                    throw new Exception("Unable to find dependency IProxyHost");

                // The first request passes no filters. The table picker therefore gets the full
                // EDMX to choose from, with any saved filters preselected on refresh.
                var codeFileEdmxString = proxy.GetDatabaseEDMX(this.DeviceUIParams, provider, connectionString, modelName, null);

                //keep reference to selected items, if possible and remove any "new" selections
                var selectedFilters = refToRefresh?.EfFilters;

                // The wait cursor is cleared while the table picker is open and restored
                // afterwards. A null result means the user cancelled, and the method returns with
                // nothing changed.
                Mouse.OverrideCursor = null;
                selectedFilters = UiMethods.SelectTables(codeFileEdmxString, selectedFilters);
                Mouse.OverrideCursor = Cursors.Wait;

                if (selectedFilters == null)
                    return;

                // A non-empty selection fetches the EDMX again, limited to those filters. An empty
                // selection keeps the unfiltered EDMX from the first request.
                if (selectedFilters.Count > 0)
                {
                    codeFileEdmxString = proxy.GetDatabaseEDMX(this.DeviceUIParams, provider, connectionString, modelName, selectedFilters);
                }

                // read  the csdl, ssdl and msl to proper streams for safe keeping
                XDocument xEdmx = XDocument.Parse(codeFileEdmxString);
                // The EDMX is split into its conceptual (CSDL), storage (SSDL) and mapping (MSL)
                // parts. These are edited and stored separately below.
                var csdlPart = Alrora.EdmGenerator.EdmGenerator.GetCsdlFromEdmx(xEdmx);
                var ssdlPart = Alrora.EdmGenerator.EdmGenerator.GetSsdlFromEdmx(xEdmx);
                var mslPart = Alrora.EdmGenerator.EdmGenerator.GetMslFromEdmx(xEdmx);

                // do we need to insert functionimport elements?
                // loop through all the stored procedures (if any)
                var uniqueFilters = selectedFilters.Where(x => x.IsStoredProcedure && x.IsChecked && x.IsComposable == false).ToList();
                // Each checked, non-composable stored procedure gets a FunctionImport in the first
                // child of the conceptual part and a FunctionImportMapping in the first child of
                // the mapping part. Each reuses that element's default namespace, and the
                // ReturnType is omitted when the function has no return parameter.
                if (uniqueFilters.Count > 0)
                {
                    var rootEl = csdlPart.Elements().First();
                    var rootNs = rootEl.GetDefaultNamespace();

                    var mappingEl = mslPart.Elements().First();
                    var mappingNs = mappingEl.GetDefaultNamespace();
                    foreach (var f in uniqueFilters.Where(x => x.IsChecked))
                    {
                        // start with CSDL - insert functionimport stuff into the edmx csdl conceptual part
                        var functionEl = new XElement(rootNs + "FunctionImport",
                            new XAttribute("Name", f.Name),
                            (f.EdmFunction.ReturnParameterIsNull ? null : new XAttribute("ReturnType", "Collection(" + f.EdmFunction.BaseTypeName + ")")));
                        foreach (var p in f.EdmFunction.Parameters)
                        {
                            functionEl.Add(new XElement(rootNs + "Parameter",
                                new XAttribute("Name", p.Name),
                                new XAttribute("Mode", p.Mode),
                                new XAttribute("Type", p.BaseTypeName)));
                        }

                        rootEl.Add(functionEl);

                        // now do the msl mapping part of the edmx

                        mappingEl.Add(new XElement(mappingNs + "FunctionImportMapping",
                            new XAttribute("FunctionImportName", f.EdmFunction.Name),
                            new XAttribute("FunctionName", (f.EdmFunction.NamespaceName + "." + f.Name))));
                    }

                    // then create a new edmx string with the modifications
                    codeFileEdmxString = Alrora.EdmGenerator.EdmGenerator.ToEdmx(csdlPart.ToString(), ssdlPart.ToString(), mslPart.ToString());
                }

                // overwrite out resources if any exist already
                var co =
                    ControlConfiguration.Resources.FirstOrDefault(
                        e => e.AssemblyNameString == modelName + "Context.csdl");
                if (co != null)
                {
                    ControlConfiguration.Resources.Remove(co);
                }
                var s =
                    ControlConfiguration.Resources.FirstOrDefault(
                        e => e.AssemblyNameString == modelName + "Context.ssdl");
                if (s != null)
                {
                    ControlConfiguration.Resources.Remove(s);
                }
                var m =
                    ControlConfiguration.Resources.FirstOrDefault(
                        e => e.AssemblyNameString == modelName + "Context.msl");
                if (m != null)
                {
                    ControlConfiguration.Resources.Remove(m);
                }

                // add the references to the resources
                ControlConfiguration.Resources.Add(new AssemblyFile(modelName + "Context.csdl", Encoding.UTF8.GetBytes(csdlPart.ToString())));
                ControlConfiguration.Resources.Add(new AssemblyFile(modelName + "Context.ssdl", Encoding.UTF8.GetBytes(ssdlPart.ToString())));
                ControlConfiguration.Resources.Add(new AssemblyFile(modelName + "Context.msl", Encoding.UTF8.GetBytes(mslPart.ToString())));

                // get the ef code needed - compile the code and create the xxxContext.cs code
                var amendedCode = Alrora.EdmGenerator.EdmGenerator.CodeGen(codeFileEdmxString, (CodeLanguage == Language.CSharp));
                string toReplace = modelName + "Context_";
                // The generated context class is named model plus "Context_" followed by a
                // 32-character suffix. That suffix is read and the class is renamed to model plus
                // Context, as is its constructor in C#. For example, model Sales ends up with
                // class SalesContext, which is the name the factory code uses.
                int contextLocation = amendedCode.IndexOf(toReplace, StringComparison.Ordinal);
                if (contextLocation >= 0)
                {
                    var hashCode = amendedCode.Substring(contextLocation + toReplace.Length, 32);
                    if (CodeLanguage == Language.CSharp)
                    {
                        amendedCode = amendedCode.Replace("public partial class " + toReplace + hashCode, "public partial class " + modelName + "Context");
                        amendedCode = amendedCode.Replace("public " + toReplace + hashCode + "(", "public " + modelName + "Context(");
                    }
                    else
                    {
                        amendedCode = amendedCode.Replace("Public Partial Class " + toReplace + hashCode, "Public Partial Class " + modelName + "Context");
                    }
                }

                // now inject a context factory with some needed DB stuff (connection string etc...) so
                // one won't have to manually instantiate the context..

                string factorycode;
                // The factory builds an EntityConnectionStringBuilder whose metadata points at the
                // three embedded resources of the compiled assembly, with the provider and
                // connection string written in as literals. The C# version uses a verbatim string
                // for the connection string.
                if (CodeLanguage == Language.CSharp)
                {
                    factorycode = string.Format("using {3};\r\n\r\nnamespace Alrora.Device\r\n{{\r\n  public class {0}Factory\r\n  {{\r\n    public static {0} CreateContext()\r\n    {{\r\n\t    var cn = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder\r\n\t    {{\r\n\t\t      Metadata = string.Format(\"res://{{0}}/{0}.csdl|res://{{0}}/{0}.ssdl|res://{{0}}/{0}.msl\", typeof({0}).Assembly.FullName),\r\n\t\t      Provider = \"{1}\",\r\n\t\t      ProviderConnectionString = @\"{2}\",\r\n\t    }}.ConnectionString;\r\n\t\t\t\t\t\r\n\t    return new {0}(cn);\r\n    }}\r\n  }}\r\n}}",
                        modelName + "Context", provider, connectionString, modelName + "Model");
                }
                else
                {
                    factorycode =
                        string.Format(
                            "Imports {3}\r\n\r\nNamespace Alrora.Device\r\n  Public Class {0}Factory\r\n    Public Shared Function CreateContext() As {0}\r\n\t\t\tDim cn As New System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder() With _\r\n\t\t\t{{\r\n\t\t      .Metadata = string.Format(\"res://{{0}}/{0}.csdl|res://{{0}}/{0}.ssdl|res://{{0}}/{0}.msl\", GetType({0}).Assembly.FullName), _\r\n\t\t      .Provider = \"{1}\", _\r\n\t\t      .ProviderConnectionString = \"{2}\"\r\n\t\t\t}}\r\n\t\t\t\t\t\r\n\t\t\tReturn New {0}(cn.ConnectionString)\r\n\t\tEnd Function\r\n  End Class\r\nEnd Namespace", modelName + "Context", provider, connectionString, modelName + "Model");
                }

                // Any earlier model plus Factory file is removed, ignoring case, before the new
                // one is added. The same is done for the model plus Model file just below.
                ControlConfiguration.CodeFiles.Remove(e => string.Compare(e.CodeFileName, modelName + "Factory", StringComparison.OrdinalIgnoreCase) == 0);

                var contextFactory = new CodeFile() { Code = factorycode, CodeFileName = modelName + "Factory" };

                ControlConfiguration.CodeFiles.Add(contextFactory);
                ControlConfiguration.CodeFiles.Remove(e => string.Compare(e.CodeFileName, modelName + "Model", StringComparison.OrdinalIgnoreCase) == 0);

                // store the code file details!
                var codeFileInfo = new CodeFile()
                {
                    Code = amendedCode,
                    CodeFileName = modelName + "Model",
                    IsEntity = true,
                    ConnectionString = connectionString,
                    Provider = provider,
                    EfFilters = selectedFilters
                };

                // The model file is queued to the editor project before it is added to the
                // configuration. The factory file added above is not queued here.
                m_editorProject.SourceFiles.QueueCode(m_editorLanguage, codeFileInfo.CodeFileName, codeFileInfo.Code);

                ControlConfiguration.CodeFiles.Add(codeFileInfo);

                // Every other code file is checked for an import of
                // System.Data.Entity.Core.Objects, and the primary file also for the model
                // namespace. A missing line is inserted just before the first "using System;", and
                // the file is skipped if that anchor is absent.
                foreach (var cf in ControlConfiguration.CodeFiles.Where(e => e.CodeFileName != codeFileInfo.CodeFileName))
                {
                    // need to add a using {ns};
                    if (CodeLanguage == Language.CSharp)
                    {
                        if (cf.Code.IndexOf("using System.Data.Entity.Core.Objects;", StringComparison.Ordinal) < 0)
                        {
                            int insertPoint = cf.Code.IndexOf("using System;", StringComparison.Ordinal);
                            if (insertPoint >= 0)
                            {
                                cf.Code = cf.Code.Insert(insertPoint, "using System.Data.Entity.Core.Objects;\r\n");
                                m_editorProject.SourceFiles.QueueCode(m_editorLanguage, codeFileInfo.CodeFileName, codeFileInfo.Code);
                            }
                        }

                        if (cf.IsPrimaryCode && cf.Code.IndexOf("using " + modelName + "Model;", StringComparison.Ordinal) < 0)
                        {
                            int insertPoint = cf.Code.IndexOf("using System;", StringComparison.Ordinal);
                            if (insertPoint >= 0)
                            {
                                cf.Code = cf.Code.Insert(insertPoint, "using " + modelName + "Model;\r\n");
                                m_editorProject.SourceFiles.QueueCode(m_editorLanguage, codeFileInfo.CodeFileName, codeFileInfo.Code);
                            }
                        }
                    }
                    else
                    {
                        // The VB branch matches Imports text ignoring case and uses the first
                        // "Imports System" as the insertion anchor, which can also match a longer
                        // Imports line.
                        if (cf.Code.IndexOf("Imports System.Data.Entity.Core.Objects", StringComparison.InvariantCultureIgnoreCase) < 0)
                        {
                            int insertPoint = cf.Code.IndexOf("Imports System", StringComparison.InvariantCultureIgnoreCase);
                            if (insertPoint >= 0)
                            {
                                cf.Code = cf.Code.Insert(insertPoint, "Imports System.Data.Entity.Core.Objects\r\n");
                                m_editorProject.SourceFiles.QueueCode(m_editorLanguage, codeFileInfo.CodeFileName, codeFileInfo.Code);
                            }
                        }

                        if (cf.IsPrimaryCode && cf.Code.IndexOf("Imports " + modelName + "Model", StringComparison.InvariantCultureIgnoreCase) < 0)
                        {
                            int insertPoint = cf.Code.IndexOf("Imports System", StringComparison.InvariantCultureIgnoreCase);
                            if (insertPoint >= 0)
                            {
                                cf.Code = cf.Code.Insert(insertPoint, "Imports " + modelName + "Model\r\n");
                                m_editorProject.SourceFiles.QueueCode(m_editorLanguage, codeFileInfo.CodeFileName, codeFileInfo.Code);
                            }
                        }
                    }
                }

                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
            }
            catch (Exception ex)
            {
                // The cursor is cleared before the error dialog appears. The finally block clears
                // it again on every path, including the early returns after cancelled dialogs.
                Mouse.OverrideCursor = null;


                MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Failed to retreive database entity information: {0}", ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private RelayCommand m_RefreshEntitiesCommand;
        public ICommand RefreshEntitiesCommand
        {
            get
            {
                return m_RefreshEntitiesCommand ?? (m_RefreshEntitiesCommand = new RelayCommand(RefreshEntities, x => true));
            }
        }

        /// <summary>
        /// Refreshing reuses AddDBConnection with the entity file, so the stored connection string,
        /// provider and filters stand in for the dialog. Non-CodeFile parameters are ignored.
        /// </summary>
        private void RefreshEntities(object item)
        {
            var codeFile = item as CodeFile;
            if (codeFile != null)
                AddDBConnection(codeFile);
        }

        /// <summary>
        /// Sends one file's current text to the editor project under its name, so IntelliSense
        /// reflects edits made outside the normal handlers.
        /// </summary>
        public void ReQueueCodeFile(CodeFile codeFile)
        {
            this.m_editorProject.SourceFiles.QueueCode(this.m_editorLanguage, codeFile.CodeFileName, codeFile.Code);
        }

        /// <summary>
        /// Only asks the configuration for a client-side compile. The editor project is not
        /// touched.
        /// </summary>
        public void Compile()
        {
            ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
        }

        /// <summary>
        /// Writes the selected resource to a temp file, opens it with its associated program and
        /// watches it. Each save offers to reload the bytes into the resource, recompile and mark
        /// the configuration dirty.
        /// </summary>
        public void EditResource()
        {
            try
            {
                // If no resource is selected, the method throws into its own catch, so the user
                // sees the failure dialog.
                AssemblyFile resource = ControlConfiguration.Resources.FirstOrDefault(e => e.IsSelected) ?? throw new Exception("No Selected Resource Found");

                var path = Path.GetTempPath();
                // The file name is a temp file name plus an underscore and the resource name. The
                // resource's extension therefore decides which program opens it.
                string fileName = Path.GetTempFileName() + "_" + resource.Name;
                File.WriteAllBytes(fileName, resource.GetFileBytes());

                bool hasFired = false;
                // The watcher reacts only to last-write changes of that exact file name in the
                // temp directory.
                var fileSystemWatcher = new FileSystemWatcher(path) { EnableRaisingEvents = true, NotifyFilter = NotifyFilters.LastWrite, Filter = Path.GetFileName(fileName) };
                // Change events are sent to the UI dispatcher. hasFired and the disabled watcher
                // stop a burst of events from one save from stacking several prompts, and both are
                // reset in finally so later saves are caught again.
                fileSystemWatcher.Changed += (s, ev) => Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (hasFired)
                        return;

                    hasFired = true;
                    try
                    {
                        fileSystemWatcher.EnableRaisingEvents = false;
                        var oldResource = resource;
                        var tempFilePath = fileName;
                        if (MessageDialog.Show("Resource updated, reload in Alrora?", "Reload?", false, "Yes", MessageDialogStyle.OkCancel) == true)
                        {
                            oldResource.SetFileBytes(File.ReadAllBytes(tempFilePath));
                            ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
                            ControlConfiguration.SetDirty();
                        }
                    }
                    finally
                    {
                        hasFired = false;
                        fileSystemWatcher.EnableRaisingEvents = true;
                    }
                }));

                // Starts the data file itself rather than a program. This relies on shell
                // execution to pick the program associated with the extension.
                Process process = new Process();
                process.StartInfo.FileName = fileName;

                process.Start();
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Update Failed", true, MessageDialogStyle.Ok, "Failed to edit/update the resource: {0}", ex);
            }

        }

        /// <summary>
        /// Runs after each compile. Every .out file in the compile directory is read, the last
        /// non-empty one read becomes OutFile, and any error text replaces OutFile instead.
        /// </summary>
        private void UpdateResolverAssemblies()
        {
            try
            {
                var bindingsFile = ControlConfiguration.DynamicClass;

                if (bindingsFile != null)
                {
                    var outFiles = System.IO.Directory.GetFiles(ControlConfiguration.DynamicClass.CompileDirectory, "*.out");

                    foreach (var outFile in outFiles)
                    {
                        var allLines = File.ReadAllText(outFile);
                        if (!string.IsNullOrEmpty(allLines))
                            OutFile = allLines;
                    }
                }
            }
            catch (Exception ex)
            {
                OutFile = ex.GetExceptionChain();
            }
        }

        private string m_outFile;
        /// <summary>
        /// Raises a notification only when the text changes, so re-reading the same output does not
        /// refresh bindings.
        /// </summary>
        public string OutFile
        {
            get
            {
                return m_outFile;
            }
            set
            {
                if (m_outFile != value)
                {
                    m_outFile = value;
                    RaisePropertyChanged("OutFile");
                }
            }
        }
        private Channel m_ownerChannel;
        /// <summary>
        /// Fetched from the server once by matching the device's owner channel key. Errors are
        /// swallowed and leave it null, so the next access tries again.
        /// </summary>
        public Channel OwnerChannel
        {
            get
            {
                if (m_ownerChannel == null)
                {
                    try
                    {
                        var channels = m_ProxyHost.GetServerChannels(DeviceUIParams);
                        m_ownerChannel = channels.FirstOrDefault(e => e.ChannelKey == DeviceUIParams.OwnerChannel.ChannelKey);
                    }
                    catch { }

                }
                return m_ownerChannel;
            }
        }

        private List<Alrora.Share.Entity.Device> m_devices;

        /// <summary>
        /// Clears the cache so the next Devices access rebuilds the list, and notifies bindings.
        /// </summary>
        public void RefreshDevices()
        {
            m_devices = null;
            RaisePropertyChanged("Devices");
        }

        /// <summary>
        /// Built lazily from channel devices that publish at least one event topic. A pseudo-device
        /// named Channel, keyed Guid.Empty, is put first, with before- and after-processing topics
        /// and stub handler code in the current language. Null while the owner channel cannot be
        /// loaded.
        /// </summary>
        public List<Alrora.Share.Entity.Device> Devices
        {
            get
            {
                if (OwnerChannel != null)
                {
                    if (m_devices == null)
                    {
                        m_devices = OwnerChannel.Devices.Where(e => e.EventTopics.Count > 0).ToList();

                        m_devices.Insert(0, new Alrora.Share.Entity.Device { Name = "Channel", DeviceKey = Guid.Empty, EventTopics = {new EventPublicationAttributeWrapper
                        {
                            Event = new EventPublicationAttribute("topic://MessageChannel/BeforeDeviceProcessMessage",
                            "Fired immediately before the message is processed by each device."),
                            OverrideCode = CodeLanguage == Language.CSharp ?
                            string.Format("[EventSubscription(\"{0}\")]\npublic void OnBeforeDeviceProcessed(object sender, ProcessingEventArgs e)\n{{\n\n}}\n", "topic://MessageChannel/BeforeDeviceProcessMessage") :
                            string.Format("<EventSubscription(\"{0}\")>\nPublic Sub OnBeforeDeviceProcessed(sender as Object, e as ProcessingEventArgs)\n\nEnd Sub\n", "topic://MessageChannel/BeforeDeviceProcessMessage")}, new EventPublicationAttributeWrapper
                        {
                            Event = new EventPublicationAttribute("topic://MessageChannel/AfterDeviceProcessMessage",
                                "Fired immediately after the message is processed by each device."),
                            OverrideCode = CodeLanguage == Language.CSharp ?
                            string.Format("[EventSubscription(\"{0}\")]\npublic void OnAfterDeviceProcessed(object sender, ProcessingEventArgs e)\n{{\n\n}}\n", "topic://MessageChannel/AfterDeviceProcessMessage") :
                            string.Format("<EventSubscription(\"{0}\")>\nPublic Sub OnAfterDeviceProcessed(sender as Object, e as ProcessingEventArgs)\n\nEnd Sub\n", "topic://MessageChannel/AfterDeviceProcessMessage")
                        } } });
                    }
                }

                return m_devices;
            }
        }

        /// <summary>
        /// Scans the channel's devices for their event topics and refreshes the UI.
        /// </summary>
        private void PerformEventPublicationScan()
        {
            // This runs on a background task, so every failure is only logged as a warning and
            // leaves the cached device list as it was.
            try
            {
                var proxy = ServiceProvider.GetInstance<IProxyHost>();
                if (proxy == null)
                    throw new Exception("Unable to find provider for IProxyHost.");

                var channels = proxy.GetServerChannels(this.DeviceUIParams);
                var currentChannel = channels.FirstOrDefault(e => e.ChannelKey == this.DeviceUIParams.OwnerChannel.ChannelKey);
                if (currentChannel == null)
                    throw new Exception(string.Format("Unable to find the channel with key {0}", this.DeviceUIParams.OwnerChannel.ChannelKey));

                // Only unpaused devices other than this one, with a definition and no topics found
                // yet, are scanned, so repeat scans skip devices already done.
                foreach (var device in currentChannel.Devices.Where(e => !e.IsPaused && e.EventTopics.Count == 0 && e.DeviceKey != this.DeviceUIParams.DeviceKey && e.DeviceDefinition != null))
                    device.FindDeviceEventTopics();

                // reload devices, which will also add the default "channel" device
                this.m_devices = null;
                // Clearing the cache and raising Devices makes bindings ask again. Devices then
                // rebuilds the list with the new topics and the Channel entry.
                this.RaisePropertyChanged("Devices");
            }
            catch (Exception ex)
            {
                LOG.WarnFormat(5367, "Failed during device event publication scan: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Gets the object for compiling liquid text templates
        /// </summary>
        private RazorTemplateEngine TemplateEngine
        {
            // Created on first use for the current language. The language-change handler sets it
            // to null so the next use builds one for the new language.
            get
            {
                if (m_templateEngine == null)
                {
                    // Set up the hosting environment for C#
                    RazorCodeLanguage language;
                    if (CodeLanguage == Language.CSharp)
                    {
                        language = new CSharpRazorCodeLanguage();
                    }
                    else
                    {
                        language = new VBRazorCodeLanguage();
                    }
                    m_templateEngine = new RazorTemplateEngine(new RazorEngineHost(language));
                }

                return m_templateEngine;
            }
        }

        /// <summary>
        /// Prepares the template engine after a chage in content.
        /// </summary>
        /// <param name="template"></param>
        public void ResetRazorParseResults(string template)
        {
            _templateDoc = null;
            // The cached parse is dropped so the next ParseTemplate parses the text again.
            _templateText = template;
        }

        /// <summary>
        /// Updated from the template text on each fresh parse. A failed parse may leave the
        /// previous value in place.
        /// </summary>
        public string ModelType { get; set; }

        /// <summary>
        /// Parses m_templateText to m_templateDoc
        /// </summary>
        /// <returns></returns>
        public ParserResults ParseTemplate()
        {
            // Returns null when no file is selected or the file's code is blank. The text that is
            // parsed is _templateText from ResetRazorParseResults, while CurrentCodeFile.Code only
            // decides whether parsing happens.
            var file = CurrentCodeFile;

            if (file == null) return null;

            if (string.IsNullOrWhiteSpace(CurrentCodeFile.Code)) return null;

            // A cached parse is returned as is. A parse that throws is logged and leaves the cache
            // null, so the next call tries again.
            if (_templateDoc == null)
            {
                try
                {
                    ModelType = Device.Razor.RazorUtilities.GetTemplateModelType(_templateText);
                    using (var content = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(_templateText))))
                    {
                        _templateDoc = TemplateEngine.ParseTemplate(content);
                    }
                }
                catch (Exception ex)
                {
                    LOG.WarnFormat(5399, ex.GetExceptionChain());
                }
            }

            return _templateDoc;
        }

        /// <summary>
        /// Returns the text of the file to parse
        /// </summary>
        public string TemplateText
        {
            get { return _templateText; }
        }

        /// <summary>
        /// Template state shared by TemplateEngine, ResetRazorParseResults, ParseTemplate and the
        /// CurrentCodeFile setter, followed by the search state.
        /// </summary>
        private RazorTemplateEngine m_templateEngine;
        private string _templateText;
        private ParserResults _templateDoc;
        private SafeObservable<SearchResult> m_SearchResults;
        private string m_SearchString;
        private RelayCommand m_SearchAll;

        /// <summary>
        /// Created on first access with this view model's dispatcher, so results added from
        /// SearchSource reach bound lists on the UI thread.
        /// </summary>
        public SafeObservable<SearchResult> SearchResults
        {
            get { return m_SearchResults ?? (m_SearchResults = new SafeObservable<SearchResult>(Dispatcher)); }
        }

        public string SearchText
        {
            get
            {
                return m_SearchString;
            }
            set
            {
                if (m_SearchString != value)
                {
                    m_SearchString = value;
                    RaisePropertyChanged("SearchText");
                }
            }
        }

        public ICommand SearchAllCommand
        {
            // Can execute only when the search text has non-whitespace content, so SearchSource
            // never searches for an empty string.
            get { return m_SearchAll ?? (m_SearchAll = new RelayCommand(o => SearchSource(SearchText), x => !string.IsNullOrWhiteSpace(SearchText))); }
        }

        private void SearchSource(string text)
        {
            try
            {
                SearchResults.Clear();

                var files = new List<CodeFile>(ControlConfiguration.CodeFiles.Where(e => !e.IsInternal && !e.IsServiceCode));
                files.AddRange(ControlConfiguration.Templates);

                foreach (var file in files)
                {
                    int line = 1;
                    foreach (var str in file.Code.Split(new[] { "\r\n" }, StringSplitOptions.None))
                    {
                        foreach (var idx in str.AllIndexesOf(text, StringComparison.InvariantCultureIgnoreCase))
                        {
                            SearchResults.Add(new SearchResult
                            {
                                CodeFileName = file.CodeFileName,
                                Context = str.Truncate(100, true),
                                Col = idx,
                                Line = line,
                                CodeFile = file,
                                SearchText = text
                            });
                        }
                        line++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error, such as a file with null code, stops the search and shows the error,
                // keeping the results found so far.
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Reads the compiler output files after each compile so OutFile shows the latest output.
        /// </summary>
        private void ControlConfiguration_CodeCompiled(object sender, DynamicClass dynamicClass)
        {
            UpdateResolverAssemblies();
        }

        private void ControlConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An edit to code requeues every non-template file into the editor project, if one
            // exists, and then recompiles.
            if (e.PropertyName == "Code")
            {
                if (m_editorProject != null)
                    m_Config.CodeFiles.Where(cf => !cf.IsTemplate).ForEach(cf => m_editorProject.SourceFiles.QueueCode(m_editorLanguage, cf.CodeFileName, cf.Code));

                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
            }

            // A language switch clears the Razor engine and editor language, rebuilds both for the
            // new language, notifies listeners and recompiles.
            if (e.PropertyName == "VisualBasic" || e.PropertyName == "CSharp")
            {
                Language l = e.PropertyName == "CSharp" ? Language.CSharp : Language.VisualBasic;

                CodeLanguage = l;

                m_templateEngine = null;
                // Setting the language to null forces InitializeEditorLangAndProj to build a new
                // language of the right kind instead of reusing the old one.
                m_editorLanguage = null;

                InitializeEditorLangAndProj(l);

                if (LanguageChanged != null)
                {
                    LanguageChanged(this, null);
                }

                ControlConfiguration.QueueCompileClientOnly(CodeLanguage);
            }
        }

        /// <summary>
        /// After a channel save, uploads the device's source references to the server, but only
        /// when their names or build stamps differ from the last upload. A null baseline always
        /// uploads.
        /// </summary>
        private void OwnerChannel_OnAfterChannelSaved(object sender, EventArgs e)
        {
            try
            {
                if (m_lastKnownReferences != null)
                {
                    var currentReferences = GetCurrentSourceReferences();
                    if (currentReferences.SequenceEqual(m_lastKnownReferences))
                        return;

                    m_lastKnownReferences = currentReferences;
                }

                // Each reference that resolves to a local path is packed into a new AssemblyFile.
                // References that do not resolve are left out of the upload without any warning.
                var sourceReferences = ControlConfiguration.References.Where(f => string.IsNullOrEmpty(f.DeviceDefinitionPluginClassName) && string.IsNullOrEmpty(f.ServiceReferenceUrl) && !f.IsGac).ToList();
                var assemblyFiles = new List<AssemblyFile>();
                foreach (var reference in sourceReferences)
                {
                    var path = AssemblyResolver.Instance.GetAssemblyPath(reference.AssemblyName);
                    if (!string.IsNullOrEmpty(path))
                    {
                        var assemblyFile = AssemblyFile.CreateFrom(path, true);
                        // Carries the plugin class name across, though the filter above only keeps
                        // references where it is empty.
                        assemblyFile.DeviceDefinitionPluginClassName = reference.DeviceDefinitionPluginClassName;
                        assemblyFiles.Add(assemblyFile);
                    }
                }

                m_ProxyHost.SaveDeviceAssemblyFiles(m_DeviceUIParams.DeviceKey, assemblyFiles);
            }
            catch (Exception ex)
            {
                // The error dialog is posted to the dispatcher instead of being shown inline. Only
                // the exception's message is shown, not its chain.
                Dispatcher.BeginInvoke(new Action(() => MessageDialog.Show(string.Format("Failed to update device references, unexpected behavior may occur: {0}", ex.Message), "Operation Failed", true, MessageDialogStyle.Ok)));
            }
        }

        /// <summary>
        /// Shared logger for every instance. Each call site passes its own numeric code.
        /// </summary>
        private static readonly ILogger LOG = Share.Logger.LogManager.GetLogger("WPFCustomCodeControlViewModel");
    }
}

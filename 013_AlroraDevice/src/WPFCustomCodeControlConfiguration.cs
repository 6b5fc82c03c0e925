/*
 * Keeps the saved settings of a custom-code device: language, build type, code files, templates,
 * assembly references, resources and the last data connection. It also turns edits to these
 * settings into change notifications on this object. Each collection is created on first read with
 * handlers that re-raise member and collection changes, skipping member changes whose args say
 * they do not make the channel dirty and single adds of transient references.
 * QueueCompileClientOnly debounces client builds: every call cancels the pending one, and one
 * second after the last call the non-template code files and resolvable references are compiled
 * into a fresh DynamicClass that replaces and disposes the previous build. After deserialization,
 * a configuration stored without a version has each reference's IsGac recomputed and its
 * compressed bytes cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Device
{
    [DataContract(IsReference = true)]
    public class WPFCustomCodeControlConfiguration : NotifyBase
    {
        /// <summary>
        /// Serialized with the rest of the settings, but its setter raises no change notification,
        /// unlike Language or BuildType.
        /// </summary>
        [DataMember]
        public DateTime HasBreakpointsStamp
        {
            get { return customCodeHasBreakPointsChanged; }
            set { customCodeHasBreakPointsChanged = value; }
        }
        private DateTime customCodeHasBreakPointsChanged;

        [DataMember]
        public Language Language
        {
            get { return customCodeLanguage; }
            set
            {
                // Comparing first means assigning the current language again raises nothing.
                if (customCodeLanguage != value)
                {
                    customCodeLanguage = value;

                    RaisePropertyChanged("Language");
                }
            }
        }
        private Language customCodeLanguage;

        [DataMember]
        public DateTime DebugExpiresOn
        {
            get { return customCodeDebugExpiresOn; }
            set
            {
                if (customCodeDebugExpiresOn != value)
                {
                    customCodeDebugExpiresOn = value;
                    RaisePropertyChanged("DebugExpiresOn");
                }
            }
        }
        private DateTime customCodeDebugExpiresOn;


        [DataMember]
        public BuildType BuildType
        {
            get { return buildType; }
            set
            {
                if (buildType != value)
                {
                    buildType = value;
                    RaisePropertyChanged("BuildType");
                }
            }
        }
        /// <summary>
        /// Release applies to objects made with new; the data-contract serializer does not run
        /// field initializers, so a deserialized object holds what the stream holds, or the enum's
        /// default if the member is absent.
        /// </summary>
        private BuildType buildType = BuildType.Release;

        [DataMember]
        public Tracker<CodeFile> CodeFiles
        {
            get
            {
                // Created on first read, with its handlers attached at that moment, so every
                // collection this getter hands out reports changes: a member's property change is
                // re-raised under that member's property name, and any add or remove raises
                // "CodeFiles".
                if (files == null)
                {
                    files = new Tracker<CodeFile>();
                    files.MemberPropertyChanged += PropogateChildPropertyChanged;
                    files.CollectionChanged += PropogateChildPropertyChanged;
                }
                return files;
            }
        }
        private Tracker<CodeFile> files;

        [DataMember]
        public ObservableCollection<AssemblyFile> References
        {
            get
            {
                if (references == null)
                {
                    references = new ObservableCollection<AssemblyFile>();
                    // Unlike resources, references ignore an add of a single transient entry (see
                    // InsureNonTransientReferenceMakesDirty).
                    references.CollectionChanged += InsureNonTransientReferenceMakesDirty;
                }
                return references;
            }
        }
        private ObservableCollection<AssemblyFile> references;

        /// <summary>
        /// Moves every reference whose PluginKey equals fromPluginKey to toPluginKey and repoints
        /// its assembly name at toAssemblyName; references without a key never match, and when none
        /// match nothing changes.
        /// </summary>
        public void UpdateReference(string toAssemblyName, Guid fromPluginKey, Guid toPluginKey)
        {
            foreach (var assemblyFile in References.Where(a => a.PluginKey == fromPluginKey))
            {
                assemblyFile.Update(new AssemblyName(toAssemblyName));
                assemblyFile.PluginKey = toPluginKey;
            }
        }

        /// <summary>
        /// Gives each reference to a device plug-in the plug-in class named for its plugin key.
        /// </summary>
        public void UpgradeInternalReferences(System.Collections.Generic.Dictionary<Guid, string> pluginClassNames)
        {
            // References with no key, or with a key missing from the dictionary, keep their
            // current class name.
            foreach (var assemblyFile in References.Where(a => a.PluginKey.HasValue && pluginClassNames.ContainsKey(a.PluginKey.Value)))
                assemblyFile.DeviceDefinitionPluginClassName = pluginClassNames[assemblyFile.PluginKey.Value];
        }

        /// <summary>
        /// Repoints each reference at the version of its assembly in the given list.
        /// </summary>
        public void UpdateInternalReferences(System.Collections.Generic.List<AssemblyName> references)
        {
            foreach (var assemblyFile in References)
            {
                // Matches on simple name only, ignoring case and version: a reference to "Foo.Bar"
                // takes the first list entry named "foo.bar"; a reference with no match is left as
                // it is.
                var reference = references.FirstOrDefault(r => string.Equals(r.Name, assemblyFile.AssemblyName.Name, StringComparison.OrdinalIgnoreCase));
                if (reference != null)
                    assemblyFile.Update(reference);
            }
        }

        [DataMember]
        public ObservableCollection<AssemblyFile> Resources
        {
            get
            {
                if (resources == null)
                {
                    resources = new ObservableCollection<AssemblyFile>();
                    // Every change to resources, whether add, remove or replace, raises
                    // "Resources"; there is no transient filter here.
                    resources.CollectionChanged += InsureNonTransientResourceMakesDirty;
                }
                return resources;
            }
        }
        private ObservableCollection<AssemblyFile> resources;

        [DataMember]
        public Tracker<CodeFile> Templates
        {
            get
            {
                if (templates == null)
                {
                    templates = new Tracker<CodeFile>();
                    // Templates get the same two handlers as code files, except that collection
                    // changes raise "Templates" instead of "CodeFiles".
                    templates.MemberPropertyChanged += InsureNonTransientTemplateMakesDirty;
                    templates.CollectionChanged += InsureNonTransientTemplateMakesDirty;
                }
                return templates;
            }
        }
        private Tracker<CodeFile> templates;

        [EncryptedAttribute]
        [DataMember]
        public string LastConnectionString
        {
            // The connection string and provider are plain stored values; their setters raise no
            // change notification.
            get { return lastConnectionString; }
            set
            {
                lastConnectionString = value;
            }
        }
        private string lastConnectionString;

        [DataMember]
        public string LastProvider
        {
            get { return lastProvider; }
            set
            {
                lastProvider = value;
            }
        }
        private string lastProvider;

        /// <summary>
        /// This can be used to help with upgrading devices if they are corrupted or malformed in
        /// some way.  It defaults to null, and if it is null on Deserialized, the upgrade logic
        /// below will be run.  This is left here for future-proofing.
        /// </summary>
        [DataMember]
        public string ConfigurationVersion
        {
            get { return configurationVersion; }
            set { configurationVersion = value; }
        }
        private string configurationVersion;

        /// <summary>
        /// Forces a dirty notification by raising a change for "Resources", even though no resource
        /// has changed.
        /// </summary>
        /// <summary>Sets the language the code files are edited and compiled in.</summary>
        public void ResetSyntaxEditorLanguage(Language language)
        {
            // Goes through the Language setter, so a notification is raised only when the language
            // actually differs.
            Language = language;
        }

        /// <summary>
        /// The pending one-second delay of the latest QueueCompileClientOnly call; each call
        /// replaces it, so only the newest delay can lead to a build.
        /// </summary>
        private System.Threading.CancellationTokenSource clientCompileDelay;

        /// <summary>The last client-side build of the code files (see QueueCompileClientOnly); null before the first one.</summary>
        public DynamicClass DynamicClass { get; private set; }

        /// <summary>The errors and warnings of the last build of the code files.</summary>
        public System.Collections.Generic.List<System.CodeDom.Compiler.CompilerError> CompileErrors { get; set; }

        /// <summary>Raised after each client-side build.</summary>
        public event CodeCompiledEventArgs CodeCompiled;

        /// <summary>Raised when a client-side build is about to start.</summary>
        public event EventHandler OnBeforeCodeCompiled;

        /// <summary>The folder the device's code is built in.</summary>
        public string CompileDirectory { get; set; }

        /// <summary>The compiler's error collection of the last build; empty before the first one.</summary>
        public System.CodeDom.Compiler.CompilerErrorCollection OriginalCompileErrors
        {
            get { return DynamicClass?.CompilerResults?.Errors ?? new System.CodeDom.Compiler.CompilerErrorCollection(); }
        }

        /// <summary>"n Errors" or "Compiled" for the last build.</summary>
        public string CompileStatus { get; private set; }

        /// <summary>
        /// Builds the code files and references here in the client, one second after the last
        /// call (a burst of edits gives one build), and raises CodeCompiled.
        /// </summary>
        public void QueueCompileClientOnly(Language language)
        {
            // Cancelling stops an older call's build only while its delay is still running; a
            // build that has already started runs to the end.
            if (clientCompileDelay != null) clientCompileDelay.Cancel();
            var delay = clientCompileDelay = new System.Threading.CancellationTokenSource();
            // Example: calls at 0 ms, 400 ms and 900 ms cancel the first two delays, so a single
            // build starts near 1900 ms. The continuation also runs when the delay is cancelled,
            // hence the check below.
            System.Threading.Tasks.Task.Delay(1000, delay.Token).ContinueWith(t =>
            {
                if (t.IsCanceled) return;
                var dynamicClass = new DynamicClass(typeof(object), language);
                // Template files are left out of the build; each file passes its CodeFileName as
                // the source path.
                foreach (var codeFile in CodeFiles.Where(c => !c.IsTemplate))
                {
                    dynamicClass.SourceFiles.Add(new SourceCodeFile { Path = codeFile.CodeFileName, SourceCode = codeFile.Code });
                }
                foreach (var reference in References)
                {
                    // GAC references are passed by assembly name; the rest are resolved to a file
                    // path, and a reference the resolver cannot find is left out of the build
                    // without an error.
                    if (reference.IsGac) dynamicClass.GacReferences.Add(reference.AssemblyName);
                    else
                    {
                        var path = AssemblyResolver.Instance.GetAssemblyPath(reference.AssemblyName, false);
                        if (!string.IsNullOrEmpty(path)) dynamicClass.References.Add(path);
                    }
                }
                // Raised after the sources and references are gathered and before compiling
                // starts.
                OnBeforeCodeCompiled?.Invoke(this, EventArgs.Empty);
                dynamicClass.Compile();
                // The new build is published before the old one is disposed, so DynamicClass never
                // holds a disposed build.
                var previous = DynamicClass;
                DynamicClass = dynamicClass;
                // With no compiler results CompileErrors is null, and OriginalCompileErrors then
                // falls back to an empty collection, so the status reads "Compiled".
                CompileErrors = dynamicClass.CompilerResults == null ? null : dynamicClass.CompilerResults.Errors.Cast<System.CodeDom.Compiler.CompilerError>().ToList();
                // Only errors are counted, not warnings: 2 errors and 3 warnings give "2 Errors".
                CompileStatus = OriginalCompileErrors.HasErrors ? string.Format("{0} Errors", CompileErrors.Count(e => !e.IsWarning)) : "Compiled";
                if (previous != null) previous.Dispose();
                CodeCompiled?.Invoke(this, dynamicClass);
            });
        }

        /// <summary>
        /// Only raises the "Resources" notification; no data is changed.
        /// </summary>
        public void SetDirty()
        {
            RaisePropertyChanged("Resources");
        }

        private void PropogateChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only EldetorPropertyChangedEventArgs with MakesChannelDirty false are dropped; plain
            // PropertyChangedEventArgs always pass through.
            var args = e as EldetorPropertyChangedEventArgs;
            if (args != null && !args.MakesChannelDirty)
                return;

            RaisePropertyChanged(e.PropertyName, true);
        }

        private void PropogateChildPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("CodeFiles");
        }

        private void InsureNonTransientReferenceMakesDirty(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only an add of exactly one transient reference is silent; adding two transient
            // references at once, or removing one, still raises "References". The Action test
            // comes first, so NewItems is read only for adds.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 && ((AssemblyFile)e.NewItems[0]).IsTransient)
                return;

            RaisePropertyChanged("References");
        }

        private void InsureNonTransientResourceMakesDirty(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Resources");
        }

        private void InsureNonTransientTemplateMakesDirty(object sender, PropertyChangedEventArgs e)
        {
            var args = e as EldetorPropertyChangedEventArgs;
            // Same filter as for code-file member changes.
            if (args != null && !args.MakesChannelDirty)
                return;

            RaisePropertyChanged(e.PropertyName, true);
        }

        private void InsureNonTransientTemplateMakesDirty(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Templates");
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Runs the upgrade only when no version was stored; the version is set inside the
            // loop, so with no references it stays null.
            if (ConfigurationVersion == null)
            {
                foreach (var code in References)
                {
                    ConfigurationVersion = "1.0";
                    // A reference counts as GAC only when it has no stored bytes, no plugin class
                    // name and no service URL; the bytes are then cleared for every reference.
                    code.IsGac = (code.CompressedFileBytes == null) && (String.IsNullOrEmpty(code.PluginClassName)) && (string.IsNullOrEmpty(code.ServiceReferenceUrl));
                    code.CompressedFileBytes = null;
                }
            }
        }
    }
}

namespace Alrora.Device
{
    using Microsoft.CSharp;
    using Microsoft.VisualBasic;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Alrora.Core;
    using Alrora.Core.HL7;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Logger;

    /// <summary>
    /// Holds the sources, references and results for compiles in one key's directory; the status,
    /// result and flag properties raise RaisePropertyChanged only when the new value differs from
    /// the old one.
    /// </summary>
    public class Compiler : NotifyBase
    {
        protected readonly object m_CompileLock = new object();

        /// <summary>
        /// Matches a Debugger.Break() call with optional System. and Diagnostics. qualifiers and
        /// any trailing whitespace; GetCodeHeader puts an IsAttached guard in front of each match.
        /// </summary>
        private static readonly Regex RegexForDebugger = new Regex(@"(System\s*\.)?(\s*Diagnostics\s*\.)?\s*Debugger\s*\.\s*Break\s*\(\s*\)\s*",
                    RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
        private static readonly Logger Logger = LogManager.GetLogger("Compiler");

        protected WPFCustomCodeControlConfiguration m_Configuration;
        /// <summary>
        /// Stays true until the first PrepareCompilation in the current CompileDirectory. That
        /// first run clears stale leftovers instead of the previous build outputs, and the
        /// CompileDirectory setter sets the flag back to true.
        /// </summary>
        private bool _isNewCompileDirectory = true;
        private string _directoryForCompile;
        private bool _hasCodeChanged;
        /// <summary>
        /// Exposed as SourceCodeFiles and used as the code source wherever m_Configuration is null.
        /// </summary>
        private Tracker<CodeFile> _sourceCodeTracking;
        private Tracker<CodeFile> _templateCodeTracking;

        /// <summary>
        /// The language.
        /// </summary>
        private Language _language;
        /// <summary>
        /// The status.
        /// </summary>
        private string _status;
        /// <summary>
        /// The timer used to queue compilations.
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// Backs the Resources property and supplies the embedded resources when m_Configuration is
        /// null.
        /// </summary>
        private Tracker<AssemblyFile> _assemblyFiles;
        /// <summary>
        /// Backs the References property and supplies the referenced assemblies when
        /// m_Configuration is null.
        /// </summary>
        private Tracker<AssemblyFile> _assemblyPaths;

        /// <summary>
        /// The CSharp Code Provider
        /// </summary>
        private static CSharpCodeProvider _cSharpCodeProvider = null;
        /// <summary>
        /// The VB code provider
        /// </summary>
        private static VBCodeProvider _vbCodeProvider = null;
        /// <summary>
        /// The object to lock
        /// </summary>
        private readonly object ObjToLock = new object();
        /// <summary>
        /// The common assemblies the compiler will add
        /// </summary>
        private static readonly Dictionary<string, string> CommonAssemblyReferences = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The type whose assembly supplies the Entity Framework reference
        /// </summary>
        private static readonly Type EntityFrameworkType;

        /// <summary>
        /// Starts as an empty result, so CompileResults is not null before the first compile.
        /// </summary>
        private CompilerResults _compilerResults = new CompilerResults(new TempFileCollection());
        /// <summary>
        /// Filled by the Assembly property from the output DLL and cleared at the start of each
        /// CompileInternal, so the first access after a rebuild loads the new file.
        /// </summary>
        private Assembly _compilerAssembly;

        /// <summary>
        /// Initializes static members of the <see cref="Compiler" /> class.
        /// </summary>
        static Compiler()
        {
            // A failure here is logged and leaves EntityFrameworkType null. The Entity
            // Framework step in PrepareCompilation would then throw, and CompileInternal reports
            // that as an unexpected failure.
            try
            {
                // Each type stands for the assembly that defines it, and these assemblies seed the
                // reference set of every compile.
                List<Type> types = new List<Type>();
                types.Add(typeof(Uri));
                types.Add(typeof(System.Windows.DependencyObject));
                types.Add(typeof(System.Linq.IQueryable));
                types.Add(typeof(HL7Message));
                types.Add(typeof(Logger));
                types.Add(typeof(System.Xml.XmlDocument));

                foreach (var type in types)
                {
                    // Keyed by the full display name (name, version, culture and public key
                    // token), so two types from one assembly add it only once; the value is the
                    // file path handed to the compiler.
                    AssemblyName assemblyName = type.Assembly.GetName();
                    string assemblyNameString = assemblyName.ToString();
                    if (!CommonAssemblyReferences.ContainsKey(assemblyNameString))
                    {
                        CommonAssemblyReferences.Add(assemblyNameString, type.Assembly.Location);
                    }
                }

                // Kept apart from the common set because PrepareCompilation adds this assembly
                // only when no reference already points at a file named EntityFramework.dll.
                EntityFrameworkType = typeof(IEntityWithKey);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(5768, "Error getting common reference {0}. {1}");
            }
        }

        /// <summary>
        /// The delegate used to handle the code being compiled
        /// </summary>
        public event EventHandler<CompiledEventArgs> CodeCompiled;

        /// <summary>
        /// Builds a default configuration that sets only the language, then delegates to the full
        /// constructor.
        /// </summary>
        public Compiler(Language language, Guid directoryKey, Type baseClassType, string classType)
            : this(new WPFCustomCodeControlConfiguration() { Language = language }, directoryKey, baseClassType, classType) { }

        /// <summary>
        /// BaseClassType and ClassType stay fixed for the instance's lifetime. The timer is created
        /// with no due time, so it stays idle until QueueCompile arms it. Update then loads the
        /// configuration, key and directory.
        /// </summary>
        public Compiler(WPFCustomCodeControlConfiguration configuration, Guid directoryKey, Type baseClassType, string classType)
        {
            BaseClassType = baseClassType;
            ClassType = classType;
            _timer = new Timer(TimeoutReached);
            Update(configuration, directoryKey, null);
        }

        /// <summary>
        /// Gets the type the compiled class must derive from.
        /// </summary>
        public Type BaseClassType { get; private set; }

        /// <summary>
        /// Rebinds the compiler to a new configuration and key. It detaches handlers from the
        /// previous configuration, records the language, build type and version, works out the
        /// compile directory, replaces the fallback trackers, subscribes to the new configuration
        /// and marks the code changed. A null configurationVersion leaves SourceCodeVersion null,
        /// which gives an output name ending in "_.dll".
        /// </summary>
        public void Update(WPFCustomCodeControlConfiguration configuration, Guid directoryKey, string configurationVersion)
        {
            // Must run before m_Configuration is overwritten, because it unsubscribes from the
            // object that field still holds.
            CleanupEventRefs();

            _language = configuration.Language;
            m_Configuration = configuration;
            DirectoryKey = directoryKey;
            BuildType = configuration.BuildType;
            SourceCodeVersion = configurationVersion;

            // The directory is the resolver's temp directory plus the key as 32 hex digits with no
            // dashes. It is assigned to the field and not through CompileDirectory, so no change
            // notification is raised and _isNewCompileDirectory keeps its current value.
            _directoryForCompile = Path.Combine(AssemblyResolver.TempDirectory, directoryKey.ToString("N"));
            UpdateConfiguration();
            UpdateEvents();

            // Set the expiration-date on the debug-build:
            if (configuration.BuildType == BuildType.Debug && configuration.DebugExpiresOn != DateTime.MinValue)
            {
                // A DebugExpiresOn of DateTime.MinValue means the debug build never expires;
                // otherwise the expiry is compared against the current UTC time.
                if (DateTime.UtcNow > configuration.DebugExpiresOn)
                {
                    configuration.BuildType = BuildType.Release;
                }
            }
            // Marked dirty whether or not anything differs from the previous configuration.
            HasCodeChanged = true;
        }

        /// <summary>
        /// Gets or sets the classType of the class to create and compile.
        /// </summary>
        /// <value>The classType of the class to create.</value>
        protected string ClassType { get; private set; }

        /// <summary>
        /// Gets or sets the version of the source code.
        /// </summary>
        /// <value>The source code version.</value>
        public string SourceCodeVersion { get; set; }

        /// <summary>
        /// Gets or sets the type of the build.
        /// </summary>
        /// <value>The type of the build.</value>
        public BuildType BuildType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to [compile documentation].
        /// </summary>
        /// <value><c>true</c> if [compile documentation]; otherwise, <c>false</c>.</value>
        public bool IncludeDocumentation { get; set; }

        /// <summary>
        /// Gets or sets the unique key.
        /// </summary>
        /// <value>The unique key.</value>
        public Guid DirectoryKey { get; private set; }

        /// <summary>
        /// Changes the language the compiler uses.
        /// </summary>
        /// <param name="language">The language to change to.</param>
        public void ChangeLanguage(Language language)
        {
            // Only the language field changes; the next PrepareCompilation picks the matching file
            // extension and provider from it.
            _language = language;
            this.HasCodeChanged = true;
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        private void UpdateConfiguration()
        {
            // Each call creates fresh trackers. All four lists are wired to the same two handlers,
            // so adding, removing or editing an item flags HasCodeChanged.
            _sourceCodeTracking = new Tracker<CodeFile>();
            _sourceCodeTracking.CollectionChanged += this.ListHasChanged;
            _sourceCodeTracking.MemberPropertyChanged += this.MemberPropertyHasChanged;

            _templateCodeTracking = new Tracker<CodeFile>();
            _templateCodeTracking.CollectionChanged += this.ListHasChanged;
            _templateCodeTracking.MemberPropertyChanged += this.MemberPropertyHasChanged;

            _assemblyPaths = new Tracker<AssemblyFile>();
            _assemblyPaths.CollectionChanged += this.ListHasChanged;
            _assemblyPaths.MemberPropertyChanged += this.MemberPropertyHasChanged;

            _assemblyFiles = new Tracker<AssemblyFile>();
            _assemblyFiles.CollectionChanged += this.ListHasChanged;
            _assemblyFiles.MemberPropertyChanged += this.MemberPropertyHasChanged;
        }

        private void UpdateEvents()
        {
            // Without a configuration there is nothing outside to watch; the compiler's own
            // trackers are already wired in UpdateConfiguration.
            if (m_Configuration == null)
                return;

            // Code files are watched both for list changes and for edits to each item, while
            // resources and references are watched only for additions, removals and other list
            // changes.
            m_Configuration.CodeFiles.CollectionChanged += ListHasChanged;
            m_Configuration.CodeFiles.MemberPropertyChanged += MemberPropertyHasChanged;
            m_Configuration.Resources.CollectionChanged += ListHasChanged;
            m_Configuration.References.CollectionChanged += ListHasChanged;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer armed by QueueCompile expires.
        /// </summary>
        private void TimeoutReached(object obj)
        {
            PropertyNotify();
        }

        public void QueueCompile(int timeout)
        {
            // Re-arms the one-shot timer. The due time, in milliseconds, restarts on every call
            // and Infinite turns off repeats, so several calls within the timeout lead to a single
            // compile when the last countdown ends.
            _timer.Change(timeout, Timeout.Infinite);
        }

        /// <summary>
        /// Compiles this instance.
        /// </summary>
        public void Compile()
        {
            // Compiles without creating an instance and without changing SourceCodeVersion, so the
            // output keeps the name that IsCompileRequired and the Assembly property look for. The
            // event is raised inside the lock and also after a failed compile, so handlers finish
            // before another compile on this instance can start.
            lock (m_CompileLock)
            {
                CompileInternal(false);
                if (this.CodeCompiled != null)
                {
                    this.CodeCompiled(this, new CompiledEventArgs(this));
                }
            }
        }

        private void PropertyNotify()
        {
            lock (m_CompileLock)
            {
                // A fresh GUID as the version gives every timer-driven build a new output file
                // name. Instance creation is requested, and the object it returns is discarded
                // here, but the attempt still checks ClassType and BaseClassType and adds errors
                // to the lists.
                SourceCodeVersion = Guid.NewGuid().ToString();
                CompileInternal(true);
                if (this.CodeCompiled != null)
                {
                    this.CodeCompiled(this, new CompiledEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Compiles this instance.
        /// </summary>
        /// <param name="createType">if set to <c>true</c> [create type].</param>
        /// <returns>Object.</returns>
        protected virtual object CompileInternal(bool createType)
        {
            // Thrown before the try block, so it reaches the caller instead of turning into an
            // "Unexpected Failure" status.
            if (DirectoryKey == Guid.Empty)
            {
                throw new Exception("Compiler cannot have a directoryKey == Guid.Empty");
            }

            object compilerAssembly = null;
            CompileStatus = "Compiling...";
            Stopwatch stopWatch = Stopwatch.StartNew();

            try
            {
                // Cleared so that the Assembly property reloads from disk after this build instead
                // of returning the previous assembly.
                _compilerAssembly = null;
                this.PrepareCompilation();

                if (CompileResults == null)
                {
                    throw new Exception("Compile results not found.");
                }

                // Instantiation is tried only on a build without errors. Any error it adds to
                // CompileResults still reaches the lists, because the loop below runs afterwards.
                if (createType && !CompileResults.Errors.HasErrors)
                {
                    compilerAssembly = this.CreateInstanceFromCompileResults();
                }

                List<CompileErrorWrapper> errors = new List<CompileErrorWrapper>();
                List<CompileErrorWrapper> warnings = new List<CompileErrorWrapper>();
                List<CompileErrorWrapper> both = new List<CompileErrorWrapper>();

                // Each compiler message is matched to the CodeFile whose CodeFileName equals the
                // message's file name without directory or extension, ignoring case. An error in
                // ".../Main.cs" maps to the file named "Main", and a message with no match gets a
                // null file.
                Tracker<CodeFile> files = m_Configuration == null ? _sourceCodeTracking : m_Configuration.CodeFiles;
                foreach (CompilerError ce in CompileResults.Errors.Cast<CompilerError>())
                {
                    string temp = Path.GetFileNameWithoutExtension(ce.FileName);

                    CodeFile file = files.FirstOrDefault(s => string.Compare(s.CodeFileName, temp, StringComparison.InvariantCultureIgnoreCase) == 0);

                    CompileErrorWrapper wrapper = new CompileErrorWrapper(ce, file);
                    if (ce.IsWarning)
                    {
                        warnings.Add(wrapper);
                    }
                    else
                    {
                        errors.Add(wrapper);
                    }
                    both.Add(wrapper);
                }

                // Assigning CompileErrors also updates HasCompileErrors through its setter.
                CompileErrors = errors;
                CompileWarnings = warnings;
                CompileErrorsAndWarnings = both;
                // Three errors give "3 Errors"; a clean build that took 842 ms gives "Compiled in
                // 842 ms", a time that covers the whole preparation and not only the compiler
                // call.
                CompileStatus = CompileResults.Errors.HasErrors ? string.Format("{0} Errors", CompileErrors.Count) : string.Format("Compiled in {0} ms", stopWatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // On any failure the method returns early, so HasCodeChanged stays true,
                // CompilerLogOutput is not updated and temp files stay in place.
                CompileStatus = "Unexpected Failure";
                Logger.ErrorFormat(5615, "Unexpected exception in CompileInternal: {0}", ex.GetExceptionChain(false));
                return null;
            }
            // The compiler's output lines, joined with ", ".
            CompilerLogOutput = CompileResults.Output.Cast<string>().Stringify(", ");

            // Cleared after every compile that gets this far, whether or not the compile had
            // errors.
            HasCodeChanged = false;

            try
            {
                CompileResults.TempFiles.Delete(); // Delete Temp files, done here. This should be done upon exit also.
            }
            catch
            {
            }
            return compilerAssembly;
        }

        /// <summary>
        /// Creates the configured class from the freshly compiled assembly.
        /// </summary>
        /// <returns>Object.</returns>
        private object CreateInstanceFromCompileResults()
        {
            // Assembly.CreateInstance returns null when no type in the assembly has that full
            // name, which is the first error case below.
            object objectInstance = CompileResults.CompiledAssembly.CreateInstance(ClassType);

            if (objectInstance == null)
            {
                // These added errors use the short class name as the file name and the code
                // "0000". They make HasErrors true even though the compiler itself succeeded, so
                // CompileStatus then reports errors.
                CompileResults.Errors.Add(new CompilerError(GetClassTypeName(), 0, 0, "0000", string.Format("Could not create type '{0}'. Make sure your class is named '{1}'.", ClassType, GetClassTypeName())));
            }
            else if ((BaseClassType != null) && !BaseClassType.IsAssignableFrom(objectInstance.GetType()))
            {
                CompileResults.Errors.Add(new CompilerError(GetClassTypeName(), 0, 0, "0000", string.Format("Type '{0}' was created, but it does not derive from '{2}'. Make sure your class is named '{1}' and derives from '{2}'.", ClassType, GetClassTypeName(), BaseClassType.Name)));
            }
            else
            {
                return objectInstance;
            }
            return null;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetClassTypeName()
        {
            // For "Custom.Devices.Widget" the last dot is at index 14, so start is 15 and the
            // result is "Widget". With no dot, LastIndexOf gives -1, start is 0 and the whole name
            // is returned.
            int start = ClassType.LastIndexOf('.') + 1;

            if (start > 0)
            {
                return ClassType.Substring(start, ClassType.Length - start);
            }
            return ClassType;
        }

        /// <summary>
        /// Deletes the file
        /// </summary>
        /// <param name="file">The file.</param>
        [DebuggerHidden]
        protected void DeleteFile(string file)
        {
            // Every failure is swallowed, so callers never learn whether the file is gone. A .dll
            // is never deleted here, only renamed; other files are renamed only when deleting them
            // throws.
            try
            {
                if (file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)) // Renaming dll valid 
                {
                    FileRename(file);
                }
                else
                {
                    try // try to delete it first
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        FileRename(file);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Renames the file
        /// </summary>
        /// <param name="oldFileName">The file.</param>
        [DebuggerHidden]
        private void FileRename(string oldFileName)
        {
            try
            {
                // Tries the suffixes 0 to 99: "X.dll" becomes "X.dll0.old", or "X.dll1.old" if
                // that name is taken. If all hundred names exist the file stays where it is, and a
                // failed move ends the attempt silently.
                for (int index = 0; index < 100; index++)
                {
                    string newFileName = oldFileName + index.ToString(CultureInfo.InvariantCulture) + ".old";
                    if (!File.Exists(newFileName))
                    {
                        File.Move(oldFileName, newFileName);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prepares the compile directory and compiles the code.
        /// </summary>
        private void PrepareCompilation()
        {
            // The first build in a directory creates it, or removes the leftovers matched by
            // IsOldFile, including files renamed to ".old" earlier. Later builds in the same
            // directory instead remove the .xml, .dll and .pdb outputs of the previous build.
            if (_isNewCompileDirectory)
            {
                _isNewCompileDirectory = false;

                if (!Directory.Exists(CompileDirectory))
                {
                    Directory.CreateDirectory(CompileDirectory);
                }
                else
                {
                    var oldFiles = Directory
                        .EnumerateFiles(CompileDirectory, "*.*")
                        .Where(IsOldFile)
                        .ToList();

                    oldFiles.ForEach(DeleteFile);
                }
            }
            else
            {
                var buildOutputs = Directory
                    .EnumerateFiles(CompileDirectory, "*.*")
                    .Where(IsBuildOutputFile)
                    .ToList();

                buildOutputs.ForEach(DeleteFile);
            }

            // Same base name as GetNameOfAssembly, so the output lands where IsCompileRequired and
            // the Assembly property look.
            string name = Path.GetFileNameWithoutExtension(GetNameOfAssembly());

            StringBuilder sb = new StringBuilder();

            // Release adds optimization only; debug information is produced for both build types
            // because IncludeDebugInformation is set below either way.
            if (this.BuildType == BuildType.Release)
            {
                sb.Append("/optimize");
            }

            if (IncludeDocumentation)
            {
                // The leading space separates this switch from "/optimize" when both are present.
                // The XML file shares the assembly's base name, and IsBuildOutputFile removes it
                // before the next build.
                sb.AppendFormat(" /doc:\"{0}\"", Path.Combine(CompileDirectory, name + ".xml"));
            }

            // Passing false means the temp files are not kept; CompileInternal also deletes them
            // explicitly after reading the results.
            TempFileCollection tempFiles = new TempFileCollection(CompileDirectory, false);

            CompilerParameters cp = new CompilerParameters
            {
                TreatWarningsAsErrors = false,
                WarningLevel = 2,
                IncludeDebugInformation = true,
                GenerateInMemory = false,
                OutputAssembly = Path.Combine(CompileDirectory, name + ".dll"),
                TempFiles = tempFiles,
                CompilerOptions = sb.ToString()
            };

            //Save Code To File

            List<CodeFile> codeFiles = m_Configuration == null ? _sourceCodeTracking.ToList() : m_Configuration.CodeFiles.ToList();

            List<string> files = new List<string>();
            foreach (CodeFile cf in codeFiles)
            {
                // The text written to disk has every Debugger.Break() guarded, so the file on disk
                // can differ from cf.Code.
                string intro = GetCodeHeader(cf.Code);

                if (string.IsNullOrWhiteSpace(cf.CodeFileName))
                {
                    // A missing name is replaced by a random one and stored back on the CodeFile,
                    // so later compiles reuse it.
                    cf.CodeFileName = Path.Combine(CompileDirectory, Path.GetRandomFileName());
                }

                // The extension follows the current language: a file named "Main" is written as
                // "Main.cs" for C# and as "Main.vb" otherwise.
                string filePath = Path.Combine(CompileDirectory, cf.CodeFileName + (_language == Language.Csharp ? ".cs" : ".vb"));
                try
                {
                    File.WriteAllText(filePath, intro);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // If file is read-only we'll delete it and try again:
                    try
                    {
                        File.Delete(filePath);
                        File.WriteAllText(filePath, intro);
                    }
                    catch (Exception exDelWrite)
                    {
                        // This exception leaves PrepareCompilation, so CompileInternal catches it
                        // and sets the status to "Unexpected Failure".
                        throw new Exception($"Couldn't write source file '{filePath}' so compilation fails: {exDelWrite.Message}");
                    }
                }

                files.Add(filePath);
            }

            //Save Assembly Info To File
            string assemblyInfo = GetAssemblyInfo();
            // Generated again on every compile, so each build carries a new version taken from the
            // time.
            string pathToAssemblyInfo = Path.Combine(CompileDirectory, "AssemblyInfo" + (_language == Language.Csharp ? ".cs" : ".vb"));
            File.WriteAllText(pathToAssemblyInfo, assemblyInfo);
            files.Add(pathToAssemblyInfo);

            List<AssemblyFile> resources = m_Configuration == null ? _assemblyFiles.ToList() : m_Configuration.Resources.ToList();
            foreach (AssemblyFile af in resources)
            {
                // Each resource is written to the compile directory under its own name, using the
                // bytes from GetFileBytes, and is embedded from that file.
                var outputLocation = Path.Combine(CompileDirectory, af.Name);
                File.WriteAllBytes(outputLocation, af.GetFileBytes());
                cp.EmbeddedResources.Add(outputLocation);
            }
            // Starts from the common references. Keys are assembly display names compared without
            // regard to case, so the first path recorded for a name wins and later duplicates are
            // skipped.
            Dictionary<string, string> assemblySet = new Dictionary<string, string>(CommonAssemblyReferences, StringComparer.OrdinalIgnoreCase);
            ObservableCollection<AssemblyFile> references = (m_Configuration == null) ? _assemblyPaths : m_Configuration.References;
            // Assemblies that carry their own bytes and are not in the GAC are handed to
            // AssemblyResolver's cache and referenced by their Path.
            foreach (AssemblyFile pluginAssembly in references.Where(HasBytesOutsideGac))
            {
                if (assemblySet.ContainsKey(pluginAssembly.AssemblyNameString))
                    continue;

                AssemblyResolver.Instance.CacheAssembly(pluginAssembly, pluginAssembly.Path);
                assemblySet.Add(pluginAssembly.AssemblyNameString, pluginAssembly.Path);
            }

            List<AssemblyFile> unresolvedAssemblies = new List<AssemblyFile>();
            // Assemblies with no bytes, or with a plugin class name, are referenced by CodeBase.
            // An assembly can pass both filters, and then the key check keeps the path from the
            // first loop.
            foreach (AssemblyFile pluginAssembly in references.Where(IsResolvedByCodeBase))
            {
                if (string.IsNullOrEmpty(pluginAssembly.AssemblyName.CodeBase))
                    unresolvedAssemblies.Add(pluginAssembly);
                else
                {
                    if (assemblySet.ContainsKey(pluginAssembly.AssemblyNameString))
                        continue;

                    assemblySet.Add(pluginAssembly.AssemblyNameString, pluginAssembly.AssemblyName.CodeBase);
                }
            }

            bool lookForMissingAsssemblies = false;
            if (unresolvedAssemblies.Any())
            {
                foreach (AssemblyFile unresolvedAssembly in unresolvedAssemblies.ToList())
                {
                    // AssemblyResolver is tried first for each unresolved reference; a path it
                    // finds is written back into the AssemblyName's CodeBase.
                    string path = AssemblyResolver.Instance.GetAssemblyPath(unresolvedAssembly.AssemblyName, true);
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        unresolvedAssembly.AssemblyName.CodeBase = path;
                        if (!assemblySet.ContainsKey(unresolvedAssembly.AssemblyNameString))
                        {
                            assemblySet.Add(unresolvedAssembly.AssemblyNameString, unresolvedAssembly.AssemblyName.CodeBase);
                        }
                        // Removing the item while iterating is allowed only because the loop walks
                        // a ToList() copy. What stays in unresolvedAssemblies is the set the plugin
                        // scanner must still resolve.
                        unresolvedAssemblies.Remove(unresolvedAssembly);
                    }
                }

                // The names still unresolved go to PluginScanner as one batch; any entry it
                // returns without a CodeBase sets the flag that later reports missing references.
                if (unresolvedAssemblies.Any())
                {
                    List<AssemblyName> list = unresolvedAssemblies.Select(GetAssemblyName).ToList();
                    var assemblyPaths = PluginScanner.GetAssemblyPaths(list);
                    foreach (var assemblyName in assemblyPaths)
                    {
                        if (string.IsNullOrEmpty(assemblyName.CodeBase))
                        {
                            lookForMissingAsssemblies = true;
                            continue;
                        }

                        string key = assemblyName.ToString();
                        if (!assemblySet.ContainsKey(key))
                        {
                            assemblySet.Add(key, assemblyName.CodeBase);
                        }

                        // Writing the found CodeBase back onto the matching AssemblyFile keeps
                        // that file out of the HasNoCodeBase filter after compiling, so only
                        // references still lacking a location are reported.
                        AssemblyFile matchingFile = unresolvedAssemblies.FirstOrDefault(e => e.AssemblyName.FullName == assemblyName.FullName);
                        if (matchingFile != null)
                        {
                            matchingFile.AssemblyName.CodeBase = assemblyName.CodeBase;
                        }
                    }
                }
            }

            // The Entity Framework assembly is added only when no path in the set has the file
            // name EntityFramework.dll; the key check stops it being added twice under the same
            // display name.
            var isEntityFrameworkMissing = assemblySet.Values.All(IsNotEntityFrameworkDll);
            if (isEntityFrameworkMissing)
            {
                Assembly entityAssembly = EntityFrameworkType.Assembly;
                var entityTypeNameString = entityAssembly.GetName().ToString();
                if (!assemblySet.ContainsKey(entityTypeNameString))
                {
                    assemblySet.Add(entityTypeNameString, entityAssembly.Location);
                }
            }

            // Only the file paths go to the compiler; the display-name keys served only to drop
            // duplicates.
            cp.ReferencedAssemblies.AddRange(assemblySet.Values.ToArray());

            var provider = GetProvider();

            // Assigning CompileResults raises its change notification and replaces the result of
            // the previous build.
            CompileResults = provider.CompileAssemblyFromFile(cp, files.ToArray());
            if (lookForMissingAsssemblies)
            {
                foreach (AssemblyFile pluginAssembly in unresolvedAssemblies.Where(HasNoCodeBase))
                {
                    // A missing reference becomes a warning when the build had no errors and an
                    // error when it had already failed. Warnings don't count toward HasErrors, so
                    // this value holds for every entry added in the loop.
                    CompileResults.Errors.Add(new CompilerError(pluginAssembly.AssemblyName.Name, 0, 0, "0000", string.Format("Missing reference for {0}", pluginAssembly.AssemblyName.FullName))
                    {
                        IsWarning = !CompileResults.Errors.HasErrors
                    });
                }
            }
        }

        /// <summary>
        /// Returns the proper CodeDomProvider given a language
        /// </summary>
        /// <returns>CodeDomProvider.</returns>
        private CodeDomProvider GetProvider()
        {
            // The providers are static, so all Compiler instances share one provider per language,
            // created on first request.
            if (_language == Language.Csharp)
            {
                lock (ObjToLock)
                {
                    if (_cSharpCodeProvider == null)
                    {
                        _cSharpCodeProvider = new CSharpCodeProvider();
                    }
                }
                return _cSharpCodeProvider;
            }
            lock (ObjToLock)
            {
                if (_vbCodeProvider == null)
                {
                    _vbCodeProvider = new VBCodeProvider();
                }
            }
            return _vbCodeProvider;
        }

        /// <summary>
        /// Gets the assembly information.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetAssemblyInfo()
        {
            // The version is year.MMdd.HHmm.second in UTC: month and day give four digits such as
            // "0303", hour and minute four digits such as "1405", and the last part is the second,
            // from 0 to 59. The C# and VB texts differ only in import syntax and attribute
            // brackets.
            DateTime now = DateTime.UtcNow;
            if (_language == Language.Csharp)
            {
                return string.Format(
@"using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle(""Alrora Custom Device"")]
[assembly: AssemblyProduct(""Alrora Custom Device"")]
[assembly: AssemblyCopyright(""Copyright © Device Creator"")]
[assembly: AssemblyTrademark(""Device Creator"")]
[assembly: AssemblyVersion(""{0}.{1}.{2}.{3}"")]
[assembly: AssemblyFileVersion(""{0}.{1}.{2}.{3}"")]", now.Year, now.ToString("MMdd"), now.ToString("HHmm"), now.Second);
            }
            return string.Format(
@"Imports System.Reflection
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

<assembly: AssemblyTitle(""Alrora Custom Device"")>
<assembly: AssemblyProduct(""Alrora Custom Device"")>
<assembly: AssemblyCopyright(""Copyright © Device Creator"")>
<assembly: AssemblyTrademark(""Device Creator"")>
<assembly: AssemblyVersion(""{0}.{1}.{2}.{3}"")>
<assembly: AssemblyFileVersion(""{0}.{1}.{2}.{3}"")>", now.Year, now.ToString("MMdd"), now.ToString("HHmm"), now.Second);
        }

        /// <summary>
        /// Determines whether a compile is required.
        /// </summary>
        /// <returns>If compile is required.</returns>
        public bool IsCompileRequired()
        {
            // True whenever the output DLL for the current key, build type and version is absent,
            // so a new SourceCodeVersion always calls for a compile.
            string pathToHash = Path.Combine(CompileDirectory, GetNameOfAssembly());

            return !File.Exists(pathToHash);
        }

        /// <summary>
        /// Gets the file name of the compiled assembly.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetNameOfAssembly()
        {
            // A key in "N" form (32 hex digits), BuildType Release and version "5" give "<32 hex
            // digits>_Release_5.dll".
            return String.Format("{0:N}_{1}_{2}.dll", DirectoryKey, this.BuildType, SourceCodeVersion);
        }

        /// <summary>
        /// Creates the instance from cached assembly.
        /// </summary>
        /// <returns>Object.</returns>
        protected object CreateInstanceFromCachedAssembly()
        {
            // Both creation methods go through the Assembly property, which loads the DLL from
            // disk when nothing is cached and throws if the file is missing; the result is null
            // when no type has the name ClassType.
            return Assembly.CreateInstance(ClassType);
        }

        /// <summary>
        /// Creates a new instance from the compiled code
        /// </summary>
        protected object CreateInstance()
        {
            // Behaves exactly like CreateInstanceFromCachedAssembly.
            return Assembly.CreateInstance(ClassType);
        }

        protected Assembly Assembly
        {
            get
            {
                if (_compilerAssembly != null)
                {
                    return _compilerAssembly;
                }

                // Builds the same name as GetNameOfAssembly. Once loaded, the assembly stays
                // cached until the next CompileInternal clears _compilerAssembly.
                string assemblyNameString = string.Format("{0}_{1}_{2}.dll", DirectoryKey.ToString("N"), this.BuildType, SourceCodeVersion);
                var assemblyFile = Path.Combine(CompileDirectory, assemblyNameString);
                if (File.Exists(assemblyFile))
                {
                    _compilerAssembly = Assembly.LoadFile(assemblyFile);
                }

                if (_compilerAssembly == null)
                {
                    throw new Exception(string.Format("Could not load assembly {0}", assemblyFile));
                }

                return _compilerAssembly;
            }
        }

        /// <summary>
        /// Gets the common assemblies the compiler will add.
        /// </summary>
        public Dictionary<string, string> CommonReferences
        {
            get
            {
                // Returns the shared static dictionary itself, so any change a caller makes
                // affects every later compile of every instance.
                return CommonAssemblyReferences;
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string CompileStatus
        {
            get
            {
                return this._status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("CompileStatus");
                }
            }
        }

        /// <summary>
        /// Gets or sets the code directory.
        /// </summary>
        /// <value>The code directory.</value>
        public string CompileDirectory
        {
            get
            {
                return this._directoryForCompile;
            }
            set
            {
                // A changed directory makes the next PrepareCompilation treat it as new: it is
                // created, or its leftovers are cleared.
                if (_directoryForCompile != value)
                {
                    _directoryForCompile = value;
                    _isNewCompileDirectory = true;
                    RaisePropertyChanged("CompileDirectory");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has code changed.
        /// </summary>
        /// <value><c>true</c> if this instance has code changed; otherwise, <c>false</c>.</value>
        public bool HasCodeChanged
        {
            get
            {
                return this._hasCodeChanged;
            }
            set
            {
                // Set by the change handlers, Update and ChangeLanguage, and cleared by a
                // CompileInternal that completes.
                if (_hasCodeChanged != value)
                {
                    _hasCodeChanged = value;
                    RaisePropertyChanged("HasCodeChanged");
                }
            }
        }

        /// <summary>
        /// Gets the code files.
        /// </summary>
        /// <value>The code files.</value>
        public Tracker<CodeFile> SourceCodeFiles
        {
            get
            {
                return this._sourceCodeTracking;
            }
        }

        /// <summary>
        /// Gets the template files.
        /// </summary>
        /// <value>The template files.</value>
        public Tracker<CodeFile> Templates
        {
            get
            {
                return this._templateCodeTracking;
            }
        }

        /// <summary>
        /// Gets the assembly resources.
        /// </summary>
        /// <value>The assembly resources.</value>
        public Tracker<AssemblyFile> Resources
        {
            get
            {
                return this._assemblyFiles;
            }
        }

        /// <summary>
        /// Gets the reference assemblies.
        /// </summary>
        /// <value>The reference assemblies.</value>
        public Tracker<AssemblyFile> References
        {
            get
            {
                return this._assemblyPaths;
            }
        }

        /// <summary>
        /// Gets or sets the compile results.
        /// </summary>
        /// <value>The compile results.</value>
        public CompilerResults CompileResults
        {
            get { return this._compilerResults; }
            set
            {
                if (_compilerResults != value)
                {
                    _compilerResults = value;
                    RaisePropertyChanged("CompileResults");
                }
            }
        }

        private string _compilerLogOutput;
        /// <summary>
        /// Gets or sets the compiler log output.
        /// </summary>
        /// <value>The compiler log output.</value>
        public string CompilerLogOutput
        {
            get { return this._compilerLogOutput; }
            set
            {
                if (_compilerLogOutput != value)
                {
                    _compilerLogOutput = value;
                    RaisePropertyChanged("CompilerLogOutput");
                }
            }
        }

        private List<CompileErrorWrapper> _compileErrors;

        /// <summary>
        /// Gets or sets the compile errors.
        /// </summary>
        /// <value>The compile errors.</value>
        public List<CompileErrorWrapper> CompileErrors
        {
            get
            {
                // Created lazily, so the getter never returns null, even before the first compile;
                // CompileWarnings and CompileErrorsAndWarnings do the same.
                if (_compileErrors == null)
                {
                    _compileErrors = new List<CompileErrorWrapper>();
                }
                return _compileErrors;
            }
            set
            {
                if (_compileErrors != value)
                {
                    _compileErrors = value;
                    RaisePropertyChanged("CompileErrors");
                    // HasCompileErrors follows the new list and is true only when the list has at
                    // least one entry. CompileInternal assigns a new list on each compile, so this
                    // runs every time.
                    HasCompileErrors = _compileErrors != null && _compileErrors.Any();
                }
            }
        }

        private bool _hasCompileErrors;

        /// <summary>
        /// Gets a value indicating whether this instance has compile errors.
        /// </summary>
        /// <value><c>true</c> if this instance has compile errors; otherwise, <c>false</c>.</value>
        public bool HasCompileErrors
        {
            get
            {
                return this._hasCompileErrors;
            }
            set
            {
                if (_hasCompileErrors != value)
                {
                    _hasCompileErrors = value;
                    RaisePropertyChanged("HasCompileErrors");
                }
            }
        }

        private List<CompileErrorWrapper> _compileWarnings;

        /// <summary>
        /// Gets or sets the compile warnings.
        /// </summary>
        /// <value>The compile warnings.</value>
        public List<CompileErrorWrapper> CompileWarnings
        {
            get
            {
                if (_compileWarnings == null)
                {
                    _compileWarnings = new List<CompileErrorWrapper>();
                }
                return _compileWarnings;
            }
            set
            {
                if (_compileWarnings != value)
                {
                    _compileWarnings = value;
                    RaisePropertyChanged("CompileWarnings");
                }
            }
        }

        private List<CompileErrorWrapper> _compileErrorsAndWarnings;


        /// <summary>
        /// Gets or sets the compile errors and warnings.
        /// </summary>
        /// <value>The compile errors and warnings.</value>
        public List<CompileErrorWrapper> CompileErrorsAndWarnings
        {
            get
            {
                if (_compileErrorsAndWarnings == null)
                {
                    _compileErrorsAndWarnings = new List<CompileErrorWrapper>();
                }
                return _compileErrorsAndWarnings;
            }
            set
            {
                if (_compileErrorsAndWarnings != value)
                {
                    _compileErrorsAndWarnings = value;
                    RaisePropertyChanged("CompileErrorsAndWarnings");
                }
            }
        }

        /// <summary>
        /// Gets the code header.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>System.String.</returns>
        private string GetCodeHeader(string text)
        {
            if (_language == Language.Csharp)
            {
                // In C#, "Debugger.Break();" becomes "if(System.Diagnostics.Debugger.IsAttached)
                // Debugger.Break();"; the VB form below produces a single-line If ... Then.
                return RegexForDebugger.Replace(text, s => "if(System.Diagnostics.Debugger.IsAttached) " + s.Value);
            }
            return RegexForDebugger.Replace(text, s => "If System.Diagnostics.Debugger.IsAttached Then " + s.Value);
        }

        /// <summary>
        /// Handles the ListHasChanged event of the code
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="notifyCollectionChangedEventArgs">
        /// The <see cref="NotifyCollectionChangedEventArgs" />
        /// instance containing the event data.
        /// </param>
        private void ListHasChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Any add, remove, move, replace or reset in a watched list marks the code changed;
            // the items themselves are not inspected.
            this.HasCodeChanged = true;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the members of the code
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void MemberPropertyHasChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only these four property names mark the code changed; changes to any other property
            // of a code file or assembly file are ignored.
            if (propertyChangedEventArgs.PropertyName == "Code" || (propertyChangedEventArgs.PropertyName == "String") || propertyChangedEventArgs.PropertyName == "CompressedFileBytes" || propertyChangedEventArgs.PropertyName == "Name")
            {
                this.HasCodeChanged = true;
            }
        }

        /// <summary>
        /// Detaches the handlers that UpdateEvents attached to the current configuration; the
        /// compiler's own trackers keep theirs.
        /// </summary>
        public void CleanupEventRefs()
        {
            if (m_Configuration != null)
            {
                m_Configuration.CodeFiles.CollectionChanged -= ListHasChanged;
                m_Configuration.CodeFiles.MemberPropertyChanged -= MemberPropertyHasChanged;
                m_Configuration.References.CollectionChanged -= ListHasChanged;
                m_Configuration.Resources.CollectionChanged -= ListHasChanged;
            }
        }

        #region Helper methods

        private static bool IsOldFile(string s)
        {
            // Matches ".old" and ".cmdline" without regard to case, plus any name ending in "tmp",
            // which is compared case-sensitively and with no leading dot.
            return
                s.EndsWith(".old", StringComparison.InvariantCultureIgnoreCase) ||
                s.EndsWith(".cmdline", StringComparison.InvariantCultureIgnoreCase) ||
                s.EndsWith("tmp")
                ;
        }
        private static bool IsBuildOutputFile(string s)
        {
            // The files a previous build leaves behind: XML documentation, the assembly and its
            // debug symbols.
            return
                s.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) ||
                s.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase) ||
                s.EndsWith(".pdb", StringComparison.InvariantCultureIgnoreCase)
                ;
        }
        private static bool HasBytesOutsideGac(AssemblyFile e)
        {
            // Selects the assemblies that are referenced through their own bytes.
            return !e.IsGac && e.CompressedFileBytes != null;
        }
        private static bool IsResolvedByCodeBase(AssemblyFile e)
        {
            // Selects the assemblies that are referenced by location: those with no bytes, or with
            // a plugin class name even when bytes are present.
            return e.CompressedFileBytes == null || !string.IsNullOrWhiteSpace(e.PluginClassName);
        }
        private static AssemblyName GetAssemblyName(AssemblyFile e)
        {
            return e.AssemblyName;
        }
        private static bool IsNotEntityFrameworkDll(string assemblyPath)
        {
            // Compares only the file name, so a file named EntityFramework.dll in any folder
            // counts.
            return !string.Equals(Path.GetFileName(assemblyPath), "EntityFramework.dll", StringComparison.OrdinalIgnoreCase);
        }
        private static bool HasNoCodeBase(AssemblyFile e)
        {
            // Selects the references that still have no location after both the resolver and the
            // scanner lookups.
            return string.IsNullOrEmpty(e.AssemblyName.CodeBase);
        }

        #endregion Helper methods
    }
}

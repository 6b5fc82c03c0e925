using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// Dynamically instantiates source code. Optionally can wrap in a class container, add
    /// optional usings statements, and reference assemblies. A convenient base type is required to
    /// be derived from in order to be used with the interface, however, it can be an empty class.
    /// This is the base type instance returned from the CreateInstance method.
    /// </summary>
    public class DynamicClass : NotifyBase, IDisposable
    {
        /// <summary>
        /// A cached temporary directory.
        /// </summary>
        private static string tempFolder;

        /// <summary>
        /// CodeDOM compiler.
        /// </summary>
        private readonly CodeDomProvider codeProvider;

        /// <summary>
        /// CodeDOM compiler results.
        /// </summary>
        private CompilerResults codeCompilerResults;

        /// <summary>
        /// CodeDOM compiler settings.
        /// </summary>
        private CompilerParameters codeCompilerParameters;

        /// <summary>
        /// A collection of temporary files.
        /// </summary>
        private TempFileCollection codeTempFiles;

        /// <summary>
        /// Gets or sets the compile directory.
        /// </summary>
        private string compileDirectory;

        /// <summary>
        /// Whether or not we have modified our settings.
        /// </summary>
        private bool hasModifications;

        /// <summary>
        /// Whether or not this object has been disposed.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// The base type to derive from.
        /// </summary>
        private Type type;

        /// <summary>
        /// The programming language to use.
        /// </summary>
        private Language language;

        /// <summary>
        /// Gets a list of resources to embed.
        /// </summary>
        private readonly ObservableCollection<string> resources =
            new ObservableCollection<string>();

        /// <summary>
        /// Gets a collection of namespaces that reside in the same GAC as this system.
        /// </summary>
        private readonly ObservableCollection<AssemblyName> gacReferences =
            new ObservableCollection<AssemblyName>();

        /// <summary>
        /// Gets a list of extra references.
        /// </summary>
        private readonly ObservableCollection<string> references = new ObservableCollection<string>();

        /// <summary>
        /// Gets a tracker list, which reports back on which source files have modifications.
        /// </summary>
        private readonly Tracker<SourceCodeFile> sourceFiles = new Tracker<SourceCodeFile>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicClass"/> class.
        /// </summary>
        /// <param name="type">The base type that must be derived.</param>
        /// <param name="language">The programming language we will use.</param>
        public DynamicClass(Type type, Language language)
        {
            BaseType = type;
            Language = language;
            // Starts dirty so the first Compile always builds.
            this.hasModifications = true;
            // Each instance gets its own GUID subfolder, so concurrent instances never share build
            // output.
            CompileDirectory = Path.Combine(TempFolder, Guid.NewGuid().ToString("D"));

            // Any language other than CSharp falls back to the VB provider.
            switch (this.Language)
            {
                case Language.CSharp:
                    this.codeProvider = new CSharpCodeProvider();
                    break;
                default:
                    this.codeProvider = new VBCodeProvider();
                    break;
            }

            // Adding or removing references, resources or source files, or changing a property of
            // a source file, marks the instance for recompilation on the next Compile.
            this.references.CollectionChanged += this.XSetPropertyTrue;
            this.gacReferences.CollectionChanged += this.XSetPropertyTrue;
            this.resources.CollectionChanged += this.XSetPropertyTrue;
            this.sourceFiles.CollectionChanged += this.XSetPropertyTrue;
            this.sourceFiles.MemberPropertyChanged += this.XSetPropertyTrue;
        }

        /// <summary>
        /// Gets the type that must be derived from, to work correctly with this implementation.
        /// </summary>
        public Type BaseType
        {
            get { return this.type; }

            internal set { this.type = value; }
        }

        /// <summary>
        /// Gets or sets the programming language we will be using.
        /// </summary>
        public Language Language
        {
            get { return this.language; }

            private set { this.language = value; }
        }

        /// <summary>
        /// Gets or sets the source code.
        /// </summary>
        public string SourceCode
        {
            get
            {
                if (this.sourceFiles.Count == 0)
                {
                    return string.Empty;
                }

                return this.sourceFiles.First().SourceCode;
            }

            set
            {
                // Only the first source file is exposed here; the others are reachable through
                // SourceFiles.
                var sourceCodeFile = this.sourceFiles.FirstOrDefault();

                if (sourceCodeFile == null)
                {
                    this.sourceFiles.Add(
                        new SourceCodeFile {Path = string.Empty, SourceCode = value ?? string.Empty});

                    return;
                }

                // Skips the assignment when nothing changed, so no change event marks the instance
                // dirty. Null is stored as an empty string.
                if (sourceCodeFile.SourceCode == value)
                {
                    return;
                }

                sourceCodeFile.SourceCode = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this instance has changed code or referenced modules.
        /// </summary>
        public bool HasChanges
        {
            // Still true after a compile with errors, so a failed build is retried on the next
            // call even though Compile clears hasModifications. Reading it creates empty
            // CompilerResults if none exist.
            get { return this.hasModifications || this.CompilerResults.Errors.HasErrors; }

            set { this.hasModifications = value; }
        }

        /// <summary>
        /// Gets a collection of additional source code files.
        /// </summary>
        public IList<SourceCodeFile> SourceFiles
        {
            get { return this.sourceFiles; }
        }

        /// <summary>
        /// Gets a collection of referenced files.
        /// </summary>
        public IList<string> References
        {
            get { return this.references; }
        }

        /// <summary>
        /// Gets a collection of assemblies referenced from the GAC.
        /// </summary>
        public IList<AssemblyName> GacReferences
        {
            get { return this.gacReferences; }
        }

        /// <summary>
        /// Gets a list of embedded resources.
        /// </summary>
        public IList<string> Resources
        {
            get { return this.resources; }
        }

        /// <summary>
        /// Gets the compiler results.
        /// </summary>
        public CompilerResults CompilerResults
        {
            // Lazily creates empty results, so Errors can be read before any compile without a
            // null check.
            get { return this.codeCompilerResults ?? (this.codeCompilerResults = new CompilerResults(new TempFileCollection())); }
        }

        /// <summary>
        /// Gets or sets the path for where files are generated before being compiled.
        /// </summary>
        public string CompileDirectory
        {
            get
            {
                if (!string.IsNullOrEmpty(this.compileDirectory))
                {
                    // Reading the property creates the directory, so callers can rely on it
                    // existing after any read.
                    Directory.CreateDirectory(this.compileDirectory);
                }

                return this.compileDirectory;
            }

            set
            {
                // Raises the notification only on an actual change.
                if (this.compileDirectory != value)
                {
                    this.compileDirectory = value;
                    RaisePropertyChanged("CompileDirectory");
                }
            }
        }

        /// <summary>
        /// Gets the current temp folder to utilize for misc files.
        /// </summary>
        public static string TempFolder
        {
            get
            {
                if (tempFolder == null)
                {
                    try
                    {
                        tempFolder = Path.Combine(AssemblyResolver.TempDirectory, "DynamicClass");
                        Directory.CreateDirectory(tempFolder);
                    }
                    catch
                    {
                        // If this fallback is taken, CleanupTempDirectories scans the subfolders
                        // of the system temp path. The result is cached for the life of the
                        // process.
                        tempFolder = Path.GetTempPath();
                    }
                }

                return tempFolder;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this object has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return this.isDisposed; }
        }

        #region Compilation and Code Generation

        /// <summary>
        /// Compiles the informaton into an available module.
        /// </summary>
        /// <param name="includeDocumentation">
        /// Whether or not to include documentation.
        /// </param>
        /// <returns>Returns true on success, false otherwise.</returns>
        public bool Compile(bool includeDocumentation = true)
        {
            // Builds optimized only when no debugger is attached, so debugging sessions get
            // unoptimized code.
            return Compile(!Debugger.IsAttached, includeDocumentation);
        }

        /// <summary>
        /// Compiles the informaton into an available module.
        /// </summary>
        /// <param name="releaseBuild">
        /// Whether or not to build in release mode.
        /// </param>
        /// <param name="includeDocumentation">
        /// Whether or not to include documentation.
        /// </param>
        /// <returns>Returns true on success, false otherwise.</returns>
        public bool Compile(bool releaseBuild, bool includeDocumentation)
        {
            return Compile(null, releaseBuild, includeDocumentation);
        }

        /// <summary>
        /// Compiles the informaton into an available module.
        /// </summary>
        /// <param name="outputFileName">
        /// Specifies the final output assembly. 
        /// If the value is not specified, a random output path will be generated.
        /// </param> 
        /// <param name="releaseBuild">
        /// Whether or not to build in release mode.
        /// </param>
        /// <param name="includeDocumentation">
        /// Whether or not to include documentation.
        /// </param>
        /// <returns>Returns true on success, false otherwise.</returns>
        public bool Compile(string outputFileName, bool releaseBuild, bool includeDocumentation)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            // If no changes, just return the compiler results.

            // Return success if no errors found.
            if (!HasChanges && !this.CompilerResults.Errors.HasErrors)
            {
                return true;
            }

            // Make sure our working directory exists.
            var compileDirectory = this.CompileDirectory;

            if (!Directory.Exists(compileDirectory))
            {
                Directory.CreateDirectory(compileDirectory);
            }

            // Without a name, each compile gets a fresh GUID file name. A given name has ".dll"
            // appended below, e.g. "Plugin" becomes "<dir>\Plugin.dll".
            var outputPath = Path.Combine(compileDirectory, string.IsNullOrEmpty(outputFileName) ? Guid.NewGuid().ToString("D") : outputFileName);

            var options = new StringBuilder();

            if (releaseBuild)
            {
                options.Append("/optimize+ ");
            }

            if (includeDocumentation)
            {
                // outputPath is already rooted when the compile directory is, so Path.Combine
                // returns it unchanged and the doc file lands beside the assembly, e.g.
                // "<dir>\<guid>.xml".
                options.AppendFormat(CultureInfo.InvariantCulture, "/doc:\"{0}.xml\"", Path.Combine(compileDirectory, outputPath + string.Empty));
            }

            // keepFiles true keeps the generated sources in the compile directory after compiling.
            this.codeTempFiles = new TempFileCollection(compileDirectory, true);

            this.codeCompilerParameters = new CompilerParameters
            {
                TreatWarningsAsErrors = false,
                WarningLevel = 2,
                IncludeDebugInformation = true,
                GenerateInMemory = false,
                OutputAssembly = outputPath + ".dll",
                TempFiles = this.codeTempFiles,
                CompilerOptions = options.ToString()
            };

            var sourceFiles = new List<string>();

            var baseTempFileName = Path.GetFileNameWithoutExtension(this.codeTempFiles.BasePath);
            var fileIndex = 0;

            foreach (var sourceCodeFile in this.sourceFiles)
            {
                var source = PrepareSourceCode(sourceCodeFile.SourceCode);
                var fileName = fileIndex == 0 ? baseTempFileName : string.Format(CultureInfo.InvariantCulture, "{0}_{1}", baseTempFileName, fileIndex);
                fileIndex++;
                // An empty Path writes "<dir>\<base>.cs", with "_<n>" after the base for every
                // file after the first. Otherwise Path is a subfolder of the
                // compile directory, which must already exist for WriteAllText. The .cs extension
                // is used for both languages.
                var sourcePath = Path.Combine(compileDirectory, string.IsNullOrEmpty(sourceCodeFile.Path) ? fileName + ".cs" : string.Format(CultureInfo.InvariantCulture, "{0}\\{1}.cs", sourceCodeFile.Path, fileName));

                this.codeCompilerParameters.TempFiles.AddFile(sourcePath, true);

                File.WriteAllText(sourcePath, source, Encoding.UTF8);

                sourceFiles.Add(sourcePath);
            }

            var finalRefs = new List<string>();
            var gacReferences = new List<AssemblyName>();

            foreach (var gacReference in this.gacReferences)
            {
                if (string.IsNullOrEmpty(gacReference.CodeBase))
                {
                    // Keep cache so we can resolve most assemblies with subsequent calls...
                    string value;
                    // The shared static cache lets later instances skip the scanner. On a hit,
                    // CodeBase is written back into the caller's AssemblyName, so the next compile
                    // takes the direct path below.
                    if (DynamicGacReferences.TryGetValue(gacReference.FullName, out value))
                    {
                        gacReference.CodeBase = value;
                        finalRefs.Add(value);
                        continue;
                    }

                    gacReferences.Add(gacReference);
                    continue;
                }

                finalRefs.Add(gacReference.CodeBase);
            }

            if (gacReferences.Count > 0)
            {
                // All cache misses are resolved in one batch. The first cached path for a key wins
                // and is never replaced.
                var assemblyLocations = PluginScanner.GetAssemblyPaths(gacReferences);

                foreach (var gacReference in assemblyLocations)
                {
                    if (!DynamicGacReferences.ContainsKey(gacReference.Name))
                    {
                        DynamicGacReferences.Add(gacReference.Name, gacReference.CodeBase);
                    }

                    finalRefs.Add(gacReference.CodeBase);
                }
            }

            // Explicit file references follow the GAC paths in the reference list.
            finalRefs.AddRange(this.references);

            foreach (var reference in finalRefs)
            {
                this.codeCompilerParameters.ReferencedAssemblies.Add(reference);
            }

            // The base type's assembly and this assembly are always referenced, so compiled
            // classes can derive from BaseType.
            this.codeCompilerParameters.ReferencedAssemblies.Add(this.BaseType.Assembly.Location);
            this.codeCompilerParameters.ReferencedAssemblies.Add(typeof(DynamicClass).Assembly.Location);

            // Embed the resources...
            foreach (var resource in this.resources)
            {
                this.codeCompilerParameters.EmbeddedResources.Add(resource);
            }

            this.codeCompilerResults = this.codeProvider.CompileAssemblyFromFile(this.codeCompilerParameters, sourceFiles.ToArray());

            // Cleared even when the build failed; HasChanges still reports the errors through
            // CompilerResults.
            this.HasChanges = false;

            return !this.CompilerResults.Errors.HasErrors;
        }

        /// <summary>
        /// Creates an available instance of the specified class name.
        /// </summary>
        /// <param name="className">
        /// A specific class name to create an instance of.  
        /// You can create instances of any class that is visible to this instance.
        /// </param>
        /// <returns>
        /// The instantiated class type, that you can cast directly to BaseType.
        /// If a compile error happens, null is returned.
        /// </returns>
        public object CreateInstance(string className)
        {
            // Uses the same debugger-based build mode as Compile.
            return CreateInstance(className, !Debugger.IsAttached);
        }

        /// <summary>
        /// Creates an available instance of the specified class name.
        /// </summary>
        /// <param name="className">
        /// A specific class name to create an instance of.  
        /// You can create instances of any class that is visible to this instance.
        /// </param>
        /// <param name="releaseBuild">
        /// Whether or not the method is built in release mode.
        /// </param>
        /// <returns>
        /// The instantiated class type, that you can cast directly to BaseType.
        /// If a compile error happens, null is returned.
        /// </returns>
        public object CreateInstance(string className, bool releaseBuild)
        {
            // Compiles only when something changed; a build failure returns null instead of
            // throwing.
            if (!Compile(releaseBuild, true))
            {
                return null;
            }

            var assembly = this.CompilerResults.CompiledAssembly;

            // className must be the full name including namespace; Assembly.CreateInstance returns
            // null when no such type exists.
            return assembly.CreateInstance(className);
        }

        /// <summary>
        /// Prepares the source code to be compiled, by wrapping into a class, etc.
        /// </summary>
        /// <param name="code">The original source code.</param>
        /// <returns>The wrapped source code, ready for compiling.</returns>
        private string PrepareSourceCode(string code)
        {
            switch (this.Language)
            {
                case Language.CSharp:
                    // Lines whose text after // starts with a letter or @ are left unchanged.
                    // Every other // line gets a prefix, e.g. "  // 1" becomes "//#  // 1", or "'#
                    // // 1" for VB.
                    return CSharpLineCommentStart.Replace(code, CSharpLineCommentStartWithPreprocessorDirective);
                default:
                    return CSharpLineCommentStart.Replace(code, VbLineCommentStartWithPreprocessorDirective);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Deletes temporary files left-over from compilations.
        /// </summary>
        /// <param name="directory">A valid directory where the files exist.</param>
        [DebuggerHidden]
        public void DeleteTempFiles(string directory)
        {
            // Null or empty means there is nothing to clean, so it returns without touching the
            // disk.
            if (string.IsNullOrEmpty(directory))
            {
                return;
            }

            try
            {
                var info = new DirectoryInfo(directory);
                foreach (var file in info.GetFiles())
                {
                    try
                    {
                        // FileShare.Delete with DeleteOnClose removes each file as the stream
                        // closes. Files that cannot be opened are skipped silently.
                        var fstream = new FileStream(file.FullName, FileMode.Open, FileSystemRights.Modify, FileShare.Delete, 0x200, FileOptions.DeleteOnClose);
                        fstream.Close();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes old cached temporary directories.
        /// </summary>
        [DebuggerHidden]
        public static void CleanupTempDirectories()
        {
            try
            {
                var baseDir = new DirectoryInfo(TempFolder);

                foreach (var directory in baseDir.GetDirectories())
                {
                    var now = DateTime.UtcNow;

                    var files = directory.GetFiles("*.*").ToList();

                    // An empty directory passes this test, so it is always removed. Math.Abs also
                    // counts files dated more than 360 minutes in the future as old.
                    if (files.All(fileInfo => Math.Abs((now - fileInfo.LastWriteTimeUtc).TotalMinutes) > 360))
                    {
                        // Remove the entire directory...
                        var inUse = false;

                        foreach (var file in files)
                        {
                            try
                            {
                                // DeleteOnClose deletes each file as it is closed. If a later file
                                // is locked, the loop stops but the files already opened here are
                                // gone, and the directory itself stays.
                                var fstream = new FileStream(file.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0x400, FileOptions.DeleteOnClose);
                                fstream.Close();
                            }
                            catch
                            {
                                inUse = true;
                                break;
                            }
                        }
                        
                        if (!inUse)
                        {
                            // Only top-level files were checked, but Delete(true) also removes
                            // every subfolder and its contents.
                            directory.Delete(true);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Destruction

        /// <summary>
        /// A Destructor, to ensure we clean up some resources.
        /// </summary>
        ~DynamicClass()
        {
            try
            {
                Dispose(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dispose this instance, cleaning up temporary files created.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Our own true dispose method.
        /// </summary>
        /// <param name="disposing">Whether or not we are explicitly disposing.</param>
        [DebuggerStepThrough]
        protected void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            // Set first so that a repeated call, including from the finalizer, returns
            // immediately.
            this.isDisposed = true;
            
            this.codeProvider.Dispose();

            // Nothing was compiled yet, so there are no temp files to consider.
            if (this.codeCompilerParameters == null)
            {
                return;
            }

            this.codeCompilerParameters.TempFiles.KeepFiles = true;

            if (!string.IsNullOrEmpty(this.CompileDirectory))
            {
                return;
            }

            if (this.codeTempFiles == null)
            {
                return;
            }

            DeleteTempFiles(this.codeTempFiles.TempDir);
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Sets up whether or not we have modifications.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void XSetPropertyTrue(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.hasModifications = true;
        }

        /// <summary>
        /// Sets up whether or not we have modifications.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void XSetPropertyTrue(object sender, PropertyChangedEventArgs e)
        {
            this.hasModifications = true;
        }

        #endregion

        #region Static Regex Hack Workarounds

        /// <summary>
        /// A regular expression that matches text preceded by a C# line comment preceded by two slashes.
        /// </summary>
        private static readonly Regex CSharpLineCommentStart = new Regex(@"^\s*//(?<code>\s*[^@A-Za-z].*?|\s*\z)\z".Replace(@"\z", @"$"), RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// A dictionary used for quick resolution of assemblies used...
        /// </summary>
        private static readonly Dictionary<string, string> DynamicGacReferences =
            new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Private Method to assist with preparing code
        /// </summary>
        /// <param name="match">Preparing code</param>
        /// <returns>The preparedcode</returns>
        private static string CSharpLineCommentStartWithPreprocessorDirective(Match match)
        {
            // Prefixes the whole matched line, including its leading whitespace and //.
            return "//#" + match.Value;
        }

        /// <summary>
        /// Private Method to assist with preparing code
        /// </summary>
        /// <param name="match">Preparing code</param>
        /// <returns>The preparedcode</returns>
        private static string VbLineCommentStartWithPreprocessorDirective(Match match)
        {
            // The VB comment mark makes the prefixed line a comment in VB source.
            return "'#" + match.Value;
        }

        #endregion
    }
}

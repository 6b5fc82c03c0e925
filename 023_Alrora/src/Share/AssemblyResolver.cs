/*
 * Hooks the AppDomain's normal and reflection-only assembly resolve events, and answers each
 * request from, in order, event subscribers, a cache of loaded assemblies keyed by versioned file
 * name, embedded manifest resources, and then files in probe directories, the bin folder, the
 * plug-in folder or the GAC. It also writes assembly and attachment bytes into on-disk caches
 * named by version or hash key, guarded by named mutexes, and later reconciles and purges those
 * caches. Nearly all state is static: the single instance is built on first access to Instance,
 * and its constructor fixes RootDirectory and every folder derived from it, so RootDirectory must
 * be set before that. Folder ACL helpers and a size-capped emergency log file complete the class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration.Assemblies;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Alrora.Core;
using Alrora.Share.Entity;
using Alrora.Share.Logger;

namespace Alrora.Share
{
	/// <summary>
	/// Single resolver per AppDomain; the protected constructor is reached only through Instance,
	/// which builds it on first use.
	/// </summary>
	public class AssemblyResolver
	{
		/// <summary>
		/// Last-resort lookup raised by GetAssemblyPath; each handler gets the requested full name
		/// and may return a file path, and the first non-empty path is used.
		/// </summary>
		public delegate string AssemblyLocationDelegate(ResolveEventArgs args);

		private const string KeyAssemblyAttributeName = "AlroraCriticalError.txt";

		#region Private Static Members

		/// <summary>
		/// Simple names, without extension, of every DLL in the bin folder when the instance was
		/// built, compared ignoring case.
		/// </summary>
		private static readonly HashSet<string> alroraAssemblies = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

		private static ILogger _logger;

		private static AssemblyResolver _instance;

		private static readonly object errorLogLock = new object();

		/// <summary>
		/// Key is GetCachedFileName of the assembly name, e.g. "Foo.1.2.3.4.dll"; only normal loads
		/// are stored, never reflection-only ones.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Assembly> LoadedAssemblies = new ConcurrentDictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

		private readonly string _alroraBinDirectory;

		/// <summary>
		/// Searched first by GetAssemblyPath, in the order the directories were added.
		/// </summary>
		private readonly List<string> probeDirectories = new List<string>();

		/// <summary>
		/// Shared by all threads and only changed through Interlocked, so the message cap in
		/// EmergencyLogMessage holds under concurrency.
		/// </summary>
		private static int errorCount;

		/// <summary>
		/// True when the AppDomain's friendly name starts with "Alrora."; GetAssemblyPath then
		/// stops before the plug-in folder, the location handlers and the GAC.
		/// </summary>
		private readonly bool isAlroraDesigner;

		private static string rootDirectory;

		#endregion

		#region Properties

		public static string RootDirectory
		{
			get { return rootDirectory; }
			set
			{
				// The first assignment always succeeds, and assigning the same value again is
				// allowed; only a different value throws once a root is set.
				if (rootDirectory != null && rootDirectory != value)
				{
					throw new Exception(
						string.Format(
							"Root directory cannot be switched after it has been used. [Previous:{0}]",
							rootDirectory));
				}
				rootDirectory = value;
			}
		}

		public static string BackupDirectory { get; private set; }

		public static string PluginDirectory { get; private set; }

		public static string AttachmentDirectory { get; private set; }

		public static string ReflectionDataDirectory { get; private set; }

		public static string TempDirectory { get; private set; }

		public static string LogDirectory { get; private set; }

		public static string ChangeTrackingDirectory { get; private set; }

		public static string CodeSnippetsDirectory { get; private set; }

		public static string LocalDbDirectory { get; private set; }

		public static string LocalDbBackupDirectory { get; private set; }

		public static string ApplicationName { get; private set; }

		public static Guid ExecutionGroupKey { get; set; }

		#endregion

		#region Static Methods

		/// <summary>
		/// Touching Instance forces construction, which hooks the resolve events and assigns
		/// _logger, so the log call after it relies on that order.
		/// </summary>
		public static void Initialize()
		{
			var instance = Instance;
			_logger.DebugFormat("AssemblyResolver Initialized. [RootDir:{0}] [Debugger:{1}]", RootDirectory,
				instance.isAlroraDesigner ? "Attached" : null);
		}

		#region Assembly Type and Cache Methods

		public static AssemblyResolver Instance
		{
			// The constructor hooks the resolve events, so the first read of this property is what
			// activates resolution.
			get { return _instance ?? (_instance = new AssemblyResolver()); }
		}

		/// <summary>
		/// The constructor assigns PluginDirectory unconditionally, so a value set here before the
		/// first Instance access is replaced when the instance is built.
		/// </summary>
		public static void SetPluginDirectory(string path)
		{
			PluginDirectory = path;
		}

		public static bool IsAlroraAssembly(Assembly assembly)
		{
			// Decides by the presence of the marker attribute on the loaded assembly.
			return assembly.GetCustomAttribute<AlroraAssemblyAttribute>() != null;
		}

		public static bool IsAlroraAssembly(string file)
		{
			// E.g. "C:\bin\Foo.dll" becomes "Foo", which is then looked up among the bin folder
			// names collected by the constructor.
			file = Path.GetFileNameWithoutExtension(file);
			return alroraAssemblies.Contains(file);
		}

		public static bool IsAlroraAssembly(AssemblyFile af)
		{
			if (af.AssemblyName == null)
				return false;
			return IsAlroraAssembly(af.AssemblyName.Name);
		}

		#endregion

		public static event AssemblyLocationDelegate OnAssemblyLocationNotFound;

		/// <summary>
		/// Subscribers are asked first on every resolve; the first one that sets Assembly on the
		/// shared event args ends the search.
		/// </summary>
		public static event EventHandler<AlroraResolveEventArgs> OnAssemblyResolve;

		#endregion

		#region Constructor

		/// <summary>
		/// Any exception is written to the emergency log and swallowed, so the directory properties
		/// assigned after the failing step stay null.
		/// </summary>
		protected AssemblyResolver()
		{
			try
			{
				AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
				AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += OnReflectionOnlyResolveAssembly;

				isAlroraDesigner = AppDomain.CurrentDomain.FriendlyName.StartsWith("Alrora.");
				string pn = Process.GetCurrentProcess().ProcessName;
				// Running under the Visual Studio hosting process gives a name like "App.vshost",
				// which is trimmed to "App" so the temp folder and the "alrora" check in
				// VerifyPluginCache see the real name.
				ApplicationName = pn.EndsWith(".vshost") ? Path.GetFileNameWithoutExtension(pn) : pn;

				_alroraBinDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				foreach (string assemblyFile in Directory.EnumerateFiles(_alroraBinDirectory, "*.dll"))
				{
					alroraAssemblies.Add(Path.GetFileNameWithoutExtension(assemblyFile));
				}

				_logger = LogManager.GetLogger(typeof(AssemblyResolver).FullName);

				if (RootDirectory == null)
				{
					// Default root is an "Alrora" folder under the machine-wide application data
					// folder; going through the setter locks it against later changes.
					RootDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
						"Alrora");
				}

				PluginDirectory = Path.Combine(RootDirectory, @"plugins");
				Directory.CreateDirectory(PluginDirectory);

				AttachmentDirectory = Path.Combine(RootDirectory, @"attachments");
				Directory.CreateDirectory(AttachmentDirectory);

				BackupDirectory = Path.Combine(RootDirectory, @"backups");
				Directory.CreateDirectory(BackupDirectory);

				ReflectionDataDirectory = Path.Combine(RootDirectory, @"reflection");
				Directory.CreateDirectory(ReflectionDataDirectory);

				// Log, change tracking and code snippet paths are only computed here; unlike the
				// others, these folders are not created.
				LogDirectory = Path.Combine(RootDirectory, @"logs");
				ChangeTrackingDirectory = Path.Combine(RootDirectory, @"change_tracking");
				CodeSnippetsDirectory = Path.Combine(RootDirectory, @"code_snippets");

				LocalDbDirectory = Path.Combine(RootDirectory, "localdb");
				Directory.CreateDirectory(LocalDbDirectory);

				LocalDbBackupDirectory = Path.Combine(LocalDbDirectory, @"backups");
				Directory.CreateDirectory(LocalDbBackupDirectory);

				// Each process name gets its own folder, e.g. root\temp\App, which
				// CleanupTempDirectories later clears.
				TempDirectory = Path.Combine(RootDirectory, Path.Combine("temp", ApplicationName));
				Directory.CreateDirectory(TempDirectory);
			}
			catch (Exception ex)
			{
				EmergencyLogMessage("AssemblyResolver constructor exception thrown. {0}", ex);
			}
		}

		#endregion

		public void AddProbeDirectory(string path, bool create)
		{
			// Normalising to a full path lets relative and absolute spellings of one folder count
			// as the same entry.
			string pathToAdd = Path.GetFullPath(path);
			if (create)
				Directory.CreateDirectory(pathToAdd);
			// All over an empty list is true, so the first directory is always added; later ones
			// are added only if no entry matches ignoring case.
			if (probeDirectories.All(p => string.Compare(p, pathToAdd, StringComparison.OrdinalIgnoreCase) != 0))
			{
				probeDirectories.Add(pathToAdd);
			}
		}

		public void RemoveProbeDirectory(string path)
		{
			string pathToRemove = Path.GetFullPath(path);
			if (probeDirectories.Any(p => string.Compare(p, pathToRemove, StringComparison.OrdinalIgnoreCase) == 0))
			{
				probeDirectories.Remove(pathToRemove);
			}
		}

		public static AppDomain CreateAppDomain(string name)
		{
			// The new domain shares this base directory, probes the plug-in folder as its private
			// bin path and runs OnInitializeDomain at start, so it installs its own resolver.
			AppDomainSetup ads = new AppDomainSetup
			{
				ApplicationBase =
					AppDomain.CurrentDomain.BaseDirectory,
				PrivateBinPath =
					PluginDirectory,
				AppDomainInitializer =
					OnInitializeDomain
			};
			return AppDomain.CreateDomain(name, AppDomain.CurrentDomain.Evidence, ads);
		}

		public Assembly Resolve(AssemblyName name)
		{
			// Goes straight to the built-in search, skipping OnAssemblyResolve subscribers, with
			// this assembly as the requester.
			return OnResolveAssembly(this, new ResolveEventArgs(name.FullName, Assembly.GetExecutingAssembly()), false);
		}

		private Assembly OnReflectionOnlyResolveAssembly(object sender, ResolveEventArgs args)
		{
			// Subscribers get the first chance; the built-in reflection-only search runs only if
			// none of them supplied an assembly.
			return (RaiseAssemblyResolve(sender, args, true) ?? OnResolveAssembly(sender, args, true));
		}

		private Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
		{
			return (RaiseAssemblyResolve(sender, args, false) ?? OnResolveAssembly(sender, args, false));
		}

		private Assembly RaiseAssemblyResolve(object sender, ResolveEventArgs args, bool reflectionOnly)
		{
			// When no one subscribes, null falls through to the built-in search in the caller.
			var handler = OnAssemblyResolve;
			if (handler != null)
			{
				var eventArgs = new AlroraResolveEventArgs(args, reflectionOnly);
				var handlers = OnAssemblyResolve.GetInvocationList();
				for (var i = 0; i < handlers.Length; i++)
				{
					// Handlers run in subscription order on one shared args object; once one sets
					// Assembly, later handlers are not invoked.
					handlers[i].DynamicInvoke(sender, eventArgs);
					if (eventArgs.Assembly != null)
						return eventArgs.Assembly;
				}
			}
			return null;
		}

		public static Assembly LoadAssembly(AssemblyName assemblyName, bool ignoreVersion)
		{
			// With ignoreVersion, a failed exact lookup falls back to the first assembly with the
			// same simple name, first in the cache, whose enumeration order is unspecified, then
			// in the AppDomain's loaded assemblies.
			var assembly = Instance.OnResolveAssembly(assemblyName, false);
			if (assembly == null && ignoreVersion)
			{
				foreach (var asm in LoadedAssemblies.Values)
				{
					var n = asm.GetName();
					if (string.Compare(assemblyName.Name, n.Name, StringComparison.OrdinalIgnoreCase) == 0)
					{
						assembly = asm;
						break;
					}
				}
				if (assembly == null)
				{
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
					{
						var n = asm.GetName();
						if (string.Compare(assemblyName.Name, n.Name, StringComparison.OrdinalIgnoreCase) == 0)
						{
							assembly = asm;
							break;
						}
					}
				}
			}
			return assembly;
		}

		/// <summary>
		/// Search order is cache, cache seeded from the AppDomain, the architecture-specific test
		/// assembly, embedded resources and then a file path; a hit from a normal load is cached in
		/// the finally block.
		/// </summary>
		private Assembly OnResolveAssembly(AssemblyName a, bool useReflectionOnlyLoad)
		{
			Assembly rvalue = null;
			var cachedName =
				GetCachedFileName(a);

			// Reflection-only lookups neither read nor write the cache, so a reflection-only
			// assembly is never handed back for a normal load.
			if (!useReflectionOnlyLoad && LoadedAssemblies.TryGetValue(cachedName, out rvalue))
				return rvalue;

			// The cache is seeded only while it is empty, i.e. on the first miss; assemblies
			// loaded by other means later are picked up only through the ignoreVersion fallback in
			// LoadAssembly.
			if (!useReflectionOnlyLoad && LoadedAssemblies.Count == 0)
			{
				foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					// If two loaded assemblies map to one key, the one enumerated last wins.
					LoadedAssemblies.AddOrUpdate(
						GetCachedFileName(loadedAssembly.GetName()),
						(_) => loadedAssembly,
						(_, l) => loadedAssembly);
				}

				if (LoadedAssemblies.TryGetValue(cachedName, out rvalue))
					return rvalue;
			}

			_logger.DebugFormat("Looking for assembly {0}", a);

			if (string.Compare(a.Name, "Alrora.Test", StringComparison.OrdinalIgnoreCase) == 0)
			{
				var path = Path.Combine(
					Path.Combine(
						_alroraBinDirectory,
						IntPtr.Size == 4 ? "x86" : "amd64"),
								 "Test.dll");

				try
				{
					rvalue = Assembly.LoadFile(path);
					return rvalue;
				}
				catch (Exception ex)
				{
					// A failed load is only logged; the search goes on to the general steps below.
					_logger.ErrorFormat(5509, "Unable to load cross-64bit assembly [Path: {0}] [Ex: {1}]", path,
										ex.GetExceptionChain());
				}
			}

			try
			{
				rvalue = ResolveFromManifest(a);

				if (rvalue == null)
				{
					string path;
					try
					{
						// An empty string from GetAssemblyPath means the GAC holds a match; like
						// null, it skips the load here and leaves rvalue null, so the runtime's
						// own binding takes over.
						path = GetAssemblyPath(a, true);
						if (!string.IsNullOrEmpty(path))
						{
							rvalue = useReflectionOnlyLoad
										 ? Assembly.ReflectionOnlyLoadFrom(path)
										 : Assembly.LoadFile(path);
						}
					}
					catch (Exception ex)
					{
						// A ThreadAbortException is not logged; the runtime rethrows it at the end
						// of the catch anyway.
						if (!(ex is ThreadAbortException))
						{
							_logger.ErrorFormat(5341, "Unable to load the full assembly name. [an:{0}] [Ex:{1}]", a,
												ex.GetExceptionChain());
						}
					}
				}
			}
			finally
			{
				if (!useReflectionOnlyLoad && rvalue != null)
					LoadedAssemblies.TryAdd(cachedName, rvalue);
			}
			return rvalue;
		}

		private Assembly OnResolveAssembly(object sender, ResolveEventArgs args, bool useReflectionOnlyLoad)
		{
			AssemblyName an = new AssemblyName(args.Name);

			// Requests for names ending in this suffix or in ".Resources" are refused at once,
			// before any cache or disk lookup.
			if (an.Name.EndsWith("DotNetReactor.Cg3o9e", StringComparison.OrdinalIgnoreCase))
				return null;

			if (an.Name.EndsWith(".Resources", StringComparison.OrdinalIgnoreCase))
				return null;

			var rvalue = OnResolveAssembly(an, useReflectionOnlyLoad);
			if (rvalue == null)
			{
				_logger.DebugFormat("{0} resolved request for assembly by name:{1}", args.RequestingAssembly, args.Name);
			}
			return rvalue;
		}

		/// <summary>
		/// Returns a path, null when running as the designer after the bin folder misses, or an
		/// empty string for a GAC match, a miss or any error; callers treat null and empty alike.
		/// </summary>
		public string GetAssemblyPath(AssemblyName assemblyName, bool inspectGac = true)
		{
			try
			{
				string assemblyBaseName =
					GetCachedFileName(assemblyName);

				foreach (string probeDir in probeDirectories)
				{
					string proposedPath = Path.Combine(
						probeDir, assemblyName.Name + ".dll");

					if (File.Exists(proposedPath))
					{
						AssemblyName asmName =
							AssemblyName.GetAssemblyName(proposedPath);

						// FullName includes version, culture and public key token, so a file with
						// only the same simple name is rejected here.
						if (asmName.FullName == assemblyName.FullName)
						{
							return proposedPath;
						}
					}

					// Falls back to the versioned cache name, e.g. "Foo.1.2.3.4.dll", which is
					// accepted without checking its metadata.
					proposedPath = Path.Combine(probeDir, assemblyBaseName);

					if (File.Exists(proposedPath))
					{
						return proposedPath;
					}

				}

				string alroraAssemblyPath = Path.Combine(
					_alroraBinDirectory, assemblyName.Name + ".dll");

				if (File.Exists(alroraAssemblyPath))
				{
					AssemblyName asmName =
									 AssemblyName.GetAssemblyName(
									 alroraAssemblyPath);

					// A file in the bin folder whose name starts with "Alrora." is taken whatever
					// its version. Any other file there must match the full name exactly.
					if (asmName != null && (asmName.Name.StartsWith("Alrora.", StringComparison.OrdinalIgnoreCase) ||
					   asmName.FullName == assemblyName.FullName))
					{
						return alroraAssemblyPath;
					}
				}

				// If file exists in the application base directory, use it.

				string localFilePath = Path.Combine(_alroraBinDirectory, assemblyBaseName);

				if (File.Exists(localFilePath))
				{
					return localFilePath;
				}


				/* Bypass pulling in the private bin assembly if this app domain
				 * was created during alrora designer development. Instead,
				 * allow the application to fall back and resolve itself from
				 * the regular source vs temp copy in the private bin directory.
				 */

				if (isAlroraDesigner)
					return null;

				string attempt2Path = Path.Combine(PluginDirectory, assemblyBaseName);
				if (File.Exists(attempt2Path))
				{
					return attempt2Path;
				}

				// Reached only when no probe, bin or cached plug-in file matched.
				if (OnAssemblyLocationNotFound != null)
				{
					var args = new ResolveEventArgs(assemblyName.FullName, null);

					foreach (Delegate h in OnAssemblyLocationNotFound.GetInvocationList())
					{
						string path = h.DynamicInvoke(args) as string;

						if (!string.IsNullOrEmpty(path))
						{
							return path;
						}
					}
				}

				// If file is signed and found in the gac, return an empty string (it will be resolved automatically)

				var nameBytes = assemblyName.GetPublicKeyToken();

				try
				{
					// Only strong-named requests, those with a non-empty public key token, are
					// checked against the GAC.
					if (inspectGac && nameBytes != null && nameBytes.Length > 0)
					{
						var e = new AssemblyCacheEnum(assemblyName.Name);
						string s;

						while ((s = e.GetNextAssembly()) != null)
						{

							var name2 = new AssemblyName(s);

							// Only the version is compared; a GAC entry of the same version means
							// the runtime can bind it itself.
							if (assemblyName.Version == name2.Version)
								return String.Empty;
						}
					}
				}
				catch
				{
					// ignored
				}

				// The last file tried is the unversioned "Name.dll" in the plug-in folder.
				attempt2Path = Path.Combine(PluginDirectory, assemblyName.Name) + ".dll";

				if (File.Exists(attempt2Path))
				{
					return attempt2Path;
				}

				_logger.DebugFormat(
							"Failed to find file for assembly {0}",
							assemblyName.Name
					);

			}

			catch (Exception ex)
			{
				if (!(ex is ThreadAbortException))
				{
					_logger.ErrorFormat(5314, "Error trying to locate assembly {0} because ( {1} ", assemblyName.Name,
										ex.GetExceptionChain());
				}
			}

			return string.Empty;
		}

		private AssemblyName GetLatestVersion(AssemblyName a)
		{
			var path = Directory.GetFileSystemEntries(PluginDirectory, a + ".dll*");

			if (path.Length == 0)
			{
				return null;
			}

			var variants = new List<Version>(path.Length);
			foreach (var match in Directory.GetFileSystemEntries(PluginDirectory, a + ".dll*"))
			{
				var segments = match.Split('.');
				try
				{
					var version = new Version(int.Parse(segments[segments.Length - 5]), int.Parse(segments[segments.Length - 4]),
											  int.Parse(segments[segments.Length - 3]), int.Parse(segments[segments.Length - 2]));
					variants.Add(version);
				}
				catch
				{
					_logger.DebugFormat("Error identifying file version for {0}", match);
				}
			}

			if (variants.Count == 0)
			{
				return null;
			}

			Version latest = variants.Max();
			var reVersioned = AssemblyName.GetAssemblyName(a.FullName);
			reVersioned.Version = latest;
			return reVersioned;
		}

		public Assembly ResolveFromManifest(AssemblyName assemblyName)
		{
			var searchString = assemblyName.Name + ".dll";
			var currentAssembly = Assembly.GetExecutingAssembly();
			string[] resources = currentAssembly.GetManifestResourceNames();
			// Takes the first resource whose name ends with "Name.dll" ignoring case, e.g.
			// "X.Y.Foo.dll" for Foo.
			var hit = resources.FirstOrDefault(r => r.EndsWith(searchString, StringComparison.InvariantCultureIgnoreCase));
			if (hit == null)
				return null;
			// Found the assembly, load it into the assembly bytes
			using (var resourceStream = currentAssembly.GetManifestResourceStream(hit))
			{
				if (resourceStream == null)
					return null;
				var buffer = new byte[resourceStream.Length];
				resourceStream.Read(buffer, 0, buffer.Length);
				// Loaded from a byte array, so the result has no file location.
				return Assembly.Load(buffer);
			}
		}

		public List<String> CacheAssemblies(IEnumerable<AssemblyFile> references, string destination = null)
		{
			// Entries without bytes or backed by resources are skipped; the returned paths follow
			// the order of the remaining entries.
			return references.Where(a => a.CompressedFileBytes != null && !a.IsResource)
							 .Select(a => Instance.CacheAssembly(a, destination)).ToList();
		}

		public string CacheAssembly(AssemblyFile assemblyFile, string destination = null)
		{
			if (assemblyFile.IsResource)
				throw new Exception(string.Format("{0} cannot be cached because it is resource backed.",
					assemblyFile.AssemblyNameString));

			// Without bytes, the source must be an existing file, since it is moved into the cache
			// below.
			if (assemblyFile.CompressedFileBytes == null)
			{
				if (string.IsNullOrEmpty(assemblyFile.Path))
					throw new Exception(string.Format("{0} cannot be cached because it does not have a file name for caching.",
					assemblyFile.AssemblyNameString));
				if (!File.Exists(assemblyFile.Path))
					throw new Exception(string.Format("{0} cannot be cached because it the file doesn't exist.",
					assemblyFile.AssemblyNameString));
			}

			if (destination == null) destination = PluginDirectory;
			AssemblyName an = new AssemblyName(assemblyFile.AssemblyNameString);

			var fileName = GetCachedFileName(an);

			// A named mutex is shared by every process on the machine, so concurrent caches of one
			// assembly name take turns; after a 30 second timeout the work goes ahead without the
			// lock, and only an acquired lock is released.
			using (Mutex m = new Mutex(false, an.Name))
			{
				bool hasHandle = m.WaitOne(30000, false);
				try
				{
					var destinationName =
						Path.Combine(destination, fileName);
					// An existing cached copy is kept and its path returned; when it collides,
					// RenameToOld swaps in the new bytes. Any error during that check is logged
					// and the existing path is still returned.
					if (File.Exists(destinationName))
					{
						try
						{
							var existing = AssemblyFile.CreateFrom(destinationName, false);

							if (assemblyFile.CollidesWith(existing))
							{
								_logger.InfoFormat(
										 "Overwriting existing assembly '{0}' [{1} {2}] with [{3} {4}]",
										 Path.GetFileName(destinationName), existing.FileVersion,
										 existing.BuildDateTime, assemblyFile.FileVersion,
										 assemblyFile.BuildDateTime);

								RenameToOld(assemblyFile);
							}

							return destinationName;
						}
						catch (Exception ex)
						{
							_logger.ErrorFormat(5342, "Unable to determine if we should overwrite assembly. [ {0}", ex.GetExceptionChain());
							return destinationName;
						}
					}

					var cachedPath = Path.Combine(destination, fileName);

					if (File.Exists(assemblyFile.Path) && assemblyFile.CompressedFileBytes == null)
					{
						// The source file is moved, not copied, so it no longer exists at its
						// original path afterwards.
						File.Move(assemblyFile.Path, cachedPath);
					}
					else
					{
						// Bytes are written to a ".temp" file first, so the final name appears
						// only after the write is complete.
						string tp = cachedPath + ".temp";
						File.WriteAllBytes(tp, assemblyFile.GetFileBytes());
						File.Move(tp, cachedPath);
					}

					SecureFileAcl(cachedPath);

					return cachedPath;
				}

				catch (Exception ex)
				{
					_logger.ErrorFormat(5109, "Unable to cache assembly {0} because of {1}", assemblyFile.AssemblyNameString, ex);
					throw;
				}
				finally
				{
					if (hasHandle)
						m.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Links each file to its cached copy and renames any colliding cached copy to ".old", then
		/// deletes old copies. Only in the process named "alrora" does it also delete every plugin
		/// file that is neither listed nor ".old".
		/// </summary>
		public static void VerifyPluginCache(System.Collections.Generic.List<AssemblyFile> assemblyFiles)
		{
			var lookup = new Dictionary<string, AssemblyFile>(StringComparer.OrdinalIgnoreCase);
			var files = new List<string>();

			foreach (AssemblyFile af in assemblyFiles)
			{
				var filePath = GetCachedFilePath(af.AssemblyName);
				if (!File.Exists(filePath)) continue;
				af.Path = filePath;
				lookup.Add(filePath, af);
				files.Add(filePath);
			}

			if (lookup.Count != 0)
			{
				foreach (var path in files)
				{
					try
					{
						var localAsm = AssemblyFile.CreateFrom(path, false);
						AssemblyFile otherAsm;
						// Entries are keyed by the cached path set just above; the file now on
						// disk is compared with its listed entry, and on a collision that file is
						// set aside with a random ".old" suffix.
						if (lookup.TryGetValue(localAsm.Path, out otherAsm) && otherAsm.CollidesWith(localAsm))
						{
							_logger.WarnFormat(5347, "Assembly collision. [Local:{0}] [New:{1}]", localAsm, otherAsm);
							RenameAssemblyToOld(otherAsm.Path);
						}
					}
					catch (Exception ex)
					{
						_logger.ErrorFormat(5344, "Unable to process local assembly. [Path:{0}] [Ex:{1}", path,
							ex.GetExceptionChain());
					}
				}
			}

			// Files from RenameToOld (*.old.<random>.dll) are deleted here, while those from
			// RenameAssemblyToOld end in ".old" and survive the sweep below.
			CleanupOldAssemblies();
			if (string.Compare(ApplicationName, "alrora", StringComparison.OrdinalIgnoreCase) != 0)
				return;

			foreach (var file in Directory.EnumerateFiles(PluginDirectory))
			{
				var extension = Path.GetExtension(file);
				// Every other plug-in file whose full path is not a listed, existing cached path
				// is deleted; files in use fail silently.
				if (!lookup.ContainsKey(file) && string.Compare(extension, ".old", StringComparison.OrdinalIgnoreCase) != 0)
				{
					try
					{
						File.Delete(file);
					}
					catch
					{
						// ignored
					}
				}
			}
		}

		private static void RenameAssemblyToOld(string path)
		{
			// E.g. Foo.1.2.3.4.dll becomes Foo.1.2.3.4.dll.<random>.old, so names never clash
			// between runs.
			var newPath = string.Format("{0}.{1}.old", path,
							  Path.GetRandomFileName());
			try
			{
				File.Move(path, newPath);
			}
			catch (Exception ex)
			{
				_logger.ErrorFormat(5345, "Unable to rename original assembly during configuration synchronization. [Path:{0}] [Ex:{1}", path, ex.GetExceptionChain());
			}
		}

		public static void RenameToOld(AssemblyFile assemblyFile)
		{
			if (assemblyFile == null)
				throw new ArgumentException("Must specify AssemblyFile to compare.", "assemblyFile");

			if (assemblyFile.CompressedFileBytes == null)
				throw new ArgumentException("AssemblyFile must be a CA or HA assembly file with binary bytes.", "assemblyFile");

			// Only the plug-in folder copy is checked; nothing happens if it is absent or does not
			// collide.
			string expectedPath = GetCachedFilePath(assemblyFile.AssemblyName);
			if (!File.Exists(expectedPath))
				return;
			var cachedfile = AssemblyFile.CreateFrom(expectedPath, false);
			if (!assemblyFile.CollidesWith(cachedfile))
				return;

			// CacheAssembly takes a mutex of the same name on this thread; mutex ownership is
			// recursive, so that inner wait does not block.
			using (Mutex m = new Mutex(false, assemblyFile.AssemblyName.Name))
			{
				bool hasHandle = m.WaitOne(30000, false);
				// The ".dll" ending makes the set-aside file match the "*.old.?*.dll" patterns
				// used by CleanupOldAssemblies and PurgeAssembliesMarkedOld.
				string oldName = expectedPath + ".old." + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".dll";
				try
				{
					File.Move(expectedPath, oldName);
					Alrora.Share.AssemblyResolver.Instance.CacheAssembly(assemblyFile);
				}
				catch (Exception ex)
				{
					_logger.ErrorFormat(5315, "Problem renaming local assembly. Hot Augments may not function. [a:{0}] [e:{1}]",
						assemblyFile.AssemblyName, ex);
					// If the new copy cannot be cached, the old file is moved back to its cached
					// name before the exception is rethrown.
					File.Move(oldName, expectedPath);
					throw;
				}
				finally
				{
					if (hasHandle)
						m.ReleaseMutex();
				}
			}
		}

		private static void CleanupOldAssemblies()
		{
			// Deletion fails while a file is still loaded, so such files stay until a later
			// cleanup.
			var oldFiles = Directory.GetFiles(PluginDirectory, "*.old.?*.dll");
			foreach (var oldFile in oldFiles)
			{
				try
				{
					File.Delete(oldFile);
				}
				catch
				{

				}
			}
		}

		public static string GetCachedFilePath(AssemblyName name)
		{
			return Path.Combine(PluginDirectory, GetCachedFileName(name));
		}

		public static string GetCachedFileName(AssemblyName assemblyName)
		{
			return assemblyName.Version == null
					   ? string.Format("{0}.{1}.dll", assemblyName.Name, "0.0.0.0")
					   : string.Format("{0}.{1}.dll", assemblyName.Name, assemblyName.Version);
		}

		public string CacheAttachment(Attachment attachment, string destination = null)
		{
			if (attachment.CompressedFileBytes == null)
				throw new Exception(string.Format("Attachment {0} cannot be cached because it does not have any file content.",
					attachment.Name));

			if (destination == null) destination = AttachmentDirectory;
			var attachmentFileName =
				GetAttachmentCachedNameForAttachment(attachment);

			// Locks on the cached file name across processes and waits without a timeout.
			using (Mutex m = new Mutex(false, attachmentFileName))
			{
				bool hasHandle = m.WaitOne();
				try
				{
					var destinationName =
						Path.Combine(destination, attachmentFileName);

					// An existing file is never overwritten, because the hash key in its name ties
					// it to its content.
					if (!File.Exists(destinationName))
					{
						var temp = destinationName + ".temp";
						File.WriteAllBytes(temp, attachment.GetFileBytes());
						File.Move(temp, destinationName);
						SecureFileAcl(destinationName);
					}

					return destinationName;
				}

				catch (Exception ex)
				{
					_logger.ErrorFormat(5179, "Unable to cache attachment {0} because of {1}", attachment.Name, ex);
					throw;
				}
				finally
				{
					if (hasHandle)
						m.ReleaseMutex();
				}
			}
		}

		private static string GetAttachmentCachedNameForAttachment(Attachment a)
		{
			// E.g. "report.pdf" with hash key K becomes "report.K.pdf"; a name that already
			// contains K keeps only its file name part.
			return a.Name.Contains(a.AttachmentHashKey.ToString())
					   ? Path.GetFileName(a.Name)
					   : Path.GetFileNameWithoutExtension(a.Name) + "." +
						 a.AttachmentHashKey + Path.GetExtension(a.Name);
		}

		public string GetAttachmentFile(Guid attachmentKey)
		{
			// Returns the first file whose path contains the key's text, or null when none does.
			return Directory.GetFiles(AttachmentDirectory).FirstOrDefault(a => a.Contains(attachmentKey.ToString()));
		}

		public List<string> CacheAttachments(IEnumerable<Attachment> attachments, string destination = null)
		{
			return attachments.Where(a => a.CompressedFileBytes != null)
							   .Select(a => Instance.CacheAttachment(a, destination)).ToList();
		}

		#region Private methods

		/// <summary>
		/// Deletes the cached plug-in assemblies; they are cached again from the database when
		/// needed. Files in use are skipped.
		/// </summary>
		public void PurgePluginFolder()
		{
			DeleteContents(PluginDirectory);
		}

		/// <summary>
		/// Deletes the reflection data gathered by plug-in scans; the next scan rebuilds it.
		/// </summary>
		public void PurgeReflectionData()
		{
			DeleteContents(ReflectionDataDirectory);
		}

		/// <summary>
		/// Deletes the cached assemblies that RenameToOld set aside (*.old.*.dll), once nothing
		/// holds them any more.
		/// </summary>
		public static void PurgeAssembliesMarkedOld()
		{
			if (PluginDirectory == null || !Directory.Exists(PluginDirectory))
				return;
			foreach (var file in Directory.GetFiles(PluginDirectory, "*.old.*.dll"))
			{
				try
				{
					File.Delete(file);
				}
				catch
				{ //The file could be loaded, so ignore
				}
			}
		}

		/// <summary>
		/// A null or missing path does nothing; top-level files go first, then each subfolder with
		/// everything in it, and any item that fails is left in place.
		/// </summary>
		private static void DeleteContents(string path)
		{
			if (path == null || !Directory.Exists(path))
				return;
			foreach (var file in Directory.GetFiles(path))
			{
				try
				{
					File.Delete(file);
				}
				catch
				{ //The file could be locked, so ignore
				}
			}
			foreach (var directory in Directory.GetDirectories(path))
			{
				try
				{
					Directory.Delete(directory, true);
				}
				catch
				{ //The directory could be locked, so ignore
				}
			}
		}

		public void CleanupTempDirectories()
		{
			CleanupTempDirectories(Path.Combine(RootDirectory, "temp"));
		}

		[DebuggerHidden]
		private void CleanupTempDirectories(string path)
		{
			try
			{
				var di = new DirectoryInfo(path);
				var fiList = di.GetFiles("*.cnx");
				foreach (var fd in fiList)
				{
					try
					{
						fd.Delete();
					}
					catch
					{
						//ignored
					}
				}

				var diList = di.GetDirectories();
				foreach (var directory in diList)
				{
					CleanupTempDirectories(directory.FullName);
					try
					{
						directory.Delete(true);
					}
					catch
					{ //The directory could be locked, so ignore
					}
				}
			}
			catch
			{ //The directory could be locked, so ignore
			}
		}

		/// <summary>
		/// Runs inside the new AppDomain created by CreateAppDomain; statics are per AppDomain, so
		/// this builds a separate resolver there.
		/// </summary>
		private static void OnInitializeDomain(string[] args)
		{
			Initialize();
		}

		#endregion

		/// <summary>
		/// Adds a world access control rule to a directory object and all folders and files
		/// </summary>
		/// <param name="directory"></param>
		public static void UpdateFolderSecurity(DirectoryInfo directory)
		{
			try
			{
				directory.Create();
				DirectorySecurity securityRules = Directory.GetAccessControl(directory.FullName);
				SecurityIdentifier everyOneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				// InheritOnly makes the Everyone full-control rule apply to the folder's child
				// files and subfolders but not to the folder object itself.
				var rule = new FileSystemAccessRule(everyOneSid, FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly,
					AccessControlType.Allow);
				securityRules.AddAccessRule(rule);
				Directory.SetAccessControl(directory.FullName, securityRules);
			}
			catch (Exception ex)
			{
				_logger.ErrorFormat(5736, "Unable to update world permissions on folders due to ( {0} ) ",
					ex.GetExceptionChain());
			}
			// Runs even if the rule could not be added, so existing files and subfolders still
			// have inheritance turned on.
			SetFileSecurity(directory);
		}

		private static void SecureFileAcl(string file)
		{
			try
			{
				FileSecurity security = File.GetAccessControl(file);
				// Turns off protection so the file inherits its parent folder's inheritable rules,
				// such as the one UpdateFolderSecurity adds; the second argument has no effect
				// when protection is off.
				security.SetAccessRuleProtection(false, false);
				File.SetAccessControl(file, security);
			}
			catch (Exception ex)
			{
				_logger.ErrorFormat(5737, "Unable to secure file due to ( {0} ) ", ex.GetExceptionChain());
			}
		}

		private static void SetFileSecurity(DirectoryInfo d)
		{
			foreach (FileInfo file in d.EnumerateFiles())
			{
				SecureFileAcl(file.FullName);
			}
			foreach (DirectoryInfo directory in d.EnumerateDirectories())
			{
				SecureFileAcl(directory.FullName);
				SetFileSecurity(directory);
			}
		}

		public static void EmergencyLogMessage(string message, params object[] args)
		{
			try
			{
				// Only calls numbered 1 to 99 write anything, so at most 99 messages are logged
				// per AppDomain; the count also rises for calls that fail.
				int count = Interlocked.Increment(ref errorCount);
				const int countMax = 100;
				if (count < countMax)
				{
					string path = LogDirectory;
					if (path == null)
					{
						path = Path.GetTempPath();
					}

					path = Path.Combine(path, "EmergencyLog.txt");
					// The lock orders writers within the process, and FileShare.ReadWrite lets
					// other processes open the file at the same time.
					lock (errorLogLock)
					{
						using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
						using (StreamWriter writer = new StreamWriter(stream))
						{
							// Above 10 MiB (10485760 bytes) the file is emptied and started again;
							// otherwise writing appends at the end.
							if (stream.Length > 10485760L)
							{
								stream.SetLength(0L);
							}
							else
							{
								stream.Seek(0L, SeekOrigin.End);
							}
							writer.Write("{0} - ", DateTime.Now);

							try
							{
								// A message containing literal braces makes the formatted write
								// throw; the fallback writes the raw message followed by the
								// arguments.
								writer.WriteLine(message, args);
							}
							catch
							{
								// We can't format the message like  "This is an {important} message" because of
								// the brackets formatting issue, so we have a backup of just dumping everything

								writer.Write(message);
								writer.Write(args.Stringify());
							}


							writer.WriteLine();
						}
					}

					// Uses the same format as above; if it throws, the outer catch reports the
					// failure on the console instead.
					EventLog.WriteEntry("alrora", string.Format(message, args), EventLogEntryType.Error);
					Console.WriteLine(message, args);
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine("EmergencyLogMessage Exception, could not write to local error log ( {0} ) ", exception.GetExceptionChain());
			}
		}
	}
}

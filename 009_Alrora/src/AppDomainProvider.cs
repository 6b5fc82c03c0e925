/*
 * Creates application domains and prepares each one for use. GetAppDomain attaches an initializer
 * that runs inside the new domain and calls OnDomainStart, which runs InitializeDomain with
 * logging on. InitializeDomain starts the pipe logger, calls Initializer.Initialize, hooks
 * assembly resolution and exception handlers, and registers the shared services. Static fields
 * belong to a single AppDomain, so the lock and flag guard this setup once per domain. The other
 * handlers resolve assemblies through plugin lookup and the cache, log unhandled exceptions and
 * unloads, and exit the process when memory cannot be freed after an out-of-memory error.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Policy;
using Alrora;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Share.Entity;
using System.IO;

[SecuritySafeCritical]
internal sealed class AppDomainProvider : IAppDomainProvider
{
    private static readonly ILogger Logger = LogManager.GetLogger(al.kw(34551));
    private static bool _initialized;
    private static readonly object LockObj = new object();

    public AppDomain GetAppDomain(string name)
    {
        var setup = new AppDomainSetup();
        // The initializer delegate runs inside the new domain while it is being created, so the
        // domain is set up before CreateDomain returns.
        setup.AppDomainInitializer += Initialize;
        var domain = AppDomain.CreateDomain(name, null, setup);
        // These handlers are attached from the creating domain and log the domain's friendly name.
        domain.UnhandledException += HandleException;
        domain.DomainUnload += HandleUnloadAppDomain;
        return domain;
    }

    public static void OnDomainStart()
    {
        InitializeDomain(true);
    }
    /// <summary>
    /// Only the first call in a domain does any work. The flag is set before the steps run, so if
    /// one throws, the remaining steps are skipped, the error goes to the emergency log with the
    /// domain name, and later calls do not retry. Passing false skips the pipe logger.
    /// </summary>
    public static void InitializeDomain(bool logging)
    {
        try
        {
            lock (LockObj)
            {
                if (_initialized)
                    return;
                _initialized = true;
                if (logging)
                    ProcessLogger.Instance.Initialize();
                Initializer.Initialize();
                // Assembly lookups the resolver cannot place fall back to ResolveMissingAssembly.
                AssemblyResolver.OnAssemblyLocationNotFound += ResolveMissingAssembly;
                AppDomain.CurrentDomain.UnhandledException += HandleException;
                AppDomain.CurrentDomain.FirstChanceException += HandleFirstChanceException;
                Initializer.RegisterSingle<IDecryption>(new SymmetricDecryptionProvider());
                Initializer.RegisterSingle<IEmailService>(new QueueEmailService());
                Initializer.RegisterSingle<IZipService>(new ZipProvider());
                Initializer.RegisterSingle<IDataLayer>(new PublicDataLayer());
                Initializer.RegisterSingle<IKeyValueStorageProvider>(new KeyValueStorageProvider());
            }
        }
        catch (System.Exception ex)
        {
            AssemblyResolver.EmergencyLogMessage(al.kw(33939), AppDomain.CurrentDomain.FriendlyName, ex);
        }
    }
    private static void Initialize(string[] args)
    {
        OnDomainStart();
    }
    /// <summary>
    /// Returns a file path for a requested assembly, or null when none is found. Each loop body
    /// runs at most once. The first loop returns the cached path of a plugin file found under the
    /// requested name. Failing that, when the lookup reports another assembly name, the second loop
    /// uses the cached file for that name if it exists, and otherwise tries a plugin lookup by that
    /// name's full name. Errors are logged and give null.
    /// </summary>
    private static string ResolveMissingAssembly(ResolveEventArgs args)
    {
        AssemblyName assemblyName;
        try
        {
            var assemblyFile = PluginMethods.Instance.GetAssembly(args.Name, out assemblyName);
            while (assemblyFile != null)
            {
                return Alrora.Share.AssemblyResolver.Instance.CacheAssembly(assemblyFile);
            }
            while (assemblyName != null) // happens especially when server assemblies are upgraded, but plugins with dll versions are not referencing new version
            {
                Logger.ErrorFormat(5186, al.kw(33993), args.Name, assemblyName);
                string filePath = Alrora.Share.AssemblyResolver.GetCachedFilePath(assemblyName);
                if (File.Exists(filePath))
                    return filePath;
                assemblyFile = PluginMethods.Instance.GetAssembly(assemblyName.FullName, out assemblyName);
                if (assemblyFile == null)
                    break;
                return Alrora.Share.AssemblyResolver.Instance.CacheAssembly(assemblyFile);
            }
        } catch (System.Exception ex)
        {
            Logger.ErrorFormat(5187, al.kw(34731), args.Name, ex.GetExceptionChain());
        }
        return null;
    }

    private static void HandleUnloadAppDomain(object source, EventArgs e)
    {
        var domain = (AppDomain)source;
        Logger.DebugFormat(al.kw(34714), domain.FriendlyName);
    }
    /// <summary>
    /// Runs for every exception thrown in the domain, whether caught or not, but acts only on
    /// OutOfMemoryException.
    /// </summary>
    private static void HandleFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
    {
        if (e.Exception is OutOfMemoryException)
            try
            {
                // Memory is measured after a full collection both before and after GCHelper.RunGC,
                // and the difference is logged in megabytes.
                var totalBefore = GC.GetTotalMemory(true);
                Logger.ErrorFormat(5466, al.kw(34801), 
                    AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain(), totalBefore / 1024 / 1024);
                GCHelper.RunGC(true);
                var total = GC.GetTotalMemory(true);
                var cleared = (totalBefore - total) / 1024 / 1024;
                Logger.ErrorFormat(5467, al.kw(34611),
                    AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain(), cleared);
                // The process exits when more than 1 GiB stays in use and less than 200 MB was
                // freed. For example, 1500 MB before and 1400 MB after frees 100 MB and exits,
                // while 900 MB after does not.
                if (total > 1 * 1024 * 1024 * 1024 && cleared < 200)
                {
                    Logger.ErrorFormat(5468, al.kw(34636),
                        AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain());
                    Environment.Exit(0);
                }
            }
            catch
            {
                // we are running out of memory, there is no point to be here and try recover
                Environment.Exit(0);
            }
    }
    /// <summary>
    /// Logs the domain name and the exception object. If that logging throws, for instance when the
    /// sender is not an AppDomain, the new failure is logged instead.
    /// </summary>
    private static void HandleException(object sender, UnhandledExceptionEventArgs e)
    {
        try
        {
            var domain = (AppDomain)sender;
            Logger.ErrorFormat(5008, al.kw(34481), domain.FriendlyName, e.ExceptionObject);
        }
        catch (System.Exception ex)
        {
            Logger.ErrorFormat(5118, al.kw(34540), ex);
        }
    }
}

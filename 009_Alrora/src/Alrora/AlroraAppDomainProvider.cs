/*
 * Creates application domains that set themselves up on start, and watches managed memory in each
 * domain. GetAppDomain gives each new domain an initializer that runs the one-time
 * ReleaseMemory(bool) setup inside that domain. That setup registers services, database-backed
 * assembly resolution, and unhandled and out-of-memory handlers. A timer, started only when
 * GCSettings.LatencyMode has a setter and the Interval setting is positive, forces batch-mode
 * collections once the heap passes 500 MB. The lock and flag are static, so each domain keeps its
 * own copy, because statics are per AppDomain.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Security;
using Alrora.Share;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share.Logger;
using System.IO;
using System.Threading;
using Alrora.Share.Entity;

namespace Alrora
{

    [SecuritySafeCritical]
    sealed class AlroraAppDomainProvider : IAppDomainProvider
    {
        private static readonly ILogger logger;
        private static readonly Timer timer;
        /// <summary>
        /// Setter for GCSettings.LatencyMode, found through reflection; when it is null,
        /// TryForceCollect does nothing and returns false.
        /// </summary>
        private static readonly MethodInfo setLatencyModeMethod;
        private static bool hasBeenInitialized;
        private static readonly object lockObject = new object();

        static AlroraAppDomainProvider()
        {
            logger = LogManager.GetLogger("AlroraAppDomainProvider");

            try
            {
                // Timer(TimerCallback) starts with no due time, so it never fires unless Change is
                // called below.
                timer = new Timer(ReleaseMemory);

                PropertyInfo pi = typeof(GCSettings).GetProperty("LatencyMode", BindingFlags.Static | BindingFlags.Public);
                if (null != pi)
                {
                    setLatencyModeMethod = pi.GetSetMethod();

                    int intervalMinute;
                    // Interval is in minutes, so 5 gives 300,000 ms as both the first delay and
                    // the period; a missing, non-numeric, zero or negative value leaves the timer
                    // idle.
                    if (int.TryParse(ConfigurationManager.AppSettings["Interval"], out intervalMinute) && intervalMinute > 0)
                        timer.Change(intervalMinute * 60 * 1000, intervalMinute * 60 * 1000);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat(5465, "{0}", ex.GetExceptionChain());
            }
        }

        private static void ReleaseMemory(object timerState)
        {
            // 500 * 1024 * 1024 is 524,288,000 bytes; passing false reads the size without first
            // forcing a collection.
            if (GC.GetTotalMemory(false) > 500 * 1024 * 1024)
                TryForceCollect();
        }

        #region IAppDomainProvider Members

        public AppDomain GetAppDomain(string name)
        {
            AppDomainSetup appDomainSetup = new AppDomainSetup();
            // The initializer delegate takes string[], so it binds to ReleaseMemory(string[]) and
            // runs inside the new domain while it is being created.
            appDomainSetup.AppDomainInitializer += ReleaseMemory;
            var newDomain = AppDomain.CreateDomain(name, null, appDomainSetup);

            // These handlers are added from the creating domain, so that domain's logger reports
            // the new domain's crashes and unloads.
            newDomain.UnhandledException += UnhandledErrors;
            newDomain.DomainUnload += CurrentDomainOnDomainUnload;

            return newDomain;
        }

        #endregion

        #region Private Members
        public static void ReleaseMemory()
        {
            // Passes true, so the process logger is also started.
            ReleaseMemory(true);
        }

        public static void ReleaseMemory(bool processLogger)
        {
            try
            {
                lock (lockObject)
                {
                    // The flag is set before any setup work, so if a step below throws, later
                    // calls still return early and that setup is not retried; the error goes only
                    // to the emergency log.
                    if (hasBeenInitialized)
                        return;

                    hasBeenInitialized = true;
                    if (processLogger)
                        ProcessLogger.Instance.Initialize();

                    Initializer.Initialize();

                    AssemblyResolver.OnAssemblyLocationNotFound += OnAssemblyLocationNotFound;

                    AppDomain.CurrentDomain.UnhandledException += UnhandledErrors;

                    // FirstChanceException fires for every exception thrown in the domain, even
                    // ones caught later; the handler filters for OutOfMemoryException.
                    AppDomain.CurrentDomain.FirstChanceException += OutOfMemmoryExceptionHandler;

                    Initializer.RegisterSingle<IDecryption>(new SymmetricDecryptionProvider());
                    Initializer.RegisterSingle<IEmailService>(new QueueEmailService());
                    Initializer.RegisterSingle<IZipService>(new ZipProvider());
                    Initializer.RegisterSingle<IDataLayer>(new PublicDataLayer());
                    Initializer.RegisterSingle<IKeyValueStorageProvider>(new KeyValueStorageProvider());
                }
            }
            catch (Exception ex)
            {
                AssemblyResolver.EmergencyLogMessage("[{0}]ReleaseMemory error: {1}", AppDomain.CurrentDomain.FriendlyName, ex);
            }
        }

        private static void ReleaseMemory(string[] args)
        {
            ReleaseMemory();
        }

        private static string OnAssemblyLocationNotFound(ResolveEventArgs args)
        {
            // Filled by the first lookup; the loop below uses it to retry with the name the store
            // reports.
            AssemblyName assemblyName;
            AssemblyFile assemblyFile;
            try
            {
                // Looking for assemblies in database
                if (null != (assemblyFile = PluginMethods.Instance.GetAssembly(args.Name, out assemblyName)))
                {
                    string cachedFilePath = AssemblyResolver.Instance.CacheAssembly(assemblyFile);
                    return cachedFilePath;
                }

                // If assembly not found by RequestingAssembly.FullName then it could be written wrong in database so try with AssemblyName.FullName.

                // Wrong FullName
                for (AssemblyName rightAssemblyName = assemblyName; rightAssemblyName != null; rightAssemblyName = null)
                {
                    logger.ErrorFormat(5186, "[ASSEMBLY_RESOLVE]=>Couldn't determine the assembly in database: {0} with AssemblyName: {1}", args.Name, assemblyName);

                    // Check in temp folder first.
                    string cachedFilePath = AssemblyResolver.GetCachedFilePath(assemblyName);
                    if (File.Exists(cachedFilePath))
                    {
                        return cachedFilePath;
                    }

                    // if not then get from database with right full name.
                    if (null != (assemblyFile = PluginMethods.Instance.GetAssembly(rightAssemblyName.FullName, out assemblyName)))
                        break;
                }

                if (assemblyFile == null)
                    return null;

                // Reached only after the retry by full name found a file; the file is cached and
                // its path is returned to the resolver.
                var actualFilePath = AssemblyResolver.Instance.CacheAssembly(assemblyFile);
                return actualFilePath;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat(5187, "[ASSEMBLY_RESOLVE]=> Error resolving requested Assembly: {0} ==>{1}", args.Name, ex.GetExceptionChain());
            }
            return null;
        }

        private static void CurrentDomainOnDomainUnload(object sender, EventArgs args)
        {
            AppDomain domain = (AppDomain)sender;
            logger.DebugFormat("Domain stopped: {0}", domain.FriendlyName);
        }

        private static void OutOfMemmoryExceptionHandler(object sender, FirstChanceExceptionEventArgs e)
        {
            if (e.Exception is OutOfMemoryException)
            {
                try
                {
                    // Passing true forces a collection before measuring, so the logged figure is
                    // memory still reachable.
                    var memmoryBeforeGarbageCollector = GC.GetTotalMemory(true);
                    logger.ErrorFormat(5466, "[OutOfMemory]An Out of memory exception Occured for Appdomain:{0}. Exception: {1}. Memory For This AppDomain: {2} MB", AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain(),
                        memmoryBeforeGarbageCollector / 1024 / 1024);

                    long memoryCollected = 0;
                    // When TryForceCollect fails, memoryCollected stays 0, so any heap over 1 GB
                    // below ends the process.
                    if (TryForceCollect())
                    {
                        GC.Collect();
                        // For example, 1,300 MB before and 1,150 MB after gives 150 MB collected;
                        // 1,150 MB is over 1 GB and 150 is under 200, so the process exits.
                        memoryCollected = (memmoryBeforeGarbageCollector - GC.GetTotalMemory(true)) / 1024 / 1024;
                        logger.ErrorFormat(5467, "[OutOfMemory] Forced Garbage collection on AppDomain:{0}. Exception {1}. Memory Collected {2} MB", AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain(), memoryCollected);
                    }

                    if (GC.GetTotalMemory(true) > 1024 * 1024 * 1024L && memoryCollected < 200)
                    {
                        logger.ErrorFormat(5468, "[OutOfMemory] Process stopped because could not collect memory on AppDomain:{0}. Exception {1}", AppDomain.CurrentDomain.FriendlyName, e.Exception.GetExceptionChain());
                        Environment.Exit(0);
                    }
                }
                catch
                {
                    // Any failure while handling the out-of-memory case also ends the process with
                    // exit code 0.
                    Environment.Exit(0);
                }
            }
        }

        private static void UnhandledErrors(object sender, UnhandledExceptionEventArgs args)
        {
            try
            {
                AppDomain domain = (AppDomain)sender;
                logger.ErrorFormat(5008, "Application Domain:{0} stopped unexpectedly. Exception: {1}", domain.FriendlyName, args.ExceptionObject);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat(5118, "Domain has stopped: {0}", ex);
            }
        }
        /// <summary>
        /// Switches to batch latency mode and collects twice, with finalizers run in between, so
        /// objects freed by finalizers are reclaimed by the second pass. The finally block restores
        /// the previous mode even if a collection throws. Any exception is swallowed and yields
        /// false. The logged figure is the heap size left after collection.
        /// </summary>
        public static bool TryForceCollect()
        {
            if (setLatencyModeMethod != null)
            {
                try
                {
                    GCLatencyMode oldMode = GCSettings.LatencyMode;
                    try
                    {
                        setLatencyModeMethod.Invoke(null, new object[] { GCLatencyMode.Batch });
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }
                    finally
                    {
                        setLatencyModeMethod.Invoke(null, new object[] { oldMode });
                    }

                    logger.InfoFormat("Forced Memory collection after releasing {0}MB", GC.GetTotalMemory(false) / 1024 / 1024);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }
        #endregion
    }
}

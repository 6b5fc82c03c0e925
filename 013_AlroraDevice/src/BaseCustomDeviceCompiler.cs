/*
 * Builds an object from user-supplied custom device code and keeps one instance per compiler,
 * wired to a message channel. GetOrCreateBaseCustomDevice reuses that instance while the code is
 * unchanged, otherwise loads the cached assembly or compiles anew. It then sets the channel,
 * templates and references and registers the instance with the channel's event broker. The
 * instance and all compiling run under m_CompileLock, and each path that replaces the instance
 * first unregisters the old one from the broker.
 */
#pragma warning disable 1591

namespace Alrora.Device
{
    using System;
    using System.Linq;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Threading;
    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Logger;

    [SuppressMessage("Microsoft.Design", "CA1014:MarkAssembliesWithClsCompliant")]
    public class BaseCustomDeviceCompiler : Compiler
    {
        /// <summary>
        /// Current custom code object, read and replaced only under m_CompileLock.
        /// </summary>
        private IBaseCustomCode m_Instance;
        private static readonly Logger m_Logger = LogManager.GetLogger("BaseCustomDeviceCompiler");

        public BaseCustomDeviceCompiler(Language language, Guid directoryKey, Type baseClassType, string classType) :
            base(language, directoryKey, baseClassType, classType)
        {
        }

        public BaseCustomDeviceCompiler(WPFCustomCodeControlConfiguration configuration, Guid directoryKey, Type baseClassType, string classType) :
            base(configuration, directoryKey, baseClassType, classType)
        {
        }

        public void Update(WPFCustomCodeControlConfiguration configuration, Guid directoryKey, IMessageChannelDevice messageChannel)
        {
            // The cast throws InvalidCastException for any other IMessageChannelDevice
            // implementation.
            var device = (MessageChannelDevice) messageChannel;
            // Client channels get a fresh GUID string on every call, so it never matches an
            // earlier value. Other channels pass the device's configuration version, formatted
            // with the invariant culture so the string is the same on every machine.
            base.Update(configuration,
                directoryKey,
                device.IsClientChannel
                    ? Guid.NewGuid().ToString()
                    : device.DeviceEntity.ConfigurationVersion.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The createType argument is ignored and true is always passed to the base.
        /// </summary>
        protected override object CompileInternal(bool createType)
        {
            lock (this.m_CompileLock)
            {
                // We should always deregister with our event broke first 
                var existingInstance = this.Instance;
                if (existingInstance != null)
                {
                    // The old instance is unregistered before it is dropped, so it stops getting
                    // broker events once it is no longer referenced here.
                    this.UnregisterWithEventBroker(existingInstance);
                }

                this.Instance = null;
                return base.CompileInternal(true);
            }
        }

        /// <summary>
        ///     Gets the instance.
        /// </summary>
        /// <value>
        ///     The instance.
        /// </value>
        public IBaseCustomCode Instance
        {
            get
            {
                return this.m_Instance;
            }
            set
            {
                // Setting the same reference again raises no PropertyChanged, so listeners hear
                // only of real changes.
                if (ReferenceEquals(this.m_Instance, value))
                {
                    return;
                }

                this.m_Instance = value;
                this.RaisePropertyChanged("Instance");
            }
        }

        public CreationType GetOrCreateBaseCustomDevice<T>(out T baseCustomDevice, IMessageChannelDevice imessageChannel) where T : class, IBaseCustomCode
        {
            // Result is CachedObject when the live instance is reused, CachedAssembly when built
            // from the stored assembly, and Compiled after a fresh compile.
            var creationType = CreationType.CachedAssembly;
            lock (this.m_CompileLock)
            {
                // The cast throws InvalidCastException if the stored instance was made for a
                // different T.
                baseCustomDevice = (T) this.m_Instance;
                if (baseCustomDevice != null && !this.HasCodeChanged)
                {
                    return CreationType.CachedObject;
                }

                if (this.DirectoryKey == Guid.Empty)
                {
                    throw new Exception("Compiler cannot have a directoryKey == Guid.Empty");
                }

                if (baseCustomDevice != null)
                {
                    this.UnregisterWithEventBroker(baseCustomDevice);
                    // The field is written directly, so no PropertyChanged is raised until the new
                    // instance is set.
                    this.m_Instance = null;
                }

                
                var messageChannel = (MessageChannelDevice) imessageChannel;

                bool isCompileRequired = this.IsCompileRequired();
                if (!isCompileRequired)
                {
                    try
                    {
                        m_Logger.DebugFormat("Attempting to use existing assembly. Version = {0}",this.SourceCodeVersion);
                        baseCustomDevice = this.AssertForBaseCustomClass<T>(this.CreateInstanceFromCachedAssembly());
                    }
                    catch (Exception ex)
                    {
                        m_Logger.WarnFormat(5709, "Error loading cached custom code device. {0}", ex.GetExceptionChain());
                        // A failed load replaces the source version with a new GUID, and the
                        // compile branch below runs if the out value is still null.
                        this.SourceCodeVersion = Guid.NewGuid().ToString();
                    }
                }

                if (isCompileRequired || baseCustomDevice == null)
                {
                    creationType = CreationType.Compiled;
                    m_Logger.DebugFormat("Compiling new assembly. Version = {0}",this.SourceCodeVersion);
                    
                    base.CompileInternal(false);
                    // Compile errors are joined one per line into the thrown message.
                    if (this.CompileErrors.Any())
                    {
                        throw new CodeCompilationException(
                            String.Format("Custom class failed to compile: {0}",
                                this.CompileErrors.Select(e => e.Error).Stringify("\n")));
                    }

                    if (this.CompileResults == null)
                    {
                        throw new Exception("Compilation failed, most likely due to missing references.");
                    }

                    // The instance is created by the ClassType name from the newly compiled
                    // assembly.
                    baseCustomDevice = this.AssertForBaseCustomClass<T>(this.CompileResults.CompiledAssembly.CreateInstance(this.ClassType));
                }
                
                // The channel must be set before RegisterWithEventBroker, which returns early
                // while MessageChannel is null.
                baseCustomDevice.MessageChannel = messageChannel;
                this.RegisterTemplates(baseCustomDevice);
                this.RegisterReferences(baseCustomDevice);
                this.RegisterWithEventBroker(baseCustomDevice);
                this.Instance = baseCustomDevice;
            }

            // Runs outside the lock. For a Debug build whose breakpoint stamp is under five
            // minutes old, for example three minutes, it polls Debugger.IsAttached once a second,
            // up to five times, and so waits about five seconds at most.
            if (m_Configuration.BuildType == BuildType.Debug && DateTime.UtcNow.Subtract(m_Configuration.HasBreakpointsStamp).TotalMinutes < 5)
            {
                // Prefere 'Visual Studio' (i.e. not 'Just In Time') debugger (assume it's installed if debugging is on)
                //  in order to ensure that Breakpoints are hit, sometimes the JIT debugger doesn't start in time.
                // Allow the whole program to pause for 5 seconds if debugger/breakpoints don't get attached
                //  due to some launching issue and the Debugger prompt dialog hasn't appeared yet.
                for (int i = 0; i < 5; i++)
                {
                    if (Debugger.IsAttached) break;
                    Thread.Sleep(1000);
                }
            }
            return creationType;
        }

        private T AssertForBaseCustomClass<T>(object classObject) where T : class, IBaseCustomCode
        {
            // A null result means no object was created under the ClassType name.
            if (classObject == null)
            {
                throw new Exception(String.Format("Could not create type '{0}'. Make sure your class is named '{1}' and derives from '{2}'.", this.ClassType, this.GetClassTypeName(), typeof(T).Name));
            }

            var result = classObject as T;
            // A non-null object that is not a T gets the second message.
            if (result == null)
            {
                throw new Exception(String.Format("Type '{0}' was created, but it does not derive from '{2}'. Make sure your class is named '{1}' and derives from '{2}'.", this.ClassType, this.GetClassTypeName(), typeof(T).Name));
            }
            return result;
        }

        public String GetPdb()
        {
            lock (this.m_CompileLock)
            {
                var assemblyName = this.GetNameOfAssembly();
                var assemblyPath = Path.Combine(this.CompileDirectory, assemblyName);
                // If the assembly file is missing from CompileDirectory, it is compiled first so
                // that a matching pdb can exist.
                if (!File.Exists(assemblyPath))
                {
                    base.CompileInternal(false);
                }

                // The pdb shares the assembly's base name, so "Foo.dll" gives "Foo.pdb". Null is
                // returned when no such file exists.
                var pdbPath = Path.Combine(this.CompileDirectory, Path.GetFileNameWithoutExtension(assemblyName) + ".pdb");
                return File.Exists(pdbPath) ? pdbPath : null;
            }
        }

        /// <summary>
        ///     Regsiters the templates.
        /// </summary>
        public void RegisterTemplates(IBaseCustomCode code)
        {
            // Only BaseCustomDevice objects carry templates, and any other IBaseCustomCode is left
            // untouched.
            if (!(code is BaseCustomDevice device)) return;

            device.Templates.Clear();

            // Configuration templates take precedence when a configuration is set.
            var configurationTemplates = this.m_Configuration != null ? this.m_Configuration.Templates : this.Templates;

            foreach (CodeFile codeFile in configurationTemplates)
            {
                // When two templates share a file name, the first one kept wins.
                if (device.Templates.ContainsKey(codeFile.CodeFileName)) continue;
                device.Templates.Add(codeFile.CodeFileName, codeFile.Code);
            }
        }

        /// <summary>
        ///     Regsiters the references.
        /// </summary>
        public void RegisterReferences(IBaseCustomCode code)
        {
            // Only BaseCustomDevice objects carry references, and any other IBaseCustomCode is
            // left untouched.
            if (!(code is BaseCustomDevice device)) return;

            device.References.Clear();

            var configurationReferences = this.m_Configuration != null ? this.m_Configuration.References : this.References;

            foreach (AssemblyFile assemblyFile in
                configurationReferences.Where(e => string.IsNullOrEmpty(e.ServiceReferenceUrl) && !e.IsGac))
            {
                try
                {
                    var resolved = AssemblyResolver.GetCachedFilePath(assemblyFile.AssemblyName);
                    // The resolved path is used to drop duplicates, so two entries that resolve to
                    // one file are added once.
                    if (device.References.Contains(resolved)) continue;
                    device.References.Add(resolved);
                }
                catch (Exception ex)
                {
                    // A reference that fails to resolve is logged and skipped, and the loop goes
                    // on with the rest.
                    m_Logger.WarnFormat(5765, "Couldn't resolve reference '{0}' for use with the Razor engine: {1}", assemblyFile.AssemblyNameString, ex.GetExceptionChain());
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UnregisterWithEventBroker(IBaseCustomCode customCode)
        {
            // Returns for a null object, a null channel or a client channel, mirroring
            // RegisterWithEventBroker so that unregistering matches what was registered.
            if (customCode?.MessageChannel == null || customCode.MessageChannel.IsClientChannel)
            {
                return;
            }

            // There are no event subscriptions for client channels
            var messageChannel = (MessageChannelDevice) customCode.MessageChannel;
            messageChannel.MessageChannel.UnRegisterWithEventBroker(customCode);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void RegisterWithEventBroker(IBaseCustomCode customCode)
        {
            if (customCode?.MessageChannel == null || customCode.MessageChannel.IsClientChannel)
            {
                return;
            }

            // Registration goes through the inner MessageChannel of the device wrapper.
            var messageChannel = (MessageChannelDevice) customCode.MessageChannel;
            messageChannel.MessageChannel.RegisterWithEventBroker(customCode);
        }
    }
}

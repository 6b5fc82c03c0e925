/*
 * Hosts a device plugin whose message handling is done by user C# code compiled against
 * SnippetBase. Load checks for code files and hands the code to the compiler, and Start then
 * obtains the snippet instance, passes it the message channel and calls its start hook. Server
 * messages go to the snippet saved by Start, while client messages fetch or create it on demand
 * and require it to be client runnable. The device also exposes its extended configuration text
 * and the compiled pdb for debugging.
 */
namespace Alrora.Device.TransformDevice
{
    using System;
    using System.IO;
    using System.Linq;
    using Core;
    using Share;

    [DevicePlugin("Transform Device", "Performs transformations on messages", DeviceDefinitionFlags.None, typeof(object), typeof(object), typeof(TransformDeviceConfigurationFactory))]
    public class TransformDevice : VelreVanBaseDevice<TransformDeviceConfiguration>, IExtendedConfigurationProvider, IDebuggable
    {
        /// <summary>
        /// A single compiler per device builds C# code from the configuration into a type deriving
        /// from SnippetBase, under the namespace given here.
        /// </summary>
        protected readonly BaseCustomDeviceCompiler compiler = new BaseCustomDeviceCompiler(Language.CS, Guid.Empty, typeof(SnippetBase), "Alrora.Device.TransformCode");
        private SnippetBase snippet;

        /// <summary>The compiled snippet instance; null before Start.</summary>
        protected SnippetBase CustomClass
        {
            get { return this.snippet; }
        }

        /// <summary>
        /// Records whether the configuration has any code files; it is recomputed in both Load and
        /// Start.
        /// </summary>
        private bool customCode;

        public override void Load(string configuration)
        {
            base.Load(configuration);
            this.customCode = this.Configuration.BaseClassCode.CodeFiles.Any();
            // Without code files, Load neither merges the boilerplate nor updates the compiler.
            if (!this.customCode)
            {
                return;
            }
            this.Configuration.MergeConfigWithBoilerPlate();

            this.compiler.Update(this.Configuration.BaseClassCode, this.DeviceKey, this.MessageChannel);
        }

        public override bool DeviceChangesMessage
        {
            get
            {
                return true;
            }
        }

        public override void Start()
        {
            this.customCode = this.Configuration.BaseClassCode.CodeFiles.Any();
            if (!this.customCode)
            {
                return;
            }

            // GetDevice also stores the instance in the snippet field, which ProcessMessage and
            // Stop read later.
            var device = GetDevice();
            device.MessageChannel = this.MessageChannel;
            device.OnDeviceStart();
        }

        private SnippetBase GetDevice()
        {
            // Locking the compiler serializes creation, so concurrent callers cannot initialize
            // the same new instance twice.
            lock (this.compiler)
            {
                SnippetBase device;
                // Initialization and template loading run only for an instance that did not come
                // from the cache, so a cached snippet keeps the tables and templates it received
                // earlier.
                if (this.compiler.GetOrCreateBaseCustomDevice(out device, this.MessageChannel) != CreationType.CachedObject)
                {
                    device.Initialize(this.DeviceKey, this.Configuration.InTables, this.Configuration.MapTables, this);

                    foreach (var template in this.Configuration.BaseClassCode.Templates)
                    {
                        // Template names already present are skipped, so the first template under
                        // each name is kept.
                        if (!device.Templates.ContainsKey(template.CodeFileName))
                        {
                            device.Templates.Add(template.CodeFileName, template.Code);
                        }
                    }
                }

                this.snippet = device;
            }

            return this.snippet;
        }

        public override void Stop()
        {
            var device = this.snippet;
            if (device != null)
            {
                device.OnDeviceStop();
            }
        }

        public override void ProcessMessage(IMessageContext context)
        {
            var device = this.snippet;
            // Until Start has stored a snippet, or when there is no custom code, server-side
            // messages pass through unchanged.
            if (!this.customCode || device == null)
            {
                return;
            }

            device.ProcessMessage(context);
        }

        public override void ClientProcessMessage(IMessageContext context)
        {
            // Unlike ProcessMessage, the client path gets the snippet itself, so it does not
            // depend on Start having run.
            var device = this.GetDevice();
            if (device == null)
            {
                return;
            }

            // The snippet must carry the ClientRunnable marking; otherwise running it on the
            // client is rejected with an exception.
            if (!AlroraHelper.ClientRunnable(device))
            {
                throw new ExecutingCodeOnClientNotSupportedException("The custom code in this device is not marked with [ClientRunnable(true)] and cannot be run on the client side.");
            }

            this.ClientProcessMessageInternal(context);
        }

        public string GetConfiguration()
        {
            return this.Configuration.ExtendedConfiguration;
        }

        public void SetConfiguration(string configuration)
        {
            this.Configuration.ExtendedConfiguration = configuration;
        }

        [Core.AllowInvocation]
        public PdbContainer GetPdbInformation()
        {
            // A null or empty pdb path from the compiler yields no container; otherwise the path
            // is used as PdbName and the file's bytes are read from disk.
            var pdb = this.compiler.GetPdb();
            if (string.IsNullOrEmpty(pdb))
            {
                return null;
            }

            var container = new PdbContainer() { PdbName = pdb };
            container.PdbBytes = File.ReadAllBytes(pdb);
            return container;
        }
    }
}

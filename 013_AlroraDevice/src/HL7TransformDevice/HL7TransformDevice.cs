/*
 * Runs an ordered set of HL7 transformers over each message, with optional custom C# functions
 * compiled into one shared class. Load must come first: it reads the configuration, builds the
 * transformer list through Initialize and, only when custom functions exist, creates a compiler
 * for them. Start then fetches the compiled class instance and hands it to every custom function,
 * so functions run before Start have no class. ProcessMessage reads the message as HL7, checks the
 * global run condition, and passes the context to each transformer in turn. The path resolver and
 * transformer list are fields shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.HL7TransformDevice.HL7Transformers;
using Alrora.Share;

using System.Threading;

namespace Alrora.Device.HL7TransformDevice
{
    [DevicePlugin("HL7 Transform Device V1", "This device has been depreciated. Please use HL7 Transform Device V2 where possible.", DeviceDefinitionFlags.None, typeof(HL7Message), typeof(object), typeof(HL7TransformDeviceConfigurationFactory))]
    public class HL7TransformDevice : VelreVanBaseDevice<HL7TransformDeviceConfiguration>       
    {
        public override bool DeviceChangesMessage => true;
        /// <summary>
        /// Holds the enabled transformers in run order; rebuilt by Initialize, read by
        /// ProcessMessage and MessageChannelPropertyChanged.
        /// </summary>
        private readonly List<HL7Transformer> _hl7Transformers = new List<HL7Transformer>();
        private readonly HL7PathResolver _pathResolver = new HL7PathResolver() ;
        /// <summary>
        /// Stays null when the configuration has no custom functions, which makes Start do nothing.
        /// </summary>
        private BaseCustomDeviceCompiler _compiler;
        public override void Load(string configuration)
        {
            base.Load(configuration);
            Initialize();
            // The custom functions are compiled as methods of one class, as V2 compiles its code.
            if (!Configuration.CustomFunctions.Any()) return;
            var code = new WPFCustomCodeControlConfiguration { Language = Language.CSharp };
            // Each function becomes "public object Name(IMessageContext context)" with its code as
            // the body, so the code must return a value; for Name "Foo" and Code "return 1;" the
            // class gets "public object Foo(IMessageContext context) { return 1; }". The doubled
            // braces are escapes for string.Format.
            code.CodeFiles.Add(new CodeFile { CodeFileName = "CustomFunctions", IsPrimaryCode = true, Code =
                "using System;\r\nusing System.Linq;\r\nusing Alrora.Core;\r\nusing Alrora.Core.HL7;\r\n\r\nnamespace Alrora.Device\r\n{\r\n    public partial class CustomFunctions : BaseCustomFunctions\r\n    {\r\n"
                + string.Concat(Configuration.CustomFunctions.Select(f => string.Format("        public object {0}(IMessageContext context)\r\n        {{\r\n{1}\r\n        }}\r\n", f.Name, f.Code)))
                + "    }\r\n}\r\n" });
            // The type name given here matches the namespace and partial class written into the
            // generated code above.
            _compiler = new BaseCustomDeviceCompiler(Language.CSharp, Guid.Empty, typeof(BaseCustomFunctions), "Alrora.Device.CustomFunctions");
            _compiler.Update(code, DeviceKey, MessageChannel);
        }

        public void Initialize()
        {
            // Clearing first lets Initialize be called again without duplicating transformers.
            _hl7Transformers.Clear();
            // Disabled transformers are skipped, and the rest run by ascending Index; OrderBy is
            // stable, so equal Index values keep their configuration order.
            foreach (var h in Configuration.HL7Transformers.Where(e=>e.IsEnabled).OrderBy(e=>e.Index))
            {
                // The configured transformer objects themselves are updated and stored, so the
                // list and the configuration share instances.
                h.DeviceKey = DeviceKey;
                h.SetGlobalTablesAndFunctionsCatalog(Configuration);
                _hl7Transformers.Add(h);
            }
        }

        public override void Start()
        {
            if (_compiler == null) return;
            BaseCustomFunctions customClass;
            // The instance is assigned to the function objects that the code transformers reach
            // through TransformFunction.CustomClass.
            _compiler.GetOrCreateBaseCustomDevice(out customClass, MessageChannel);
            foreach (var function in Configuration.CustomFunctions)
                function.CustomClass = customClass;
        }


        public override void ProcessMessage(IMessageContext context)
        {
            var message = context.GetAsHL7Message();
            // Without a channel the token is None, so the cancellation check below never throws.
            var token = (MessageChannel?.CancellationToken) ?? CancellationToken.None;            
            // An empty condition means every message is processed; otherwise the result must be a
            // bool and a false result skips all transformers.
            if (Configuration.RunCondition.IsEmpty==false)
            {
                // The resolver is pointed at the current message before evaluation so that paths
                // in the condition read from it.
                _pathResolver.Resolver = message;
                if ((bool)Configuration.RunCondition.Evaluate(_pathResolver))
                {
                    context.ProcessingEvents.AddEvent(EventSeverity.Info, "Global condition '{0}' met. Processing.", Configuration.RunCondition.Expression);                  
                }
                else
                {
                    return;
                }
            }
            foreach (var hl7Transformer in _hl7Transformers)
            {
                // Cancellation is checked only between transformers, so one that has started runs
                // to completion before OperationCanceledException is thrown.
                token.ThrowIfCancellationRequested();
                hl7Transformer.RunTransform(context, MessageChannel);
            }

        }

        public override void ClientProcessMessage(IMessageContext context)
        {
            // Always assume client controls tables.
            Initialize();
            base.ClientProcessMessageInternal(context);
            
        }



        private void MessageChannelPropertyChanged(bool status)
        {
            {
                // Only a MessageChannelDevice parent that has its own channel can register with
                // the event broker; otherwise nothing happens.
                if (!(MessageChannel is MessageChannelDevice parentDevice)) return;
                if (parentDevice.MessageChannel == null) return;

                foreach (HL7Transformer transformer in _hl7Transformers)
                {
                    if (transformer.Transformer is HL7CodeTransformer codeTransformer)
                    {
                        if (codeTransformer.TransformFunction?.CustomClass == null) continue;
                        // True registers and false unregisters the compiled custom class of each
                        // code transformer that has one.
                        if (status)
                            parentDevice.MessageChannel.RegisterWithEventBroker(codeTransformer.TransformFunction.CustomClass);
                        else
                            parentDevice.MessageChannel.UnRegisterWithEventBroker(codeTransformer.TransformFunction.CustomClass);
                    }
                }
            }
        }

    }
}

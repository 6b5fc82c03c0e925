using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.CustomCodeDeviceV2
{
    /// <summary>
    /// The custom code device V2: compiles the user's CustomDevice class (a BaseCustomDevice) from
    /// its configuration and hands it the device's start, stop and messages. The V2 screen runs one
    /// in the client to try the code on the device's message.
    /// </summary>
    [DevicePlugin("Custom Code Device V2", "Runs your own C# or VB.NET code on each message", DeviceDefinitionFlags.None, typeof(object), typeof(object), typeof(CustomCodeDeviceV2Factory))]
    public class CustomCodeDeviceV2 : VelreVanBaseDevice<WPFCustomCodeConfiguration>
    {
        private BaseCustomDeviceCompiler compiler;

        /// <summary>True when the device runs in the device screen rather than in a channel.</summary>
        public bool RunFromUserInterface { get; set; }

        /// <summary>The compiled custom class; null before GenerateCustomClass or after a failed compile.</summary>
        public BaseCustomDevice CustomClass { get; private set; }

        /// <summary>
        /// Compiles the code files (their errors go to Configuration.BaseClassCode.CompileErrors) and
        /// creates the custom class.
        /// </summary>
        public void GenerateCustomClass()
        {
            if (compiler == null)
                compiler = new BaseCustomDeviceCompiler(Configuration.BaseClassLanguage, Guid.Empty, typeof(BaseCustomDevice), "Alrora.Device.CustomDevice");
            compiler.Update(Configuration.BaseClassCode, DeviceKey, MessageChannel);

            BaseCustomDevice customClass = null;
            try
            {
                compiler.GetOrCreateBaseCustomDevice(out customClass, MessageChannel);
            }
            catch (Alrora.Device.CodeCompilationException)
            {
            }
            Configuration.BaseClassCode.CompileErrors = compiler.CompileResults == null
                ? new List<CompilerError>()
                : compiler.CompileResults.Errors.Cast<CompilerError>().ToList();
            CustomClass = customClass;
        }

        public override void Start()
        {
            if (CustomClass == null)
                GenerateCustomClass();
            if (CustomClass == null)
                throw new CodeCompilationException("The custom code did not compile.");
            CustomClass.Start();
        }

        public override void Stop()
        {
            CustomClass?.Stop();
        }

        public override void ProcessMessage(IMessageContext context)
        {
            if (CustomClass == null)
                throw new CodeCompilationException("The custom code did not compile.");
            CustomClass.ProcessMessage(context);
        }

        /// <summary>The custom code did not compile, so there is no custom class to run.</summary>
        public class CodeCompilationException : Exception
        {
            public CodeCompilationException(string message) : base(message)
            {
            }
        }
    }
}

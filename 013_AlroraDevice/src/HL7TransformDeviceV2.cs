/*
 * Runs a configured list of enabled transforms over each message, with compiled custom code
 * supplying the functions those transforms call. Load deserializes the configuration, creates the
 * compiler and passes it the custom code settings. Start then fetches the compiled class, rebuilds
 * the ordered transform list and its reflection data when needed, and starts the class.
 * ProcessMessage walks the transforms in Index order and expands a -1 repeat in the target path
 * into every matching segment and field repeat. It stops early on a bypass result or a
 * StopProcessing request. orderedTransforms and currentCustomClass are filled through
 * GetCurrentCustomClass and read by ProcessMessage and Stop.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Alrora.Core.HL7;
using Alrora.Core;
using Alrora.Core.Interface;
using System.Windows;

namespace Alrora.Device
{
    [DevicePlugin("HL7 Transform Device V2", 
        "This device is optimized for transforming Hl7 messages.", 
         DeviceDefinitionFlags.None,
        typeof(HL7Message),
        typeof(object), 
        typeof(HL7TransformFactoryV2))]
    public class HL7TransformDeviceV2 : Share.VelreVanBaseDevice, IDebuggable
    {
        public HL7TransformDeviceV2() { }

        #region // private fields //
        private BaseCustomDeviceCompiler currentDeviceCompiler = null;
        private BaseCustomFunctions currentCustomClass = null;
        /// <summary>
        /// Set true when Start throws, so the next GetCurrentCustomClass rebinds functions even
        /// when the compiler returns zero.
        /// </summary>
        private bool _useFreshClass;
        private TransformBaseConfiguration _configurationInstance;
        /// <summary>
        /// Rebuilt only by SetFunctions; ProcessMessage reads it without taking the compiler lock.
        /// </summary>
        private readonly List<Transform> orderedTransforms = new List<Transform>();
        #endregion

        #region // public methods //
        public override void Load(string configuration)
        {
            // A null or empty configuration string yields a default TransformBaseConfiguration;
            // anything else goes through the registered ISerializationProvider.
            TransformBaseConfiguration transStep = string.IsNullOrEmpty(configuration) ? new TransformBaseConfiguration() :
                                                                    ServiceProvider.GetInstance<ISerializationProvider>().Deserialize<TransformBaseConfiguration>(configuration);

            // SetConfiguration calls Update on currentDeviceCompiler, so the compiler must be
            // assigned before it.
            SetCompiler(new BaseCustomDeviceCompiler(transStep.CustomCodeConfiguration.Language, Guid.Empty,
                                                                                                 typeof(BaseCustomFunctions),
                                                                                                 "Alrora.Device.CustomFunctions"));

            SetConfiguration(transStep);
        }

        /// <summary>
        /// Replaces the configuration and pushes its custom code settings, device key and channel
        /// to the compiler. orderedTransforms is not rebuilt here; that waits for the next
        /// GetCurrentCustomClass that rebinds.
        /// </summary>
        public void SetConfiguration(TransformBaseConfiguration config)
        {
            _configurationInstance = config;
            currentDeviceCompiler.Update(_configurationInstance.CustomCodeConfiguration, this.DeviceKey, this.MessageChannel);
        }

        public void SetCompiler(BaseCustomDeviceCompiler compiler)
        {
            this.currentDeviceCompiler = compiler;
        }

        public override bool DeviceChangesMessage
        {
            get { return true; }
        }

        public override void Start()
        {
            // With no code files Start returns before any class is built. orderedTransforms then
            // stays empty, so ProcessMessage does nothing unless a later GetCurrentCustomClass
            // call fills it.
            try
            {
                // No need to create custom class instance if there're no Custom code files

                if (!(_configurationInstance.CustomCodeConfiguration.CodeFiles.Any()))
                    return;

                foreach (var baseCustomFunctions in new[] { this.GetCurrentCustomClass()})
                {
                    baseCustomFunctions.Start();
                }

                // After a successful start, later calls rebind only when the compiler returns a
                // non-zero result.
                _useFreshClass = false;
            }
            catch
            {
                // The flag is set before rethrowing, so the failed state is rebuilt on the next
                // fetch.
                this._useFreshClass = true;
                throw;
            }
        }

        /// <summary>
        /// The lock on the compiler keeps concurrent callers from running get-or-create and the
        /// rebinding at the same time. A non-zero result or _useFreshClass triggers
        /// SetFunctionsType. The local shadows the field and is copied into it before the lock is
        /// released.
        /// </summary>
        private BaseCustomFunctions GetCurrentCustomClass()
        {
            BaseCustomFunctions currentCustomClass;
            lock (currentDeviceCompiler)
            {
                var compiled = currentDeviceCompiler.GetOrCreateBaseCustomDevice<BaseCustomFunctions>(out currentCustomClass, MessageChannel);
                if (compiled != 0 || _useFreshClass)
                {
                    SetFunctionsType(currentCustomClass);
                }
                
                this.currentCustomClass = currentCustomClass;
            }
            return currentCustomClass;
        }

        public override void Stop()
        {
            // Stops only the class last stored by GetCurrentCustomClass; nothing happens if none
            // was ever built.
            var uploadClass = this.currentCustomClass;
            if (uploadClass == null)
                return;

            foreach (var baseCustomFunctions in new[] { uploadClass })
            {
                baseCustomFunctions.Stop();
            }
        }

        private void SetFunctionsType(BaseCustomFunctions customClass)
        {
            var instance = customClass; 
            // Client channels marshal the rebinding onto the UI dispatcher. Afterwards the
            // configuration points at this instance, and the instance receives a fresh list copy
            // of the map tables.
            if (MessageChannel.IsClientChannel)
                SetFunctionsOnUiThread(instance);
            else
                SetFunctions(instance);

            _configurationInstance.CustomClassInstance = instance;
            instance.MapTables = _configurationInstance.MapTables.ToList();
            instance.MessageChannel = MessageChannel;
        }

        /// <summary>
        /// Client channels build the function list on the WPF UI thread. Kept in a method of its
        /// own so SetFunctionsType also runs on hosts without WPF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetFunctionsOnUiThread(BaseCustomFunctions instance)
        {
            Application.Current.Dispatcher.Invoke(() => SetFunctions(instance));
        }

        private void SetFunctions(BaseCustomFunctions customClassInstance)
        {
            // Clearing first means repeated rebinds never duplicate entries. Disabled transforms
            // are dropped and the rest are sorted by Index ascending. For example, indices 3, 1
            // and 2 with index 2 disabled run in the order 1, 3.
            orderedTransforms.Clear();

            orderedTransforms.AddRange(_configurationInstance.Transforms.Where(t => t.IsEnabled).OrderBy(t => t.Index));
            _configurationInstance.CustomFunctions.Clear();
            // CustomFunctions is replaced with the functions found on the current instance, which
            // UpdateTransformReflectionData matches against.
            _configurationInstance.CustomFunctions.AddRange(CustomTransformFunction.GetFunctions(customClassInstance, null));

            UpdateTransformReflectionData();
        }

        private void UpdateTransformReflectionData()
        {
            // A transform that uses custom code for both its function and its condition
            // contributes two entries.
            var customCodeFunctions = orderedTransforms.Where(e => e.TransformFunction is CustomCodeFunction).Select(e => (CustomCodeFunction) e.TransformFunction)
                                    .Concat(orderedTransforms.Where(e => e.ConditionFunction is CustomCodeFunction).Select(e => (CustomCodeFunction) e.ConditionFunction)).ToList();

            foreach (CustomCodeFunction customCodeFunction in customCodeFunctions)
            {
                // Matching is by DisplayName and the first match wins. A missing match throws, and
                // the exception escapes through SetFunctions to GetCurrentCustomClass and Start.
                var customFunction = _configurationInstance.CustomFunctions.FirstOrDefault(e => e.DisplayName == customCodeFunction.CustomTransformFunction.DisplayName);
                if (customFunction == null)
                    throw new Exception(string.Format("No reflection data was found for method '{0}'. Has a valid method been selected, the function name changed, or the function removed?",customCodeFunction.Name));
               
                customCodeFunction.CustomTransformFunction.SetReflectionData(customFunction);
            }
        }

        /// <summary>
        /// These four hooks are empty; subclasses can override them to observe each message and
        /// transform.
        /// </summary>
        public virtual void BeforeMessageProcessed(BaseCustomFunctions customClass, IMessageContext context)
        { }

        public virtual void AfterMessageProcessed(BaseCustomFunctions customClass, IMessageContext context)
        { }

        public virtual void BeforeTransformRun(Transform transform, BaseCustomFunctions customClass, IMessageContext context)
        { }

        public virtual void AfterTransformRun(Transform transform, BaseCustomFunctions customClass, IMessageContext context)
        { }

        public override void ProcessMessage(IMessageContext context)
        {
            var customClass = this.currentCustomClass;
            // With no transforms or no class the method returns before any hook runs.
            if (!orderedTransforms.Any() || customClass == null)
                return;

            BeforeMessageProcessed(customClass,context);
            try
            {
                foreach (var transform in orderedTransforms)
                {
                    // Cancellation is checked before each transform, throwing
                    // OperationCanceledException out of the loop. AfterMessageProcessed still runs
                    // because of the finally block.
                    this.MessageChannel.CancellationToken.ThrowIfCancellationRequested();

                    BeforeTransformRun(transform,customClass,context);

                    var message = context.Message as HL7Message;

                    // A message that is not an HL7Message runs each transform once, with repeats 0
                    // and 0.
                    if (message == null)
                    {
                        if (!ProcessTransform(transform, context, null, 0, 0, this.currentCustomClass))
                            return;

                        continue;
                    }

                    // Example: SegmentRepeat -1 with three OBX segments and Repeat 2 gives s =
                    // 1..3 and f = 2..2, so three calls. A segment or field count of zero runs no
                    // call at all.
                    if (transform.TargetPath.SegmentRepeat == -1 || transform.TargetPath.Repeat == -1)
                    {
                        int startRepeat = transform.TargetPath.SegmentRepeat == -1 ? 1 : transform.TargetPath.SegmentRepeat;
                        int endRepeat = transform.TargetPath.SegmentRepeat == -1 ? message.Segments.GetCount(transform.TargetPath.Segment) : transform.TargetPath.SegmentRepeat;

                        for (int s = startRepeat; s <= endRepeat; s++)
                        {
                            int startFieldRepeat = transform.TargetPath.Repeat == -1 ? 1 : transform.TargetPath.Repeat;
                            // The field repeat count is read from segment repeat s, so each
                            // segment repeat uses its own count.
                            int endFieldRepeat = transform.TargetPath.Repeat == -1 ? message.Segments.GetFieldRepeatCount(new HL7Path(transform.TargetPath.Segment, s, transform.TargetPath.Field, transform.TargetPath.Repeat, transform.TargetPath.Component, transform.TargetPath.Subcomponent)) : transform.TargetPath.Repeat;

                            for (int f = startFieldRepeat; f <= endFieldRepeat; f++)
                            {
                                if (!ProcessTransform(transform, context, message, s, f, this.currentCustomClass))
                                    return;
                            }
                        }
                    }
                    else
                    {
                        // With both repeats concrete the transform runs exactly once.
                        if (!ProcessTransform(transform, context, message, transform.TargetPath.SegmentRepeat, transform.TargetPath.Repeat, this.currentCustomClass))
                            return;
                    }
                }
            }
            finally
            {
                AfterMessageProcessed(customClass,context);
            }
        }

        /// <summary>
        /// Returns false to end processing of the whole message and true to continue. A false
        /// condition skips only this repeat. AfterTransformRun is in a finally block, so it runs
        /// once per repeat, even on a skip or an exception, while BeforeTransformRun runs once per
        /// transform.
        /// </summary>
        private bool ProcessTransform(Transform transformDefinition, IMessageContext context, HL7Message message, int segmentRepeat, int fieldRepeat, BaseCustomFunctions customClass)
        {
            try
            {
                if (!(bool)transformDefinition.ConditionFunction.Evaluate(context, segmentRepeat, fieldRepeat))
                    return true;

                if (transformDefinition.TransformFunction.SetsTargetPath)
                {
                    var targetPath = transformDefinition.TargetPath;
                    // HL7Path is a struct, so this sets the concrete repeats on a local copy; the
                    // transform definition's TargetPath keeps its -1 for later repeats and messages.
                    targetPath.SegmentRepeat = segmentRepeat;
                    targetPath.Repeat = fieldRepeat;

                    var value = transformDefinition.TransformFunction.Evaluate(context, segmentRepeat, fieldRepeat);

                    // A null result leaves the target untouched; otherwise the value is
                    // stringified and written at the path with concrete repeats.
                    if (value != null)
                        message[targetPath] = value.ToString();
                }
                else
                {
                    var result = transformDefinition.TransformFunction.Evaluate(context, segmentRepeat, fieldRepeat);

                    // A BypassTransform result ends the remaining transforms and repeats for this
                    // message.
                    if (result is BypassTransform)
                        return false;
                }

                // StopProcessing is checked after every transform run, so custom code can set it
                // to end the message.
                if (context.StopProcessing)
                    return false;

                return true;
            }
            finally
            {
                AfterTransformRun(transformDefinition,customClass,context);
            }
        }

        public override void ClientProcessMessage(IMessageContext context)
        {
            // Unlike ProcessMessage, this fetches the class through the compiler, which may rebind
            // the transforms first.
            var customClass = GetCurrentCustomClass();
            if (customClass == null)
                return;

            // Classes that AlroraHelper.ClientRunnable rejects throw instead of running on the
            // client.
            if (!AlroraHelper.ClientRunnable(customClass))
                throw new ExecutingCodeOnClientNotSupportedException("The custom code is marked with [ClientRunnable(false)] and cannot be run on the client side.");

            ClientProcessMessageInternal(context);
        }

        #endregion//public methods

        [AllowInvocation]
        public PdbContainer GetPdbInformation()
        {
            // With no pdb path from the compiler, the method returns null. Otherwise the whole
            // file is read from disk into the container.
            var pdb = currentDeviceCompiler.GetPdb();

            if (string.IsNullOrEmpty(pdb))
                return null;

            PdbContainer pdbContainer = new PdbContainer();
            pdbContainer.PdbName = pdb;
            pdbContainer.PdbBytes = System.IO.File.ReadAllBytes(pdb);

            return pdbContainer;
        }
    }
}

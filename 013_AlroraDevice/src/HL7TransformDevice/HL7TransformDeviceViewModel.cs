/*
 * Runs a configurable list of HL7 transformers against a root message and shows the result in an
 * input/output viewer pair, for editing and previewing a transform device. Changing the root
 * message, the selection or most configuration properties calls ProcessMessageForUI, which queues
 * RealProcessMessageForUI on the dispatcher, directly or after a short delay for large messages.
 * That run copies the message, checks the global run condition and applies the enabled
 * transformers in Index order, storing each one's output on the transformer. The
 * OutputMessageViewer getter then picks which stored output to display, based on IsSingleStepping,
 * SelectedTransformer and IsGlobalConditionMet. Add, paste, move and delete keep each
 * transformer's Index as its position in the sorted list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Alrora.MessageViewers;
using System.Windows.Documents;
using System.Runtime.Serialization;
using System.Threading;
using System.Timers;
using Alrora.Device.HL7TransformDevice.HL7Transformers;

namespace Alrora.Device.HL7TransformDevice
{
    /// <summary>
    /// View model behind the transform editor; it holds the configuration and the selection, and it
    /// owns the output viewer, which it pairs with the root viewer it is given.
    /// </summary>
    public class HL7TransformDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared configuration: its HL7Transformers collection, TableMappings, CustomFunctions and
        /// RunCondition are read and changed in place by every editing method here.
        /// </summary>
        private readonly HL7TransformDeviceConfiguration _deviceConfiguration;

        private static readonly Logger log = (Logger)LogManager.GetLogger("HL7TransformDeviceViewModel");

        /// <summary>
        /// Viewer for the input message; paths selected during single-stepping are pushed into it
        /// and into the output viewer.
        /// </summary>
        private readonly HL7MessageViewer rootViewer;

        /// <summary>
        /// Fallback message used in ACK mode when there is no root message; PasteBlockVisibility
        /// compares against its text to tell whether a real message has been pasted yet.
        /// </summary>
        public static readonly HL7Message DefaultInboundHL7DeviceMessage = new HL7Message("MSH|^~\\&|SENDING APPLICATION|SENDING FACILITY|RECEIVING APPLICATION|RECEIVING FACILITY|20110112115903|900010|ADT^A08|2881749|P|2.3|\rPID||||||||||\rPV1|||||||||");
        private readonly IDeviceUIParams deviceUIParams;

        /// <summary>
        /// Holds the run-condition expression last copied into the device name, so a later change
        /// can tell whether the name still follows the expression or was renamed by the user.
        /// </summary>
        private string currentDeviceName_hl7truex;

        /// <summary>
        /// Reused across runs; its Resolver is pointed at the current message copy just before the
        /// run condition is evaluated.
        /// </summary>
        private readonly HL7PathResolver pathResolver;

        /// <summary>
        /// One-shot debounce timer, created on the first ProcessMessageForUI call and reused
        /// afterwards.
        /// </summary>
        private System.Timers.Timer testTimer;

        /// <summary>
        /// Command backing fields, each created lazily on the first read of its ICommand property
        /// and cached after that.
        /// </summary>
        private RelayCommand addTransformerCommand;
        private RelayCommand deleteTransformerCommand;
        private RelayCommand moveTransformerUpCommand;
        private RelayCommand moveTransformerDownCommand;
        private RelayCommand stepNextTransformCommand;
        private RelayCommand copySelectedTransformer;
        private RelayCommand pasteNewTransformer;
        private RelayCommand exitStepNextCommand;

        /// <summary>
        /// The order matters: transformers get this view model before the change handler is
        /// attached, one preview run is queued, and only then is the lowest-Index transformer
        /// selected.
        /// </summary>
        public HL7TransformDeviceViewModel(HL7TransformDeviceConfiguration config, HL7MessageViewer rootViewer, IDeviceUIParams deviceUIParams)
        {
            _deviceConfiguration = config; 
            this.rootViewer = rootViewer;
            this.deviceUIParams = deviceUIParams;
            // Seeds the name tracking, so that a device whose name equals the starting expression
            // is renamed when the run condition changes.
            currentDeviceName_hl7truex = DeviceConfiguration.RunCondition.Expression;
            
            foreach (var t in config.HL7Transformers)
            {
                // Each transformer keeps a back reference to this view model.
                t.SetViewModel(this);
            }
           
            pathResolver = new HL7PathResolver();

            _deviceConfiguration.PropertyChanged += (s, e) =>
                                                          {
                                                              // The excluded names are display, error and output
                                                              // properties; several of them, such as ErrorString,
                                                              // NoMatchVisibility and HasValidationErrors, are
                                                              // written by RealProcessMessageForUI itself, so if
                                                              // they reach this handler they do not start another
                                                              // preview run.
                                                              if (e.PropertyName != "OutputMessageViewer" &&
                                                                  e.PropertyName != "Name" &&
                                                                  e.PropertyName != "Description" &&
                                                                  e.PropertyName != "Code" &&
                                                                  e.PropertyName != "HasValidationErrors" &&
                                                                  e.PropertyName != "NoMatchVisibility" &&
                                                                  e.PropertyName != "FilteredVisibility" &&
                                                                  e.PropertyName != "ValidationError" &&
                                                                  e.PropertyName != "ValidationErrors" &&
                                                                  e.PropertyName != "ErrorString")
                                                              {
                                                                  // On a path change the description is rewritten only
                                                                  // if it is empty or still equals the standard
                                                                  // description of the previous path. For example, a
                                                                  // description that still reads the standard text for
                                                                  // the old path follows the new path, while a
                                                                  // hand-typed description is kept.
                                                                  if (e.PropertyName == "Path" && this.SelectedTransformer != null)
                                                                  {
                                                                      if (!this.SelectedTransformer.Path.IsEmpty())
                                                                      {
                                                                          if (this.SelectedTransformer.Description == HL7TransformV2Vm.HL7StandardInfo.GetPathDescription("", this.SelectedTransformer.PreviousPath))
                                                                          {
                                                                              SelectedTransformer.Description = HL7TransformV2Vm.HL7StandardInfo.GetPathDescription("", this.SelectedTransformer.Path);
                                                                          }
                                                                          else if (string.IsNullOrEmpty(this.SelectedTransformer.Description))
                                                                          {
                                                                              this.SelectedTransformer.Description = HL7TransformV2Vm.HL7StandardInfo.GetPathDescription("", this.SelectedTransformer.Path);
                                                                          }
                                                                      }
                                                                  }

                                                                  // Disabling the selected transformer while
                                                                  // single-stepping moves the selection to the next
                                                                  // enabled transformer with a higher Index; if there
                                                                  // is none, single-stepping ends.
                                                                  if (e.PropertyName == "IsEnabled" && this.SelectedTransformer != null && !this.SelectedTransformer.IsEnabled && IsSingleStepping)
                                                                  {
                                                                      var newSelectedItem = _deviceConfiguration.HL7Transformers.OrderBy(e2 => e2.Index).FirstOrDefault(e1 => e1.IsEnabled && e1.Index > this.SelectedTransformer.Index);
                                                                      if (newSelectedItem != null)
                                                                      {
                                                                          this.SelectedTransformer = newSelectedItem;
                                                                      }
                                                                      else
                                                                      {
                                                                          this.IsSingleStepping = false;
                                                                      }
                                                                  }

                                                                  // A RunCondition change renames the device and
                                                                  // refreshes validation, but does not start a preview
                                                                  // run.
                                                                  if (e.PropertyName == "RunCondition")
                                                                  {
                                                                      string exp = _deviceConfiguration.RunCondition.Expression;

                                                                      // The device name follows the expression only while
                                                                      // it is still the default name or equals the
                                                                      // expression copied earlier. For example, with name
                                                                      // "A" and tracked expression "A", a new expression
                                                                      // "B" sets both the name and the tracked value to
                                                                      // "B".
                                                                      if (deviceUIParams.DeviceName == deviceUIParams.DefaultDeviceName || deviceUIParams.DeviceName == currentDeviceName_hl7truex)
                                                                      {
                                                                          deviceUIParams.DeviceName = currentDeviceName_hl7truex = exp;
                                                                      }

                                                                      // Any previous global run-condition error is removed
                                                                      // first, so at most one entry with this prefix
                                                                      // remains after a change.
                                                                      deviceUIParams.ValidationErrors.Remove(e1 => e1.ErrorContent.ToString().StartsWith("Global Run Condition", StringComparison.InvariantCultureIgnoreCase));
                                                                      if (_deviceConfiguration.RunCondition.ValidationError != null)
                                                                      {
                                                                          deviceUIParams.ValidationErrors.Add(new ValidationError(new DataErrorValidationRule(), this, string.Format("Global Run Condition: {0}", _deviceConfiguration.RunCondition.ValidationError), _deviceConfiguration.RunCondition.ValidationError));
                                                                      }
                                                                  }
                                                                  else
                                                                  {
                                                                      // Every other property change that gets past the
                                                                      // filter refreshes the preview.
                                                                      ProcessMessageForUI();
                                                                  }
                                                              }
                                                          };
            ProcessMessageForUI();
            SelectedTransformer = config.HL7Transformers.OrderBy(e => e.Index).FirstOrDefault();
        }

        /// <summary>
        /// Entry point for refreshing the preview. Messages longer than 10000 characters are
        /// debounced: each call restarts a 300 ms one-shot timer, so the run happens 300 ms after
        /// the last call, for example after typing stops. Shorter messages are queued on the
        /// dispatcher right away.
        /// </summary>
        public void ProcessMessageForUI()
        {
            if (testTimer == null)
            {
                testTimer = new System.Timers.Timer();
                // With AutoReset off, the timer raises Elapsed once per Start.
                testTimer.AutoReset = false;
                testTimer.Interval = 300; // milliseconds

                // Elapsed is raised on a thread-pool thread, so the work is sent to the UI
                // dispatcher before it touches viewers or bound properties.
                testTimer.Elapsed += new System.Timers.ElapsedEventHandler((sender, e) =>
                    this.Dispatcher.BeginInvoke(new Action(() => this.RealProcessMessageForUI())));
            }

            if (RootMessage != null && RootMessage.ToString().Length > 10000)
            {
                // delay processing for a while till they stop typing
                testTimer.Stop();
                // Stopping and then starting resets the countdown to the full interval.
                testTimer.Start();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => this.RealProcessMessageForUI()));
            }
        }

        /// <summary>
        /// Applies the transformers to a copy of the root message and stores their results.
        /// Exceptions that escape the per-transformer handling are logged, not rethrown. The
        /// finally block raises change notifications on every exit, including the early returns, so
        /// the output viewer always re-reads the latest state.
        /// </summary>
        private void RealProcessMessageForUI()
        {
            DateTime total = DateTime.Now;

            try
            {
                // Nothing is processed while the root viewer has no parent Window.
                if (WPFHelpers.GetParentOfType(this.RootViewer, typeof(Window), false) == null)
                {
                    return;
                }

                if (this.ProcessMessageAsAck && RootMessage == null)
                {
                    // In ACK mode, an empty editor is filled with the default message. This goes
                    // through the RootMessage setter and queues another run.
                    this.RootMessage = DefaultInboundHL7DeviceMessage;
                }

                if (this._deviceConfiguration.HL7Transformers != null && this.RootMessage != null)
                {
                    var messageClone = "";

                    var start = DateTime.Now;

                    // The message is re-parsed from its text, so the transformers work on a
                    // separate HL7Message and RootMessage itself is not changed.
                    messageClone = RootMessage.ToString();
                    var messageCloneObj = new HL7Message(messageClone);

                    log.DebugFormat("Message parse took {0} ms", DateTime.Now.Subtract(start).TotalMilliseconds);

                    if (this.ProcessMessageAsAck && messageClone.Length > 0)
                    {
                        // In ACK mode the transformers run on the generated success
                        // acknowledgement for the input, not on the input itself.
                        messageCloneObj = new HL7Message(
                            InboundHL7Device.InboundHL7Device.GenerateSuccessAckMessage(messageClone, null));
                    }

                    var messageContext = new MessageContext(null, messageCloneObj, true) { IsClientMessageContext = true };

                    // The flag is reset on each run and becomes false only when a non-empty run
                    // condition evaluates false.
                    IsGlobalConditionMet = true;
                    if (!_deviceConfiguration.RunCondition.IsEmpty)
                    {
                        pathResolver.Resolver = messageCloneObj;

                        IsGlobalConditionMet = (bool)_deviceConfiguration.RunCondition.Evaluate(pathResolver);

                        if (!IsGlobalConditionMet)
                        {
                            // If the condition fails the run stops here; the finally block still
                            // notifies, and OutputMessageViewer then shows RootMessage unchanged.
                            return;
                        }
                    }

                    // Lazy query of the enabled transformers; it is only used in the catch block
                    // below, to find the transformer that receives the failure.
                    var transformers = _deviceConfiguration.HL7Transformers.Where(e => e.IsEnabled).OrderBy(e => e.Index);

                    // use a basic device to handle creating a message context for all transformers
                    var channelDevice = MessageChannelDevice.CreateTestMessageChannelDevice(null, null);
                    // Every transformer is visited in Index order, so disabled ones also have
                    // their error state cleared.
                    foreach (var transformerP in _deviceConfiguration.HL7Transformers.OrderBy(e => e.Index))
                    {
                        if (!transformerP.IsEnabled)
                        {
                            transformerP.ErrorString = string.Empty;
                            transformerP.Transformer.HasValidationErrors = false;
                            continue;
                        }

                        try
                        {
                            // All enabled transformers share one messageContext, so each runs on
                            // what the earlier ones left.
                            bool result = transformerP.RunTransform(messageContext, channelDevice);
                            // A false result from RunTransform shows the transformer's no-match
                            // indicator.
                            transformerP.NoMatchVisibility = result ? Visibility.Collapsed : Visibility.Visible;

                            // Each enabled transformer's OutputMessage is set to the same
                            // messageCloneObj reference.
                            transformerP.OutputMessage = messageCloneObj;
                            // While single-stepping, the loop ends at the selected transformer, so
                            // later transformers are not applied and the output shows the state up
                            // to and including this step.
                            if (IsSingleStepping && SelectedTransformer == transformerP)
                            {

                                if (transformerP.Path.ToString() != "MSH-2")
                                {
                                    HL7Path path = transformerP.Path;

                                    // The selection path is filled in with concrete positions: a
                                    // component or subcomponent of zero or less becomes 1, and a
                                    // repeat or segment repeat of -1 becomes 1, so the viewers
                                    // highlight one definite element.
                                    if (path.Component <= 0)
                                    {
                                        path.Component = 1;
                                    }
                                    if (path.Subcomponent <= 0)
                                    {
                                        path.Subcomponent = 1;
                                    }
                                    if (path.SegmentRepeat == -1)
                                    {
                                        path.SegmentRepeat = 1;
                                    }
                                    if (path.Repeat == -1)
                                    {
                                        path.Repeat = 1;
                                    }

                                    this.RootViewer.SetSelectedPath(path);

                                    if (this.OutputMessageViewer is HL7MessageViewer)
                                    {
                                        HL7MessageViewer viewer = this.OutputMessageViewer as HL7MessageViewer;
                                        viewer.SetSelectedPath(path);
                                    }
                                }

                                transformerP.ErrorString = string.Empty;
                                transformerP.Transformer.HasValidationErrors = false;
                                // The filtered indicator is shown only for a Filter transformer
                                // whose run returned true.
                                transformerP.FilteredVisibility = (transformerP.TransformType == TransformType.Filter && result == true) ? Visibility.Visible : Visibility.Collapsed;
                                // Offsets are updated here because the return below skips the call
                                // after the loop.
                                messageCloneObj.UpdateOffsets();

                                return;
                            }

                            transformerP.ErrorString = string.Empty;
                            transformerP.Transformer.HasValidationErrors = false;
                        }
                        catch (Exception ex)
                        {
                            transformerP.Transformer.HasValidationErrors = true;
                            transformerP.ErrorString = ex.GetExceptionChain(false);
                            // On failure, the last enabled transformer gets an exception as its
                            // output, so the normal output view shows the error. The number is the
                            // 1-based position: Index 2 is reported as "Transform 3 failed". The
                            // break leaves later transformers unrun.
                            transformers.Last().OutputMessage = new System.Exception(string.Format("Transform {0} failed", transformerP.Index + 1), ex);
                            break;
                        }
                    }

                    messageCloneObj.UpdateOffsets();
                }
            }
            catch (Exception ex)
            {
                // The number passed first is handed to WarnFormat as given.
                log.WarnFormat(5133, "Transform failed on client: {0}", ex);
            }
            finally
            {
                log.DebugFormat("Transform took {0} ms", DateTime.Now.Subtract(total).TotalMilliseconds);

                RaisePropertyChanged("OutputMessageViewer");
                RaisePropertyChanged("FilteredVisibility");
            }
        }

        /// <summary>
        /// Moves the single-step cursor. The guard reuses the command's rule: at least one enabled
        /// transformer and a root message. Entering step mode goes through the IsSingleStepping
        /// setter, which selects the first enabled transformer. Each later call moves one enabled
        /// transformer forward. For example, with enabled Index values 0, 2 and 5 and Index 5
        /// selected, the position 2 plus 1 is not below 3, so stepping ends and Index 0 is selected
        /// again.
        /// </summary>
        public void StepNextTransform()
        {
            if (StepNextTransformCommand.CanExecute(null))
            {

                List<HL7Transformer> transformerData = this.DeviceConfiguration.HL7Transformers.Where(e => e.IsEnabled).OrderBy(e => e.Index).ToList();

                if (IsSingleStepping)
                {
                    if (transformerData.IndexOf(this.SelectedTransformer) + 1 < transformerData.Count)
                    {
                        // A selection that is missing from the enabled list has position -1, so
                        // this picks the first enabled transformer.
                        this.SelectedTransformer = transformerData[transformerData.IndexOf(this.SelectedTransformer) + 1];
                    }
                    else if (transformerData.Count > 0)
                    {
                        IsSingleStepping = false;
                        SelectedTransformer = transformerData.First();
                    }
                }
                else
                {
                    if (this.SelectedTransformer != null && !this.SelectedTransformer.IsEnabled)
                    {
                        var newNextItem = transformerData.FirstOrDefault();
                        if (newNextItem != null)
                        {
                            this.SelectedTransformer = newNextItem;
                        }
                    }

                    IsSingleStepping = true;
                }
            }
        }

        public void ExitSingleStepMode()
        {
            IsSingleStepping = false;
            // Leaves step mode and selects the lowest-Index transformer, enabled or not.
            this.SelectedTransformer = DeviceConfiguration.HL7Transformers.OrderBy(e1 => e1.Index).First();
        }

        /// <summary>
        /// The command parameter is cast to string, and its prefix chooses the transform type; an
        /// unmatched prefix keeps the Expression default. The new transformer targets the node
        /// selected in the root viewer, or MSH-3 when nothing is selected or the MSH-0.1.1='MSH'
        /// node is selected.
        /// </summary>
        public void AddNewTransformer(object transformTypeString)
        {
            var path = new HL7Path("MSH-3");
            if (RootViewer.Message != null)
            {
                if (RootViewer.CurrentNode != null)
                {
                    if (RootViewer.CurrentNode.ToString() != "MSH-0.1.1='MSH'")
                    {
                        path = RootViewer.CurrentNode.Path;
                    }
                }
            }

            TransformType transform = TransformType.Expression;

            if (((string)transformTypeString).StartsWith("expression"))
            {
                transform = TransformType.Expression;
            }
            else if (((string)transformTypeString).StartsWith("table"))
            {
                transform = TransformType.Table;
            }
            else if (((string)transformTypeString).StartsWith("function"))
            {
                transform = TransformType.Code;
            }
            else if (((string)transformTypeString).StartsWith("segment"))
            {
                transform = TransformType.SegmentFilter;
            }
            else if (((string)transformTypeString).StartsWith("filter"))
            {
                transform = TransformType.Filter;
            }
            else if (((string)transformTypeString).StartsWith("snippet"))
            {
                transform = TransformType.Snippet;
            }

            var pathTransformer = new HL7Transformer(this)
                {
                    IsEnabled = true,
                    Path = path,
                    Index = 9999,
                    TransformString = string.Empty,
                    TransformType = transform,
                };

            DeviceConfiguration.HL7Transformers.Add(pathTransformer);
            ReindexTransformers();
            this.SelectedTransformer = pathTransformer;
        }

        /// <summary>
        /// Asks for confirmation before deleting the selected transformer. The prompt describes it
        /// by function name, filter expression, expression or table expression; other transformer
        /// types get an empty description. Any exception is shown in a dialog and not rethrown.
        /// </summary>
        private void DeleteSelectedTransformer()
        {
            try
            {
                if (SelectedTransformer == null)
                {
                    return;
                }

                string description = string.Empty;
                if (SelectedTransformer.Transformer is HL7CodeTransformer codeTransformer)
                {
                    description = string.Format("function({0})", codeTransformer.TransformFunction.Name);
                }
                else if (SelectedTransformer.Transformer is FilterTransformer filterTransformer)
                {
                    description = string.Format("filter({0})", filterTransformer.Expression);
                }
                else if (SelectedTransformer.Transformer is ExpressionTransformer expressionTransformer)
                {
                    description = expressionTransformer.Expression;
                }
                else if (SelectedTransformer.Transformer is global::Alrora.Device.HL7TransformDevice.HL7Transformers.TableTransformer tableTransformer)
                {
                    description = tableTransformer.Expression;
                }

                // At most the first 400 characters of the description appear in the prompt.
                if (MessageBox.Show(string.Format("Delete transformer {0}?", description.Substring(0, Math.Min(400, description.Length))), "Delete?",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    DeleteHL7Path(SelectedTransformer);
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Delete Failed", true, MessageDialogStyle.Ok, "Delete Failed: {0}", ex.GetExceptionChain(false));
            }
        }

        public ICommand AddTransformerCommand
        {
            get
            {
                if (this.addTransformerCommand == null)
                {
                    // Always executable; the command parameter carries the type prefix read by
                    // AddNewTransformer.
                    this.addTransformerCommand = new RelayCommand(this.AddNewTransformer, (object p) => true);
                }
                return this.addTransformerCommand;
            }
        }

        public ICommand DeleteTransformerCommand
        {
            get
            {
                if (this.deleteTransformerCommand == null)
                {
                    // Executable only while a transformer is selected.
                    this.deleteTransformerCommand = new RelayCommand((object p) => this.DeleteSelectedTransformer(), (object p) =>
                    {
                        if (SelectedTransformer == null)
                        {
                            return false;
                        }
                        return true;
                    });
                }
                return this.deleteTransformerCommand;
            }
        }

        public ICommand MoveTransformerUpCommand
        {
            get
            {
                if (this.moveTransformerUpCommand == null)
                {
                    this.moveTransformerUpCommand = new RelayCommand((object p) => this.MovePathUp(SelectedTransformer), (object p) =>
                    {
                        if (SelectedTransformer == null)
                        {
                            return false;
                        }

                        // Moving up is allowed from any Index above 0.
                        return SelectedTransformer.Index > 0;
                    });
                }
                return this.moveTransformerUpCommand;
            }
        }

        public ICommand MoveTransformerDownCommand
        {
            get
            {
                if (this.moveTransformerDownCommand == null)
                {
                    this.moveTransformerDownCommand = new RelayCommand((object p) => this.MovePathDown(SelectedTransformer), (object p) =>
                    {
                        if (this.SelectedTransformer == null)
                        {
                            return false;
                        }

                        // Moving down is blocked only for the transformer with the highest Index.
                        var lastTransformer = _deviceConfiguration.HL7Transformers.OrderByDescending(e => e.Index).FirstOrDefault();

                        if (lastTransformer != null && this.SelectedTransformer == lastTransformer)
                            return false;

                        return true;
                    });
                }
                return this.moveTransformerDownCommand;
            }
        }

        private bool isGlobalConditionMet;

        /// <summary>
        /// Raises its notification only when the value really changes.
        /// </summary>
        public bool IsGlobalConditionMet
        {
            get { return isGlobalConditionMet; }
            set
            {
                if (isGlobalConditionMet != value)
                {
                    isGlobalConditionMet = value;
                    RaisePropertyChanged("IsGlobalConditionMet");
                }
            }
        }

        public ICommand StepNextTransformCommand
        {
            get
            {
                if (this.stepNextTransformCommand == null)
                {
                    // Stepping needs at least one enabled transformer and a loaded root message.
                    this.stepNextTransformCommand = new RelayCommand((object p) => this.StepNextTransform(), (object p) => DeviceConfiguration.HL7Transformers.Count(e => e.IsEnabled) > 0 && RootMessage != null);
                }
                return this.stepNextTransformCommand;
            }
        }

        public ICommand CopySelectedTransformer
        {
            get
            {
                if (this.copySelectedTransformer == null)
                {
                    // Copying needs a selected transformer; CopySelectedTransformerToClipboard
                    // reads it without a null check.
                    this.copySelectedTransformer = new RelayCommand((object p) => this.CopySelectedTransformerToClipboard(), p => SelectedTransformer != null);
                }
                return this.copySelectedTransformer;
            }
        }

        public ICommand PasteNewTransformer
        {
            get
            {
                if (this.pasteNewTransformer == null)
                {
                    // Only checks that the clipboard holds text; whether it parses is found out on
                    // paste.
                    this.pasteNewTransformer = new RelayCommand((object p) => this.PasteNewTransformerFromClipboard(), p => Clipboard.ContainsText());
                }
                return this.pasteNewTransformer;
            }
        }

        public ICommand ExitStepNextCommand
        {
            get
            {
                if (this.exitStepNextCommand == null)
                {
                    this.exitStepNextCommand = new RelayCommand((object p) => this.ExitSingleStepMode(), p => IsSingleStepping);
                }
                return this.exitStepNextCommand;
            }
        }

        private bool processMessageAsAck = false;

        /// <summary>
        /// This setter raises no change notification, so QueueMessageNavigatorVisibility and
        /// PasteBlockVisibility are not refreshed when it is set.
        /// </summary>
        public bool ProcessMessageAsAck
        {
            get { return processMessageAsAck; }
            set { processMessageAsAck = value; }
        }

        public Visibility QueueMessageNavigatorVisibility => this.ProcessMessageAsAck ? Visibility.Collapsed : Visibility.Visible;

        public Visibility PasteBlockVisibility
        {
            get
            {
                // The paste prompt shows in ACK mode while the root message is null, empty, or
                // textually equal to the default message.
                return (this.ProcessMessageAsAck && (this.RootMessage == null || RootMessage.ToString().Length == 0 || RootMessage.ToString() == DefaultInboundHL7DeviceMessage.ToString())) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the selected transformer's no-match state only while single-stepping.
        /// </summary>
        public Visibility NoMatchVisibility
        {
            get
            {
                if (IsSingleStepping)
                {
                    return (Visibility)this.SelectedTransformer.NoMatchVisibility;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility FilteredVisibility
        {
            get
            {
                if (IsSingleStepping)
                {
                    return (Visibility)this.SelectedTransformer.FilteredVisibility;
                }

                return Visibility.Collapsed;
            }
        }

        private FrameworkElement outputMessageViewer;

        /// <summary>
        /// Picks the object to display and keeps one viewer. While stepping, it shows the selected
        /// transformer's output; if that transformer is disabled, it shows the output of the
        /// enabled transformer with the lowest Index below it, or RootMessage if there is none.
        /// Otherwise it shows RootMessage when the condition failed, or else the highest-Index
        /// enabled output. With no enabled transformers it shows a generated ACK in ACK mode, and
        /// RootMessage otherwise.
        /// </summary>
        public FrameworkElement OutputMessageViewer
        {
            get
            {
                object result = null;

                if (IsSingleStepping)
                {
                    if (this.SelectedTransformer.IsEnabled)
                    {
                        result = this.SelectedTransformer.OutputMessage;
                    }
                    else
                    {
                        var sortedItems =
                            from x in this.DeviceConfiguration.HL7Transformers
                            orderby x.Index
                            select x;
                        
                        var newItem = sortedItems.FirstOrDefault(e => e.IsEnabled && e.Index < this.SelectedTransformer.Index);
                        result = newItem == null ? RootMessage : newItem.OutputMessage;
                    }
                }
                else
                {
                    if (!IsGlobalConditionMet)
                    {
                        result = RootMessage;
                    }
                    else
                    {
                        var newItem =
                            DeviceConfiguration.HL7Transformers.Where(e => e.IsEnabled).OrderByDescending(e => e.Index).FirstOrDefault();

                        if (newItem != null)
                        {
                            result = newItem.OutputMessage;
                        }
                        else if (this.ProcessMessageAsAck)
                        {
                            string messageClone = RootMessage == null ? DefaultInboundHL7DeviceMessage.ToString() : RootMessage.ToString();
                            // A new ACK message is built on each read, so the cache check below
                            // never matches in this case.
                            result = new HL7Message(InboundHL7Device.InboundHL7Device.GenerateSuccessAckMessage(messageClone, null));
                        }
                        else
                        {
                            result = RootMessage;
                        }
                    }
                }

                // The viewer is created once and then reused; when the message object is the same
                // reference as before, it is returned without re-pairing.
                if (outputMessageViewer == null)
                {
                    outputMessageViewer = MessageViewerFactory.GetMessageViewer(result, null);
                }
                else if (((IMessageViewer) outputMessageViewer).Message == result)
                {
                    return outputMessageViewer;
                }
                else
                {
                    outputMessageViewer = MessageViewerFactory.CreateOrSetMessageViewer(
                        (IMessageViewer) (outputMessageViewer), result);
                }

                if (outputMessageViewer is Hl7Viewer)
                {
                    // An Hl7Viewer from the factory is replaced by an HL7MessageViewer built over
                    // the result, which is cast to HL7Message here.
                    outputMessageViewer = new HL7MessageViewer((HL7Message) result);
                }

                ((IMessageViewer)outputMessageViewer).Message = result;

                if (outputMessageViewer is HL7MessageViewer)
                {
                    // Pairing links the output viewer to the root viewer and passes
                    // PairedViewerPathChanged, which receives the titles for both panes; non-HL7
                    // viewers get fixed titles.
                    HL7MessageViewer.PairViewers(
                        RootViewer, (HL7MessageViewer)outputMessageViewer, PairedViewerPathChanged);
                }
                else
                {
                    InputViewerTitle = "Input Message";
                    OutputViewerTitle = "Output Message";
                }

                return outputMessageViewer;
            }
        }

        /// <summary>
        /// Callback given to PairViewers; it copies the titles it receives into the bound title
        /// properties.
        /// </summary>
        void PairedViewerPathChanged(string inputTitle, string outputTitle)
        {
            InputViewerTitle = inputTitle;
            OutputViewerTitle = outputTitle;
        }
        
        private string inputViewerTitle;

        /// <summary>
        /// Raises its notification only on a real change; set from the pairing callback or the
        /// fixed titles.
        /// </summary>
        public string InputViewerTitle
        {
            get { return inputViewerTitle; }
            set
            {
                if (inputViewerTitle != value)
                {
                    inputViewerTitle = value;
                    RaisePropertyChanged("InputViewerTitle");
                }
            }
        }

        private string outputViewerTitle;

        /// <summary>
        /// Same change-only notification as InputViewerTitle.
        /// </summary>
        public string OutputViewerTitle
        {
            get { return outputViewerTitle; }
            set
            {
                if (outputViewerTitle != value)
                {
                    outputViewerTitle = value;
                    RaisePropertyChanged("OutputViewerTitle");
                }
            }
        }

        private bool isSingleStepping;

        /// <summary>
        /// Turning stepping on selects the first enabled transformer. Both directions re-run the
        /// preview and refresh the output and no-match bindings, because what is shown depends on
        /// this mode.
        /// </summary>
        public bool IsSingleStepping
        {
            get { return isSingleStepping; }
            set
            {
                if (isSingleStepping != value)
                {
                    this.isSingleStepping = value;
                    RaisePropertyChanged("IsSingleStepping");

                    if (value)
                    {
                        var newItem = _deviceConfiguration.HL7Transformers.Where(e => e.IsEnabled).OrderBy(e => e.Index).FirstOrDefault();
                        if (newItem != null)
                        {
                            this.SelectedTransformer = newItem;
                        }
                    }

                    ProcessMessageForUI();
                    RaisePropertyChanged("OutputMessageViewer", false, true);
                    RaisePropertyChanged("NoMatchVisibility", false, true);
                }
            }
        }

        /// <summary>
        /// Returns the default collection view of the transformers, sorted by Index ascending; the
        /// sort is added only once. MovePathUp and MovePathDown edit items through this view so it
        /// re-sorts after Index changes.
        /// </summary>
        public IEditableCollectionView Transformers
        {
            get
            {
                var viewSource = CollectionViewSource.GetDefaultView(this.DeviceConfiguration.HL7Transformers);
                if (viewSource.SortDescriptions.Count == 0)
                {
                    viewSource.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
                }
                return (IEditableCollectionView)viewSource;
            }
        }

        public HL7TransformDeviceConfiguration DeviceConfiguration => this._deviceConfiguration;

        private HL7Transformer selectedTransformer;

        /// <summary>
        /// A new selection refreshes every property derived from it. While stepping it also re-runs
        /// the preview, because the run stops at the selected transformer.
        /// </summary>
        public HL7Transformer SelectedTransformer
        {
            get { return selectedTransformer; }
            set
            {
                if (selectedTransformer != value)
                {
                    this.selectedTransformer = value;
                    RaisePropertyChanged("SelectedTransformer");
                    RaisePropertyChanged("OutputMessageViewer");
                    RaisePropertyChanged("NoMatchVisibility");
                    RaisePropertyChanged("FilteredVisibility");

                    if (IsSingleStepping)
                    {
                        ProcessMessageForUI();
                    }
                }
            }
        }

        private HL7Message rootMessage;

        /// <summary>
        /// Any new message leaves step mode and re-runs the preview. Messages that did not come
        /// from InboundMessage, compared by reference, are also sent to the client channel context
        /// as its custom message.
        /// </summary>
        public HL7Message RootMessage
        {
            get { return rootMessage; }
            set
            {
                if (rootMessage != value)
                {
                    rootMessage = value;
                    RaisePropertyChanged("RootMessage");

                    if (rootMessage != inboundMessage)
                    {
                        deviceUIParams.ClientChannelDeviceContext.SetCustomMessage(rootMessage);
                    }

                    if (ProcessMessageAsAck)
                    {
                        RaisePropertyChanged("PasteBlockVisibility");
                    }

                    IsSingleStepping = false;
                    ProcessMessageForUI();
                }
            }
        }

        public HL7MessageViewer RootViewer
        {
            get
            {
                return this.rootViewer;
            }
        }

        /// <summary>
        /// Remembers what was last supplied through InboundMessage, so the RootMessage setter can
        /// tell that message from one entered by the user.
        /// </summary>
        private object inboundMessage;

        public object InboundMessage
        {
            get
            {
                // The getter always returns null; only the setter carries data.
                return null;
            }
            set
            {
                // In ACK mode any supplied value is replaced by the default message. A value that
                // is not an HL7Message leaves RootMessage null because of the as cast.
                inboundMessage = !ProcessMessageAsAck
                    ? value
                    : DefaultInboundHL7DeviceMessage;
                this.RootMessage = inboundMessage as HL7Message;
            }
        }

        /// <summary>
        /// Clipboard payload. It carries the transformer together with the global table or function
        /// it points to, which are kept in the configuration, not in the transformer. The KnownType
        /// attributes let the table and code transformer types be serialized.
        /// </summary>
        [DataContract(Name = "TransformerClipboardContainer")]
        [KnownType(typeof(global::Alrora.Device.HL7TransformDevice.HL7Transformers.TableTransformer))]
        [KnownType(typeof(HL7CodeTransformer))]
        private class TransformerClipboardContainer
        {
            [DataMember]
            public HL7Transformer Transformer { get; set; }
            [DataMember]
            public HL7TableMapping GlobalTable { get; set; }
            [DataMember]
            public CustomFunction GlobalFunction { get; set; }
        }

        /// <summary>
        /// Serializes the selected transformer to clipboard text, adding its table mapping (matched
        /// by key) or custom function (matched by function key) when the configuration has one.
        /// </summary>
        public void CopySelectedTransformerToClipboard()
        {
            var transformer = new TransformerClipboardContainer
                {
                    Transformer = this.SelectedTransformer,
                };

            if (this.SelectedTransformer.Transformer is global::Alrora.Device.HL7TransformDevice.HL7Transformers.TableTransformer)
            {
                var selectedTransform =
                    (global::Alrora.Device.HL7TransformDevice.HL7Transformers.TableTransformer)this.SelectedTransformer.Transformer;
                var globalTable =
                    _deviceConfiguration.TableMappings.FirstOrDefault(
                        e => e.Key == selectedTransform.TableMappingWithPath.TableMappingKey);
                if (globalTable != null)
                {
                    transformer.GlobalTable = globalTable;
                }
            }
            else if (this.SelectedTransformer.Transformer is HL7CodeTransformer)
            {
                var selectedTransform = (HL7CodeTransformer)this.SelectedTransformer.Transformer;
                var globalFunction =
                    _deviceConfiguration.CustomFunctions.FirstOrDefault(
                        e => e.FunctionKey == selectedTransform.TransformFunction.FunctionKey);

                if (globalFunction != null)
                {
                    transformer.GlobalFunction = globalFunction;
                }
            }

            Clipboard.SetText(Serialization.Serialize(transformer, true));
        }

        /// <summary>
        /// Builds a new transformer from clipboard text. Failed parsing or any other exception
        /// shows a message box. An attached table or function is added to the configuration under a
        /// new Guid and a time-stamped name, for example "Pasted_140509" at 14:05:09, so it does
        /// not collide with the entry it was copied from.
        /// </summary>
        public void PasteNewTransformerFromClipboard()
        {
            try
            {
                TransformerClipboardContainer clipboardText =
                    Serialization.Deserialize<TransformerClipboardContainer>(Clipboard.GetText());
                if (clipboardText == null)
                {
                    return;
                }

                HL7Transformer newTransformer = clipboardText.Transformer;

                newTransformer.SetViewModel(this);

                if (clipboardText.GlobalTable != null)
                {
                    clipboardText.GlobalTable.Key = Guid.NewGuid();
                    clipboardText.GlobalTable.Name = "Pasted_" + DateTime.Now.ToString("HHmmss");
                    this._deviceConfiguration.TableMappings.Add(clipboardText.GlobalTable);
                    ((global::Alrora.Device.HL7TransformDevice.HL7Transformers.TableTransformer)clipboardText.Transformer.Transformer).SelectedTable = clipboardText.GlobalTable;
                }
                else if (clipboardText.GlobalFunction != null)
                {
                    clipboardText.GlobalFunction.FunctionKey = Guid.NewGuid();
                    clipboardText.GlobalFunction.Name = "Pasted_" + DateTime.Now.ToString("HHmmss");
                    this._deviceConfiguration.CustomFunctions.Add(clipboardText.GlobalFunction);
                    // The code transformer is pointed at the pasted function by writing the new
                    // key into its TransformString.
                    clipboardText.Transformer.TransformString = string.Format("{0}",
                                                                              clipboardText.GlobalFunction.FunctionKey);
                }

                // The pasted transformer goes after the current highest Index, or gets 0 in an
                // empty list; it is not selected and no reindex runs.
                if (this._deviceConfiguration.HL7Transformers.Count > 0)
                {
                    newTransformer.Index = this._deviceConfiguration.HL7Transformers.OrderByDescending(e1 => e1.Index).FirstOrDefault().Index + 1;
                }
                else
                {
                    newTransformer.Index = 0;
                }

                this._deviceConfiguration.HL7Transformers.Add(newTransformer);
            }
            catch
            {
                MessageBox.Show("Unable to paste clipboard contents into a new transformer.", "Paste Failed",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Looked up from the owner channel on first read and cached after that.
        /// </summary>
        public IQueueDeviceUI UpstreamQueue => _upstreamQueue ?? (_upstreamQueue = this.deviceUIParams.OwnerChannel.GetUpstreamQueueDevice(deviceUIParams));

        private IQueueDeviceUI _upstreamQueue;

        public IDeviceUIParams DeviceUIParameters => this.deviceUIParams;

        #region public methods for transformers

        /// <summary>
        /// Renumbers the transformers 0 to n-1 in their current Index order; OrderBy is stable, so
        /// equal Index values keep their collection order. For example, 0, 2 and 9999 become 0, 1
        /// and 2.
        /// </summary>
        private void ReindexTransformers()
        {
            int index = 0;
            foreach (var e in _deviceConfiguration.HL7Transformers.OrderBy(e => e.Index))
            {
                e.Index = index++;
            }
        }

        /// <summary>
        /// Swaps the transformer with the one whose Index is exactly one lower, which needs
        /// contiguous indices. For example, Index 3 becomes 2 and the former 2 becomes 3. EditItem
        /// and CommitEdit make the sorted view re-sort.
        /// </summary>
        public void MovePathUp(HL7Transformer transformer)
        {
            int index = transformer.Index;
            if (index > 0)
            {
                int currentIndex = transformer.Index;
                foreach (var p in _deviceConfiguration.HL7Transformers)
                {
                    if (p.Index == currentIndex - 1)
                    {
                        p.Index += 1;
                        Transformers.EditItem(p);
                        break;
                    }
                }

                transformer.Index -= 1;
                Transformers.EditItem(transformer);
                Transformers.CommitEdit();
            }
        }

        public void MovePathDown(HL7Transformer transformer)
        {
            int index = transformer.Index;
            // The upper bound is Count - 1, which is the highest Index only while indices run from
            // 0 without gaps.
            if (index < _deviceConfiguration.HL7Transformers.Count - 1)
            {
                int currentIndex = transformer.Index;
                foreach (var p in _deviceConfiguration.HL7Transformers)
                {
                    if (p.Index == currentIndex + 1)
                    {
                        p.Index -= 1;
                        Transformers.EditItem(p);
                        break;
                    }
                }

                transformer.Index += 1;
                Transformers.EditItem(transformer);
                Transformers.CommitEdit();
            }
        }

        /// <summary>
        /// Deletes a transformer and everything tied to it. The validation errors are scanned
        /// backwards, so removing an entry does not shift ones not yet visited. An error is removed
        /// when it is bound to the inner transformer, comes from an expression editor whose
        /// transformer has the same Index, or is bound to this HL7Transformer itself. The Index
        /// match has to run before ReindexTransformers changes the numbers.
        /// </summary>
        public void DeleteHL7Path(HL7Transformer transformer)
        {
            for (int index = deviceUIParams.ValidationErrors.Count - 1; index >= 0; index--)
            {
                var validationError = deviceUIParams.ValidationErrors[index];
                if (validationError.BindingInError is IHL7Transformer)
                {
                    if (validationError.BindingInError == transformer.Transformer)
                    {
                        deviceUIParams.ValidationErrors.Remove(validationError);
                    }
                }
                else if (validationError.BindingInError is BindingExpression expr)
                {
                    var dataItem = expr.DataItem;
                    if (dataItem is ExpressionEditor editor)
                    {
                        if (editor.Transformer.TransformerBase.Index == transformer.Index)
                        {
                            deviceUIParams.ValidationErrors.Remove(validationError);
                        }
                    }
                    else if (dataItem is HL7Transformer htransformer && ReferenceEquals(htransformer, transformer))
                    {
                        deviceUIParams.ValidationErrors.Remove(validationError);
                    }
                }
            }

            // An open popup editor for the transformer is closed as a Window.
            if (transformer.Transformer.PopupEditor != null)
            {
                ((Window)transformer.Transformer.PopupEditor).Close();
            }
            DeviceConfiguration.HL7Transformers.Remove(transformer);

            if (transformer.Transformer is HL7CodeTransformer)
            {
                // A code transformer's custom function is removed by key along with it; table
                // mappings are left in the configuration.
                _deviceConfiguration.CustomFunctions.Remove(e => e.FunctionKey == ((HL7CodeTransformer)transformer.Transformer).TransformFunction.FunctionKey);
            }

            // Reindexing closes the gap left by the removal, keeping MovePathUp and MovePathDown
            // correct.
            ReindexTransformers();
        }
        #endregion
    }
}

using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.MessageViewers;
using Alrora.Share;
using Alrora.Share.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrora.Device.CustomCodeDeviceV2
{
    /// <summary>
    /// View model for the custom code screen. It owns a UI-only CustomCodeDeviceV2, runs the
    /// inbound message through it on a background thread, and shows the input, output, attachments,
    /// log and run history.
    /// </summary>
    public class WPFCustomCodeDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Contains the logic to help with running custom code
        /// </summary>
        readonly WPFCustomCodeControlViewModel _codeControl;
        readonly WPFCustomCodeConfiguration _config;
        readonly IDeviceUIParams _deviceUIParams;
        readonly bool _isBridgeDevDevice;
        readonly CustomCodeDeviceV2 _device;
        Thread _transformThread;
        readonly object _transformLock = new object();
        bool _showOnlyMessageViewers;
        bool _shouldAutoRun;
        FrameworkElement _inputMessageViewer;
        FrameworkElement _outputMessageViewer;
        string _debugOutput;
        bool _isStarted;
        Visibility _runningVisibility = Visibility.Collapsed;
        string _transformHistory;
        /// <summary>
        /// The title of the output message viewer
        /// </summary>
        string _outputViewerTitle = "Output";
        IQueueDeviceUI _upstreamQueue;
        /// <summary>
        /// The title of the input message viewer
        /// </summary>
        string _inputViewerTitle = "Input";
        RelayCommand _runStartCommand;
        RelayCommand _runStopCommand;
        RelayCommand _compileAndRunCommand;
        bool _isTogglingLanguage;
        bool _codeSnippetsLoaded;
        RelayCommand _insertSnippetCommand;
        object _inboundMessage;
        List<string> _inboundMessageAttachmentNames;
        int _selectedInboundAttachmentIndex;
        string _selectedInboundMessageAttachment;
        FrameworkElement _inboundAttachmentViewer;
        List<string> _outboundMessageAttachmentNames;
        int _selectedOutboundAttachmentIndex;
        string _selectedOutboundMessageAttachment;
        FrameworkElement _outboundAttachmentViewer;
        RelayCommand _createVsDeviceCommand;
        SyntaxEditor _codeEditor;
        bool _skipMessageProcessing;
        bool _isDeviceActive;
        bool _isVisible;

        public WPFCustomCodeDeviceViewModel(IDeviceUIParams deviceUIParams, WPFCustomCodeConfiguration deviceConfig)
        {
            _config = deviceConfig;
            _deviceUIParams = deviceUIParams;

            // PrimaryClassCode and SecondaryClassCode are read here, so _config has to be assigned
            // before this line; both getters dereference _config.
            _codeControl = new WPFCustomCodeControlViewModel(deviceUIParams, deviceConfig.BaseClassCode, deviceConfig.BaseClassLanguage, PrimaryClassCode, SecondaryClassCode, null);

            // This piece of code is used to determine if we are loading a Bridge Dev device or a non-BridgeDev device.
            //   This is because the version 1 base class is incompatiable with version 2 code so we need to ensure that
            //   we are loading them properly.
            CodeFile codeFile = deviceConfig.BaseClassCode.CodeFiles.FirstOrDefault(p => p.IsPrimaryCode == true);
            // A missing primary code file leaves _isBridgeDevDevice false, which keeps the Visual
            // Studio device command enabled.
            if (codeFile != null)
                _isBridgeDevDevice = codeFile.Code.IndexOf("RazorBase", StringComparison.InvariantCultureIgnoreCase) >= 0;

            // DeviceKey falls back to Guid.Empty when there are no UI params, so every other use
            // of _deviceUIParams has to check for null.
            _device = new CustomCodeDeviceV2
                {
                    Configuration = _config,
                    MessageChannel = MessageChannelDevice.CreateTestMessageChannelDevice(),
                    RunFromUserInterface = true,
                    DeviceKey = deviceUIParams == null ? Guid.Empty : deviceUIParams.DeviceKey
                };

            // Each device key gets its own compile directory, named by the key in "N" format (32
            // hex digits, no dashes). With no key the configured directory is left as it is.
            if (deviceUIParams != null && deviceUIParams.DeviceKey != Guid.Empty)
                _config.BaseClassCode.CompileDirectory = Path.Combine(AssemblyResolver.TempDirectory, deviceUIParams.DeviceKey.ToString("N"));

            // The cast assumes the channel's logger is the concrete Logger type; any other type
            // throws here. Every log line is appended to DebugOutput, and RunTransform clears it
            // before each run.
            Logger logger = (Logger)_device.MessageChannel.Logger;
            logger.LoggingEvent += delegate (object sender, LogEventArgs e)
            {
                // This handler can run on the transform thread, so the property change may be
                // raised off the UI thread.
                DebugOutput = DebugOutput + e.FormattedMessage + "\n";
            };

            // This setter also creates the initial output viewer and hooks MessageChanged, so it
            // has to run before any transform.
            InputMessageViewer = new TextViewer(""); // initially, need the output to have a value or it will be disabled.

            // Listen for a code compilation and then update the validation errors of the device
            _config.BaseClassCode.CodeCompiled += delegate (object sender, DynamicClass e)
            {
                // Compilation can finish on another thread, so the validation update is marshalled
                // to the dispatcher.
                Dispatcher.BeginInvoke(new Action(UpdateValidationErrors));
            };

            // Listen for an event in the code compiler that fires when a code compile is about to begin to stop
            //   the running code
            _config.BaseClassCode.OnBeforeCodeCompiled += delegate (object sender, EventArgs e)
            {
                // Stopping before a compile keeps the running instance from outliving the class it
                // was built from. It is queued rather than run inline.
                Dispatcher.BeginInvoke(new Action(RunStopMethod));
            };

            // queue the compile of the code
            _config.BaseClassCode.QueueCompileClientOnly(_config.BaseClassLanguage);
        }

        /// <summary>
        /// Gets the command that creates a Visual Studio device from the code
        /// </summary>
        public ICommand CreateVsDeviceCommand => _createVsDeviceCommand ?? (_createVsDeviceCommand = new RelayCommand(p => RunVsDeviceTemplate(), q => CanCreateVsDevice()));
        /// <summary>
        /// Gets the control view model for custom code devices
        /// </summary>
        public WPFCustomCodeControlViewModel CodeControl => _codeControl;
        /// <summary>
        /// Control the visibility of the message viewers
        /// </summary>
        public bool ShowOnlyMessageViewers
        {
            get { return _showOnlyMessageViewers; }
            set
            {
                if (_showOnlyMessageViewers != value)
                {
                    _showOnlyMessageViewers = value;
                    RaisePropertyChanged(nameof(ShowOnlyMessageViewers));
                }
            }
        }

        /// <summary>
        /// Turn off the feature of not running the transform when the input has changed 
        /// </summary>
        public bool ShouldAutoRun
        {
            get { return _shouldAutoRun; }
            set
            {
                if (_shouldAutoRun != value)
                {
                    _shouldAutoRun = value;
                    RaisePropertyChanged(nameof(ShouldAutoRun));
                }
            }
        }

        /// <summary>
        /// The viewer for the Inbound message channel
        /// </summary>
        public FrameworkElement InputMessageViewer
        {
            get { return _inputMessageViewer; }
            set
            {
                // Every time a new viewer is set, a new MessageChanged handler is attached to it.
                // The old viewer's handler is never removed.
                if (!Equals(_inputMessageViewer, value))
                {
                    _inputMessageViewer = value;

                    RaisePropertyChanged(nameof(InputMessageViewer));

                    // Setting a new input viewer always resets the output to an empty text viewer,
                    // which also disposes the previous output viewer.
                    OutputMessageViewer = new TextViewer(""); // initially, need the output to have a value or it will be disabled.
                    ((IMessageViewer)_inputMessageViewer).MessageChanged += delegate (object o, EventArgs e)
                    {
                        object hl7 = ((IMessageViewer)_inputMessageViewer).Message;

                        // Once plain text parses as HL7, the text viewer is swapped for an HL7
                        // viewer. Doing that reenters this setter and runs a transform, so the
                        // rest of the handler is skipped.
                        if ((_inputMessageViewer is TextViewer) && MessageViewerFactory.GetMessageViewerType(hl7) == typeof(HL7MessageViewer))
                        {
                            InputMessageViewer = MessageViewerFactory.GetMessageViewer(hl7, null);
                            RunTransform(false);
                            return;
                        }

                        if (_deviceUIParams != null)
                        {
                            if (_inputMessageViewer is TextViewer && _inboundMessage != null)
                            {
                                // Text viewers hold a fresh object, so changes are found by
                                // comparing serialized forms. When the text matches the original
                                // inbound message, the custom override is cleared.
                                if (Serialization.Serialize(_inboundMessage, false) != Serialization.Serialize(hl7, false))
                                    _deviceUIParams.ClientChannelDeviceContext.CustomInboundMessage = ((IMessageViewer)_inputMessageViewer).Message;
                                else 
                                    _deviceUIParams.ClientChannelDeviceContext.CustomInboundMessage = null;
                            }
                            else
                            {
                                // Other viewers are compared by reference only, so any new message
                                // object counts as a custom inbound message.
                                if (_inboundMessage != hl7)
                                    _deviceUIParams.ClientChannelDeviceContext.CustomInboundMessage = ((IMessageViewer)_inputMessageViewer).Message;
                                else
                                    _deviceUIParams.ClientChannelDeviceContext.CustomInboundMessage = null;
                            }
                        }

                        // A transform runs only when one of the viewers sits in a Window. This
                        // keeps it from running while the view is not shown.
                        object parentWPFForm1 = WPFHelpers.GetParentOfType(_inputMessageViewer, typeof(Window), false);
                        object parentWPFForm2 = WPFHelpers.GetParentOfType(_inboundAttachmentViewer, typeof(Window), false);
                        if (parentWPFForm1 != null || parentWPFForm2 != null)
                            RunTransform(false);
                    };

                    object parentForm1 = WPFHelpers.GetParentOfType(_inputMessageViewer, typeof(Window), false);
                    object parentForm2 = WPFHelpers.GetParentOfType(_inboundAttachmentViewer, typeof(Window), false);
                    if (parentForm1 != null || parentForm2 != null)
                        RunTransform(false);
                }
            }
        }

        /// <summary>
        /// The viewer for the Outbound message channel
        /// </summary>
        public FrameworkElement OutputMessageViewer
        {
            get { return _outputMessageViewer; }
            set
            {
                if (!Equals(_outputMessageViewer, value))
                {
                    // The outgoing viewer is disposed before it is replaced, so it must not be
                    // used after this point.
                    if (_outputMessageViewer != null)
                        ((IMessageViewer)_outputMessageViewer).Dispose();

                    _outputMessageViewer = value;
                    ((IMessageViewer)_outputMessageViewer).IsReadOnly = true;
                    RaisePropertyChanged(nameof(OutputMessageViewer));
                }
            }
        }

        /// <summary>
        /// The debug output, a rolling list of all the debug messages from the custom code
        /// </summary>
        public string DebugOutput
        {
            get { return _debugOutput; }
            set
            {
                if (_debugOutput != value)
                {
                    _debugOutput = value;
                    RaisePropertyChanged(nameof(DebugOutput));
                }
            }
        }

        /// <summary>
        /// Controls the visibility of the running progress indicator
        /// </summary>
        public Visibility RunningVisibility
        {
            get { return _runningVisibility; }
            set
            {
                if (_runningVisibility != value)
                {
                    _runningVisibility = value;
                    RaisePropertyChanged(nameof(RunningVisibility));
                }
            }
        }

        /// <summary>
        /// True if the code is being called with the Start Command and False if it is being run in manual mode 
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                if (_isStarted != value)
                {
                    _isStarted = value;
                    RaisePropertyChanged(nameof(IsStarted));
                }
            }
        }

        /// <summary>
        /// Contains the history of the transform actions that have occured and is displayed to end user on the run tab
        /// </summary>
        public string TransformHistory
        {
            get { return _transformHistory; }
            set
            {
                if (_transformHistory != value)
                {
                    _transformHistory = value;
                    RaisePropertyChanged(nameof(TransformHistory));
                }
            }
        }

        /// <summary>
        /// Gets or sets what to set the title of the output viewer to
        /// </summary>
        public string OutputViewerTitle
        {
            get { return _outputViewerTitle; }
            set
            {
                if (_outputViewerTitle != value)
                {
                    _outputViewerTitle = value;
                    RaisePropertyChanged(nameof(OutputViewerTitle));
                }
            }
        }
        /// <summary>
        /// Gets or sets what to set the title of the input viewer to
        /// </summary>
        public string InputViewerTitle
        {
            get { return _inputViewerTitle; }
            set
            {
                if (_inputViewerTitle != value)
                {
                    _inputViewerTitle = value;
                    RaisePropertyChanged(nameof(InputViewerTitle));
                }
            }
        }

        /// <summary>
        /// Gets the config of the device
        /// </summary>
        public virtual WPFCustomCodeConfiguration Config => _config;
        /// <summary>
        /// The custom code editor
        /// </summary>
        /// <remarks>
        /// This property is used by the custom code control
        /// </remarks>
        public SyntaxEditor CodeEditor
        {
            get { return _codeEditor; }
            set { _codeEditor = value; }
        }

        /// <summary>
        /// Compiles the code if needed and runs the inbound message through it on a background thread
        /// </summary>
        public virtual void RunTransform(bool forceRecompile, bool forceProcessMessage = false)
        {
            try
            {
                // SkipMessageProcessing is turned on while the context message is written below,
                // which keeps that write from starting another transform.
                if (SkipMessageProcessing || !IsVisible)
                    return;

                RunningVisibility = Visibility.Visible;

                // Outbound attachments from the previous run are cleared before a new run starts.
                // The list is cleared in place, so its reference stays the same and no change
                // notification is raised.
                if (OutboundMessageAttachmentNames != null)
                {
                    OutboundMessageAttachmentNames.Clear();
                    OutboundAttachmentViewer = null;
                }

                // work on a copy of the message in the input viewer
                string serializedMessage = Serialization.Serialize(((IMessageViewer)InputMessageViewer).Message, false);
                // The message is round-tripped through serialization, so the custom code works on
                // a copy and never changes the object shown in the input viewer.
                object message = Serialization.Deserialize(((IMessageViewer)InputMessageViewer).Message.GetType().AssemblyQualifiedName, serializedMessage);
                if (_deviceUIParams != null)
                {
                    SkipMessageProcessing = true;
                    _deviceUIParams.ClientChannelDeviceContext.MessageContext.Message = message;
                    SkipMessageProcessing = false;
                }

                DebugOutput = "";

                // A new thread is started on every call. Any earlier run is stopped inside
                // RunTransformThread, not here.
                Thread transformThread = new Thread(RunTransformThread) { IsBackground = true };
                transformThread.Start(new object[] { forceRecompile, forceProcessMessage });

                // Only the spawn is logged here. Failures are reported through the exception
                // viewer or the history.
                Logger.Debug("Spawn Transform Thread");
            }
            catch (Exception ex)
            {
                OutputMessageViewer = new ExceptionViewer(ex);
            }
        }

        void RunTransformThread(object state)
        {
            object[] arguments = (object[])state;
            bool forceRecompile = (bool)arguments[0];
            bool forceProcessMessage = (bool)arguments[1];

            // Stop whatever is current running
            lock (_transformLock)
            {
                // Only the thread handle is read under _transformLock. _transformThread is written
                // under the _device lock, so the two locks do not fully cover each other.
                Thread runningThread = _transformThread;
                if (runningThread != null)
                {
                    RunStopMethod();
                    try
                    {
                        // Thread.Abort on another thread raises ThreadAbortException in that
                        // thread, not in this one. The catch covers only the case where the
                        // running thread is the current one.
                        runningThread.Abort();
                    }
                    catch (ThreadAbortException)
                    {
                        Thread.ResetAbort();
                    }
                }
            }

            // Locking _device serialises runs. A new run waits here until the aborted or finished
            // run releases the lock.
            lock (_device)
            {
                _transformThread = Thread.CurrentThread;
                Exception exception = null;
                // Each run starts a fresh history. RunStopMethod, called above, also overwrites
                // it.
                TransformHistory = string.Empty;

                try
                {
                    // compile the code if we haven't otherwise used a previously compiled version for this instance of the iterop
                    if (_device.CustomClass == null || forceRecompile)
                    {
                        // A started instance has to be stopped before its class is regenerated, or
                        // the old instance would keep running against code that has been replaced.
                        if (_device.CustomClass != null && IsStarted)
                        {
                            // just in case, make sure it is stopped...
                            IsStarted = false;
                            try
                            {
                                var timeStamp = DateTime.Now;
                                TransformHistory += "Stopping...";
                                _device.Stop();
                                // Example: a Stop call that takes 12.4 ms is shown as "Stopped [12
                                // ms].".
                                TransformHistory += $"Stopped [{(DateTime.Now - timeStamp).TotalMilliseconds.ToString("0")} ms].  ";
                            }
                            catch
                            {
                                TransformHistory = TransformHistory + "failed.  ";
                            }
                        }

                        TransformHistory += "Compiling...";
                        _device.GenerateCustomClass();
                        // A failed compile is recorded in the history, but the run continues. Any
                        // exception from starting or processing is caught below.
                        if (_device.Configuration.BaseClassCode.CompileErrors.Count > 0)
                        {
                            TransformHistory += "failed.";
                        }
                        else
                        {
                            TransformHistory += "Success.  ";
                        }
                    }

                    // In manual mode without a forced run, the code is only compiled. The user is
                    // then prompted to press Start.
                    if ((IsStarted == false) && !forceProcessMessage)
                    {
                        RunningVisibility = Visibility.Collapsed;
                        this.Dispatcher.BeginInvoke(new Action(this.ShowClickStartToRun));
                        return;
                    }

                    TransformHistory += "Starting...";
                    if (IsStarted == false)
                    {
                        var timeStamp = DateTime.Now;
                        _device.Start();
                        IsStarted = true;
                        TransformHistory += $"Started [{(DateTime.Now - timeStamp).TotalMilliseconds.ToString("0")} ms].  ";
                    }
                    else
                    {
                        TransformHistory += "Already Started.  ";
                    }

                    var processStart = DateTime.Now;
                    TransformHistory += "Process Message...";
                    // Without UI params there is no message context, so the device starts but
                    // nothing is processed.
                    if (_deviceUIParams != null)
                        _device.ProcessMessage(_deviceUIParams.ClientChannelDeviceContext.MessageContext);
                    TransformHistory += $"[{(DateTime.Now - processStart).TotalMilliseconds.ToString("0")} ms].  ";

                    // jump back into the UI thread (since we are working in another thread and will not be able to set the clipboard text
                    RunTransformCompleted();
                }
                catch (ThreadAbortException ex)
                {
                    exception = ex;
                    // ResetAbort keeps the abort from propagating out of finally, so the thread
                    // ends normally and clears _transformThread.
                    Thread.ResetAbort();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    TransformHistory += "failed. ";
                }
                finally
                {
                    // if unxpected exception then show that if we exited with an exception
                    if (exception != null && !(exception is ThreadAbortException))
                    {
                        // Compile errors are not logged as warnings here, because they already
                        // appear in the compile errors. They are still shown as the output
                        // message.
                        if (!(exception is CustomCodeDeviceV2.CodeCompilationException))
                            _device.Logger.WarnFormat(5243, "Unexpected Exception {0}", exception.ToString());

                        if (_deviceUIParams != null)
                            _deviceUIParams.ClientChannelDeviceContext.MessageContext.Message = exception;
                        RunTransformCompleted();
                    }

                    // Clearing the handle lets the next run know there is nothing left to abort.
                    _transformThread = null;
                }
            }
        }

        /// <summary>
        /// Shows the result of the transform on the UI thread
        /// </summary>
        public void RunTransformCompleted()
        {
            // The output viewers are WPF objects, so the result has to be shown on the dispatcher
            // thread.
            Dispatcher.BeginInvoke(new Action(ShowTransformResult), new object[] { });
        }

        /// <summary>
        /// Sets the titles of the input and output viewers
        /// </summary>
        void SetViewerTitles(string input, string output)
        {
            InputViewerTitle = input;
            OutputViewerTitle = output;
        }

        /// <summary>
        /// Gets or sets whether to skip message processing of the custom code
        /// </summary>
        public bool SkipMessageProcessing
        {
            get { return _skipMessageProcessing; }
            set { _skipMessageProcessing = value; }
        }

        public bool IsDeviceActive
        {
            get { return _isDeviceActive; }
            set { _isDeviceActive = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        /// <summary>
        /// Gets the ending segment of the help information embedded in the html help application.  
        /// </summary>
        public virtual string HelpFileName
        {
            get { return "customcodedevice.html"; }
        }

        /// <summary>
        /// Gets the primary class code
        /// </summary>
        public virtual string PrimaryClassCode
        {
            get
            {
                // Anything other than CSharp falls through to the VB templates.
                if (_config.BaseClassLanguage == Language.CSharp)
                    return Resources.CSharpPrimaryClass;

                return Resources.VBPrimaryClass;
            }
        }
        /// <summary>
        /// Gets the secondary class code
        /// </summary>
        public virtual string SecondaryClassCode
        {
            get
            {
                if (_config.BaseClassLanguage == Language.CSharp)
                    return Resources.CSharpSecondaryClass;

                return Resources.VBSecondaryClass;
            }
        }

        /// <summary>
        /// Gets the upstream queue device of the device
        /// </summary>
        public IQueueDeviceUI UpstreamQueue
        {
            get
            {
                if (_deviceUIParams == null)
                    return null;

                // The upstream queue is looked up once and cached. A null result is not cached and
                // is looked up again on the next call.
                return _upstreamQueue ?? (_upstreamQueue = _deviceUIParams.OwnerChannel.GetUpstreamQueueDevice(_deviceUIParams));
            }
        }

        /// <summary>
        /// Gets the command that corresponds to the user starting the execution of the code
        /// </summary>
        public ICommand RunStartCommand => _runStartCommand ?? (_runStartCommand = new RelayCommand(p => RunStartMethod(), q => CanRunStart()));
        private bool CanRunStart() => !IsStarted;

        /// <summary>
        /// Starts the code and processes the inbound message
        /// </summary>
        public virtual void RunStartMethod()
        {
            try
            {
                SkipMessageProcessing = false;
                // Forcing processMessage makes RunTransformThread start the device even when
                // IsStarted is false.
                RunTransform(false, true);
            }
            catch (Exception e)
            {
                TransformHistory += string.Format("failed @ {0}.  ", e);
                _device.Logger.ErrorFormat(5244, "Unexpected Exception {0}", e.ToString());
                if (_deviceUIParams != null)
                    _deviceUIParams.ClientChannelDeviceContext.MessageContext.Message = e;
            }
        }

        #region Debug Output

        /// <summary>
        /// The logger of the view model
        /// </summary>
        public static Logger Logger = LogManager.GetLogger(nameof(WPFCustomCodeDeviceViewModel));

        #endregion

        /// <summary>
        /// Gets the Window that is the main window of the application
        /// </summary>
        public Window MainWindow
        {
            get { return Application.Current.MainWindow; }
        }

        /// <summary>
        /// Gets the command that corresponds to the user opting to stop the transforms
        /// </summary>
        public ICommand RunStopCommand => _runStopCommand ?? (_runStopCommand = new RelayCommand(p => RunStopMethod(), q => CanRunStop()));
        private bool CanRunStop() => IsStarted;

        /// <summary>
        /// Stops the running code
        /// </summary>
        public virtual void RunStopMethod()
        {
            try
            {
                // The history is replaced rather than appended, so a stop clears the previous
                // run's history.
                TransformHistory = "Stopping...";
                var timeStamp = DateTime.Now;
                _device.Stop();
                IsStarted = false;
                TransformHistory += $"Stopped [{(DateTime.Now - timeStamp).TotalMilliseconds.ToString("0")} ms].  ";
            }
            catch (Exception e)
            {
                TransformHistory += string.Format("failed @ {0}.  ", e);
                _device.Logger.ErrorFormat(5245, "Unexpected Exception {0}", e.ToString());
                if (_deviceUIParams != null)
                    _deviceUIParams.ClientChannelDeviceContext.MessageContext.Message = e;
            }
        }

        /// <summary>
        /// Gets the command that corresponds to running the code again to process the inbound hl7 event
        /// </summary>
        public ICommand CompileAndRunCommand => _compileAndRunCommand ?? (_compileAndRunCommand = new RelayCommand(p => RunTransform(false, true), q => !ShouldAutoRun));

        /// <summary>
        /// Switches the code of the device to the language that has been selected
        /// </summary>
        public virtual void ToggleCodeLanguage()
        {
            if (_isTogglingLanguage)
                return;

            Language language = _config.BaseClassLanguage;
            // When this runs, BaseClassLanguage already holds the newly selected language, so the
            // message names the target language.
            MessageBoxResult result = MessageBox.Show(string.Format("Warning! Changing the device language to {0} will discard the current document and load a blank template. Any existing auto-generated classes, such as service references or database models will need to be regenerated. Consider creating a new custom code device if this device contains custom code. Continue?", language), "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (result != MessageBoxResult.Yes)
            {
                // put the language back without running this method again
                _isTogglingLanguage = true;
                // Cancelling flips the language back. The flag stops the language-change callback
                // from reentering this method.
                _config.BaseClassLanguage = language == Language.CSharp ? Language.VisualBasic : Language.CSharp;
                _isTogglingLanguage = false;
                return;
            }

            foreach (CodeFile codeFile in _config.BaseClassCode.CodeFiles)
            {
                // Entity, entity list and service files are kept. Only the primary and secondary
                // templates are replaced.
                if (codeFile.IsEntity || codeFile.IsEntityListFile || codeFile.IsServiceCode)
                    continue;

                if (codeFile.IsPrimaryCode)
                    codeFile.Code = PrimaryClassCode;
                else
                    codeFile.Code = SecondaryClassCode;
            }

            _codeControl.PrimaryClassCode = PrimaryClassCode;
            _codeControl.SecondaryClassCode = SecondaryClassCode;
            // Snippets are reloaded for the new language the next time CodeSnippets is read.
            _codeSnippetsLoaded = false;
            _config.BaseClassCode.ResetSyntaxEditorLanguage(language);
        }

        #region Code Snippets

        /// <summary>
        /// Gets the code snippets to associate with the intellisense window
        /// </summary>
        public List<ICodeSnippetMetadata> CodeSnippets
        {
            get
            {
                if (!_codeSnippetsLoaded)
                {
                    string codeSnippetsDirectory = AssemblyResolver.CodeSnippetsDirectory;
                    if (!Directory.Exists(codeSnippetsDirectory))
                        Directory.CreateDirectory(codeSnippetsDirectory);

                    string codeSnippetsDirectoryForVB = Path.Combine(codeSnippetsDirectory, "VB");
                    if (!Directory.Exists(codeSnippetsDirectoryForVB))
                        Directory.CreateDirectory(codeSnippetsDirectoryForVB);

                    string codeSnippetsDirectoryForCSharp = Path.Combine(codeSnippetsDirectory, "CSharp");
                    if (!Directory.Exists(codeSnippetsDirectoryForCSharp))
                        Directory.CreateDirectory(codeSnippetsDirectoryForCSharp);

                    // copy the custom code devices code snippets over to the custom code directory
                    // under the snippets folder.   This logic is important because of the extreme
                    // level of support that we have to provide to our customers and it is much
                    // more valuable to give them all the snippet files and let the version control
                    // of those files be controlled by the main Alrora build.
                    CopySnippetFilesFromThisAssemblyIntoCustomCodeDeviceFolder();

                    ICodeSnippetFolder codeSnippetFolder;
                    if (Config.BaseClassLanguage == Language.CSharp)
                        codeSnippetFolder = CodeSnippetFolder.LoadFrom(codeSnippetsDirectoryForCSharp, "CSharp");
                    else
                        codeSnippetFolder = CodeSnippetFolder.LoadFrom(codeSnippetsDirectoryForVB, "VB");

                    // The snippet provider is registered once per language load. Later reads use
                    // the registered service.
                    _codeControl.SyntaxLanguage.RegisterService(new CodeSnippetProvider { RootFolder = codeSnippetFolder });

                    _codeSnippetsLoaded = true;
                }

                var codeSnippetProvider = _codeControl.SyntaxLanguage.GetService<CodeSnippetProvider>();
                if (codeSnippetProvider == null || codeSnippetProvider.RootFolder == null)
                    return null;

                List<ICodeSnippetMetadata> metaData = GatherSnippets(codeSnippetProvider.RootFolder);
                // Sort(p => p.Title) is an extension that sorts the list by title.
                metaData.Sort(p => p.Title);
                return metaData;
            }
        }

        private void CopySnippetFilesFromThisAssemblyIntoCustomCodeDeviceFolder()
        {
            try
            {
                // get the path to the directory in which to increase the available snippet files
                string customCodeDeviceSnippetDirectory = AssemblyResolver.CodeSnippetsDirectory;
                if (!Directory.Exists(customCodeDeviceSnippetDirectory))
                    Directory.CreateDirectory(customCodeDeviceSnippetDirectory);

                // get the assembly related to this one
                Assembly alrora_device = Assembly.GetExecutingAssembly();

                // list the files that are included with the embedded resouces mapped to the correct relative sub-folder location
                foreach (var fileResource in alrora_device.GetManifestResourceNames().Where(p => p.EndsWith(".snippet")))
                {
                    // we want to take the embedded resource name and make a file path out of it so that we can put it on disk
                    var directoryPathAndFileName = fileResource.Replace("Alrora.Device.CustomCodeDeviceV2.Snippets.", "").Replace(".snippet", "").Replace(".", "\\") + ".snippet";

                    // need the directory name so that we can ensure that the folder exists
                    var directoryName = Path.Combine(customCodeDeviceSnippetDirectory, Path.GetDirectoryName(directoryPathAndFileName));

                    // and also the filename that we will store the file under
                    var fileName = Path.GetFileName(directoryPathAndFileName);

                    // just in case we don't have the directory...
                    if (!Directory.Exists(directoryName))
                        Directory.CreateDirectory(directoryName);

                    // create the fully qualified file name
                    var fullyQualifiedFileName = Path.Combine(directoryName, fileName);

                    // get the time associated with this assembly
                    var snippetAssemblyBuildDateTimeUTC = ExtractAssemblyBuildDate.GetBuildDateTime(Assembly.GetExecutingAssembly()).ToUniversalTime();

                    // if it is there already, then check against the creation date of the assembly
                    if (File.Exists(fullyQualifiedFileName))
                    {
                        // this should be UTC because the time from the build assembly has already been
                        //    converted for the fact that it is expected to be in UTC time.
                        var fullyQualifiedFileNameCreationDateTimeUTC = File.GetCreationTimeUtc(fullyQualifiedFileName);
                        // A file on disk is replaced only when its creation time is older than the
                        // assembly build time. Files the user adds are never removed.
                        if (fullyQualifiedFileNameCreationDateTimeUTC < snippetAssemblyBuildDateTimeUTC)
                            File.Delete(fullyQualifiedFileName);
                    }

                    // re-assert who we are here...
                    if (!File.Exists(fullyQualifiedFileName))
                    {
                        // open the destination snippet file
                        using (FileStream fs = new FileStream(fullyQualifiedFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            // open the existing embedded resource snippet file
                            var existingSnippetFile = alrora_device.GetManifestResourceStream(fileResource);
                            if (existingSnippetFile != null)
                                existingSnippetFile.CopyTo(fs);
                        }

                        // The creation time is stamped with the build time, so the same build does
                        // not copy the file again on the next load.
                        File.SetCreationTimeUtc(fullyQualifiedFileName, snippetAssemblyBuildDateTimeUTC);
                    }
                }
            }
            catch (Exception e)
            {
                // A failed copy is only logged. Snippets are then loaded from whatever is already
                // on disk.
                Logger.ErrorFormat(5358, "Failed to copy embedded snippet files to the destination folder {0}: {1}", AssemblyResolver.CodeSnippetsDirectory, e.Message);
            }
        }

        /// <summary>
        /// Recursive method which gathers all sub-elements of this folder and adds them to a list.
        /// </summary>
        private List<ICodeSnippetMetadata> GatherSnippets(ICodeSnippetFolder folder)
        {
            // A subfolder with no subfolders adds only its own items. A subfolder that has
            // subfolders is walked recursively.
            List<ICodeSnippetMetadata> items = new List<ICodeSnippetMetadata>(folder.Items);
            foreach (var folderItem in folder.Folders)
                if (folderItem.Folders.Count > 0)
                    items.AddRange(GatherSnippets(folderItem));
                else
                    items.AddRange(folderItem.Items);
            return items;
        }
        #endregion

        /// <summary>
        /// Gets the command for inserting the selected code snippet into the document
        /// </summary>
        public ICommand InsertSnippetCommand => _insertSnippetCommand ?? (_insertSnippetCommand = new RelayCommand(p => InsertSnippet(p), q => CanInsertSnippet()));
        private void InsertSnippet(object value)
        {
            ICodeSnippetMetadata codeSnippetMeta = (ICodeSnippetMetadata)value;
            if (codeSnippetMeta != null)
            {
                ICodeSnippet codeSnippetIdea = codeSnippetMeta.GetCodeSnippet();
                if (codeSnippetIdea != null)
                {
                    CodeSnippetTemplateSession session = new CodeSnippetTemplateSession { CodeSnippet = codeSnippetIdea };
                    // CodeEditor is set by the code control. It must be set before a snippet is
                    // inserted, or this line throws.
                    session.Open(CodeEditor.ActiveView);
                }
            }

            // this code enables the return to the code window once clicked on (that is why is was changed from none to visible)
            CodeEditor.Focus();
        }

        private static bool CanInsertSnippet() => true;

        /// <summary>
        /// Sets an inbound message to feed to the code
        /// </summary>
        public object InboundMessage
        {
            // This property is write-only in effect. The getter always returns null.
            get { return null; }
            set
            {
                // Attachment names come from the current context, not from value, so the context
                // has to hold the message before this setter is called.
                LoadInboundAttachmentNames();
                _inboundMessage = value;
                InputMessageViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)InputMessageViewer, value);
            }
        }

        /// <summary>
        /// Gets the parameters passed
        /// </summary>
        public IDeviceUIParams DeviceUIParams => _deviceUIParams;

        /// <summary>
        /// Method used to set the names of the inbound attachements in the view model so that end user can peek at the message
        /// </summary>
        void LoadInboundAttachmentNames()
        {
            if (_deviceUIParams != null)
            {
                InboundMessageAttachmentNames = _deviceUIParams.ClientChannelDeviceContext.MessageContext == null ? null : _deviceUIParams.ClientChannelDeviceContext.MessageContext.ListAttachements().ToList();
            }
        }

        /// <summary>
        /// Gets or sets the names of the attachments
        /// </summary>
        public List<string> InboundMessageAttachmentNames
        {
            get { return _inboundMessageAttachmentNames; }
            set
            {
                if (!ReferenceEquals(_inboundMessageAttachmentNames, value))
                {
                    _inboundMessageAttachmentNames = value;
                    RaisePropertyChanged(nameof(InboundMessageAttachmentNames));
                    _selectedInboundMessageAttachment = null;

                    if (_inboundMessageAttachmentNames != null && _inboundMessageAttachmentNames.Count > 0)
                        SelectedInboundMessageAttachment = _inboundMessageAttachmentNames.Count > _selectedInboundAttachmentIndex ? _inboundMessageAttachmentNames[_selectedInboundAttachmentIndex] : _inboundMessageAttachmentNames[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected attachment
        /// </summary>
        public string SelectedInboundMessageAttachment
        {
            get { return _selectedInboundMessageAttachment; }
            set
            {
                if (_selectedInboundMessageAttachment != value)
                {
                    _selectedInboundMessageAttachment = value;
                    RaisePropertyChanged(nameof(SelectedInboundMessageAttachment));
                    // Selecting an attachment needs _deviceUIParams to be non-null, because the
                    // attachment stream is read from its context.
                    if (_selectedInboundMessageAttachment != null && !string.IsNullOrWhiteSpace(_selectedInboundMessageAttachment))
                    {
                        _selectedInboundAttachmentIndex = InboundMessageAttachmentNames.IndexOf(_selectedInboundMessageAttachment);

                        using (Stream strm = _deviceUIParams.ClientChannelDeviceContext.MessageContext.GetAttachment(_selectedInboundMessageAttachment))
                        {
                            StreamReader rdr = new StreamReader(strm);
                            var messageAsText = rdr.ReadToEnd();
                            InboundAttachmentViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)InboundAttachmentViewer, messageAsText);
                            ((IMessageViewer)InboundAttachmentViewer).IsReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the inbound attachment viewer 
        /// </summary>
        public FrameworkElement InboundAttachmentViewer
        {
            get { return _inboundAttachmentViewer; }
            set
            {
                if (!Equals(_inboundAttachmentViewer, value))
                {
                    _inboundAttachmentViewer = value;
                    RaisePropertyChanged(nameof(InboundAttachmentViewer));
                }
            }
        }

        /// <summary>
        /// Method used to set the names of the outbound attachments in the view model so that end user can peek at the message
        /// </summary>
        void LoadOutboundAttachmentNames()
        {
            if (_deviceUIParams != null)
            {
                ICollection<string> attachments = _deviceUIParams.ClientChannelDeviceContext.MessageContext.ListAttachements();
                // An empty attachment list is stored as null, so that the outbound list is hidden.
                if (attachments != null && attachments.Count > 0)
                    OutboundMessageAttachmentNames = attachments.ToList();
                else
                    OutboundMessageAttachmentNames = null;
            }
        }

        /// <summary>
        /// Gets or sets the names of the attachments
        /// </summary>
        public List<string> OutboundMessageAttachmentNames
        {
            get { return _outboundMessageAttachmentNames; }
            set
            {
                if (!ReferenceEquals(_outboundMessageAttachmentNames, value))
                {
                    _outboundMessageAttachmentNames = value;
                    RaisePropertyChanged(nameof(OutboundMessageAttachmentNames));
                    _selectedOutboundMessageAttachment = null;

                    if (_outboundMessageAttachmentNames != null && _outboundMessageAttachmentNames.Count > 0)
                        SelectedOutboundMessageAttachment = _outboundMessageAttachmentNames.Count > _selectedOutboundAttachmentIndex ? _outboundMessageAttachmentNames[_selectedOutboundAttachmentIndex] : _outboundMessageAttachmentNames[0];
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected attachment
        /// </summary>
        public string SelectedOutboundMessageAttachment
        {
            get { return _selectedOutboundMessageAttachment; }
            set
            {
                if (_selectedOutboundMessageAttachment != value)
                {
                    _selectedOutboundMessageAttachment = value;
                    RaisePropertyChanged(nameof(SelectedOutboundMessageAttachment));
                    if (_selectedOutboundMessageAttachment != null && !string.IsNullOrWhiteSpace(_selectedOutboundMessageAttachment))
                    {
                        _selectedOutboundAttachmentIndex = OutboundMessageAttachmentNames.IndexOf(_selectedOutboundMessageAttachment);

                        using (Stream strm = _deviceUIParams.ClientChannelDeviceContext.MessageContext.GetAttachment(_selectedOutboundMessageAttachment))
                        {
                            StreamReader rdr = new StreamReader(strm);
                            var messageAsText = rdr.ReadToEnd();
                            OutboundAttachmentViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)OutboundAttachmentViewer, messageAsText);
                            ((IMessageViewer)OutboundAttachmentViewer).IsReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the outbound attachment viewer 
        /// </summary>
        public FrameworkElement OutboundAttachmentViewer
        {
            get { return _outboundAttachmentViewer; }
            set
            {
                if (!Equals(_outboundAttachmentViewer, value))
                {
                    _outboundAttachmentViewer = value;
                    RaisePropertyChanged(nameof(OutboundAttachmentViewer));
                }
            }
        }

        /// <summary>
        /// Runs the Visual Studio device template with the code of the device
        /// </summary>
        void RunVsDeviceTemplate()
        {
            _deviceUIParams?.RunVsDeviceTemplate(Serialization.Serialize(Config.BaseClassCode, false));
        }

        /// <summary>
        /// The Visual Studio template is disabled for Bridge Dev code, which is detected by its
        /// RazorBase base class.
        /// </summary>
        bool CanCreateVsDevice() => !_isBridgeDevDevice;

        /// <summary>
        /// Updates the validation errors of the device after the code has been compiled
        /// </summary>
        void UpdateValidationErrors()
        {
            if (_deviceUIParams != null)
            {
                _deviceUIParams.ValidationErrors.Clear();
                // OriginalCompileErrors decides here whether to add an error, while CompileStatus
                // supplies the text.
                if (_config.BaseClassCode.OriginalCompileErrors.HasErrors)
                    _deviceUIParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this, _config.BaseClassCode.CompileStatus, null));
            }
        }

        /// <summary>
        /// Tells the user that the code has to be started to run
        /// </summary>
        void ShowClickStartToRun()
        {
            OutputMessageViewer = new TextViewer("");
            OutputViewerTitle = "Click Start To Run";
        }

        /// <summary>
        /// Shows the output message of the transform and updates the viewer titles
        /// </summary>
        void ShowTransformResult()
        {
            if (_deviceUIParams != null)
                OutputMessageViewer = MessageViewerFactory.CreateOrSetMessageViewer((IMessageViewer)OutputMessageViewer, _deviceUIParams.ClientChannelDeviceContext.MessageContext.Message);

            HL7MessageViewer inputHL7Viewer = InputMessageViewer as HL7MessageViewer;
            // When both messages are HL7, pairing the viewers lets them set the titles through
            // SetViewerTitles. Otherwise the titles show the message type names.
            if (inputHL7Viewer != null && OutputMessageViewer is HL7MessageViewer)
            {
                HL7MessageViewer.PairViewers(inputHL7Viewer, (HL7MessageViewer)_outputMessageViewer, SetViewerTitles);
            }
            else
            {
                if (_deviceUIParams != null)
                {
                    object outputMessage = _deviceUIParams.ClientChannelDeviceContext.MessageContext.Message;
                    if (outputMessage != null)
                        OutputViewerTitle = string.Format("Output Message: {0}", outputMessage.GetType().Name);
                    else
                        OutputViewerTitle = "Output Message";
                }

                object inputMessage = ((IMessageViewer)_inputMessageViewer).Message;
                if (inputMessage != null)
                    InputViewerTitle = string.Format("Input Message: {0}", inputMessage.GetType().Name);
                else
                    InputViewerTitle = "Input Message";
            }

            // Outbound attachments are read from the same context after processing, so they belong
            // to the output message.
            LoadOutboundAttachmentNames();
            RunningVisibility = Visibility.Collapsed;
        }
    }
}

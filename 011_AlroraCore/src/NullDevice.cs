using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Alrora.Core
{
    /// <summary>
    /// IsReference keeps object identity when serialized. Only Configuration is a DataMember, so
    /// Comment is not written by this contract.
    /// </summary>
    [DataContract(IsReference = true)]
    public class NullDeviceConfig : System.ComponentModel.INotifyPropertyChanged
    {
        [DataMember]
        public string Configuration
        {
            get
            {
                return _Configuration;
            }
            set
            {
                // No events are raised when the same value is assigned again. Both setters also
                // raise CommentAndConfig because it is computed from both.
                var isChanged = _Configuration != value;
                if (isChanged)
                {
                    _Configuration = value;

                    OnPropertyChanged("Configuration");
                    OnPropertyChanged("CommentAndConfig");
                }
            }
        }
        private string _Configuration;

        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                var isChanged = _Comment != value;
                if (isChanged)
                {
                    _Comment = value;

                    OnPropertyChanged("Comment");
                    OnPropertyChanged("CommentAndConfig");
                }
            }
        }
        private string _Comment;


        public string CommentAndConfig
        {
            get
            {
                // A null Comment or Configuration formats as empty. For example, Comment "a" and
                // Configuration "b" give "a\n\nb", and a null Comment gives "\n\nb".
                return string.Format("{0}\n\n{1}", Comment ?? string.Empty, Configuration);
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copying to a local means a handler removed between the check and the call cannot
            // cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
        
    }

    [DevicePlugin("Null Device", "A device that does nothing", DeviceDefinitionFlags.Source, typeof(object), typeof(object), typeof(NullDeviceConfigurationFactory))]
    public class NullDevice : BaseDevice<NullDeviceConfig>
    {
        // Allows us to wait on this device being called
        private ManualResetEvent _Event;

        /// <summary>
        /// The last message seen by this device
        /// </summary>
        public IMessageContext LastMessageContext { get; set; }

        /// <summary>
        /// A ManualResetEvent that is triggered when the 
        /// process method is called
        /// </summary>
        public ManualResetEvent Event
        {
            // Created unsignaled on first access.
            get { return _Event ?? (_Event = new ManualResetEvent(false)); }
        }

        /// <summary>
        /// An action that is fired when this instance's OnLoad method is called
        /// </summary>
        public Action<NullDevice> OnLoadAction { get; set; }

        /// <summary>
        /// An action that is fired when this instance's OnStart method is called
        /// </summary>
        public Action<NullDevice> OnStartAction { get; set; }


        /// <summary>
        /// An action that is fired when this instance's OnStop method is called
        /// </summary>
        public Action<NullDevice> OnStopAction { get; set; }

        /// <summary>
        /// An action that is fired when this instance's ProcessMessage method is called
        /// </summary>
        public Action<NullDevice, IMessageContext> PostProcessingAction { get; set; }


        /// <summary>
        /// An action that is fired when this instance's OnError method is called
        /// </summary>
        public Action<NullDevice, IMessageContext, ErrorEventArgs> OnErrorAction { get; set; }



        /// <summary>
        /// The count of processed messages
        /// </summary>
        public int MessagesProcessed { get; set; }

        /// <summary>
        /// The count of LoadModule executions
        /// </summary>
        public int LoadCount { get; set; }

        /// <summary>
        /// The count of StartModule executions
        /// </summary>
        public int StartCount { get; set; }

        /// <summary>
        /// The count of StopModule executions
        /// </summary>
        public int StopCount { get; set; }

        /// <summary>
        /// Tracks the number of times OnError was recieved
        /// </summary>
        public int ErrorCount { get; set; }

        /// <summary>
        /// Called when the module is loaded
        /// </summary>
        public override void Load(string configuration)
        {
            // Each counter goes up before its hook runs, so the hook sees the current call
            // counted. On the first Load, OnLoadAction sees LoadCount 1. An exception from a hook
            // propagates after the count.
            LoadCount++;

            if (OnLoadAction != null)
                OnLoadAction(this);
        }


        /// <summary>
        /// Called when the module is started
        /// </summary>
        public override void Start()
        {
            StartCount++;

            if (OnStartAction != null)
                OnStartAction(this);
        }


        /// <summary>
        /// Called when the module is stopped
        /// </summary>
        public override void Stop()
        {
            StopCount++;

            if (OnStopAction != null)
                OnStopAction(this);
        }


        /// <summary>
        /// Counts and remembers the messages that pass through the device
        /// </summary>
        public override void ProcessMessage(IMessageContext context)
        {
            MessagesProcessed++;

            // Set before the hook runs, so PostProcessingAction sees LastMessageContext equal to
            // context.
            LastMessageContext = context;

            if (PostProcessingAction != null)
                PostProcessingAction(this, context);

            Event.Set();
        }



        public override void OnError(IMessageContext context, ErrorEventArgs args)
        {
            // Only counts the error and forwards it to the hook.
            ErrorCount++;

            if (OnErrorAction != null)
                OnErrorAction(this, context, args);
        }
    }

    
}

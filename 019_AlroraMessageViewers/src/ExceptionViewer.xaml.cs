using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Interaction logic for ExceptionViewer.xaml
    /// </summary>
    public partial class ExceptionViewer : UserControl, IMessageViewer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExceptionViewer()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's properties, such as Message and
            // AsString.
            this.DataContext = this;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"><see cref="System.Exception"/> Message to display</param>
        public ExceptionViewer(Exception message) : this() 
        {
            this.Message = message;
        }

        /// <summary>
        /// Creates a new instance of this type
        /// </summary>
        /// <returns></returns>
        public FrameworkElement Create()
        {
            return new ExceptionViewer();
        }

        #region Events
        public event EventHandler MessageChanged;
        #endregion

        #region DependencyProperties
		/// <summary>
		/// The change callback raises MessageChanged on every actual value change. This includes
		/// values set through bindings, which bypass the CLR setter.
		/// </summary>
		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
			"Message", typeof(object), typeof(ExceptionViewer),
			new UIPropertyMetadata(null, new PropertyChangedCallback(MessagePropertyChanged)));
        #endregion

        #region Public Properties

        /// <summary>
        /// The Exception's text
        /// </summary>
        public string AsString
        {
            // Only the exception's own Message text is returned, not inner exceptions or the stack
            // trace.
            get { return Message == null ? string.Empty : ((Exception)Message).Message; }
        }

        public bool IsReadOnly
        {
            get { return this.txtViewer.IsReadOnly; }
            set { this.txtViewer.IsReadOnly = value; }
        }

        public object Message
        {
            get { return this.GetValue(MessageProperty); }

            set {
                // If the old and new values are both non-null and their ToString text matches,
                // nothing is stored and MessageChanged is not raised. When a message is already
                // set, a non-Exception value throws InvalidCastException.
                if (Message == null || value == null || ((Exception)value).ToString() != ((Exception)Message).ToString())
                    this.SetValue(MessageProperty, value);
            }
        }
        /// <summary>
        /// Static because dependency property callbacks are static. It forwards the change to the
        /// instance that owns the property.
        /// </summary>
        private static void MessagePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((ExceptionViewer)sender).OnMessageChanged(e.NewValue);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Event fired when the Message is Changed
        /// </summary>
        /// <param name="message"></param>
        protected virtual void OnMessageChanged(object message)
        {
            // Copying to a local guards against a handler being removed between the null check and
            // the call.
            EventHandler handler = MessageChanged;
            if (null != handler) handler(this, new EventArgs());
        }

        #endregion

        #region Methods

        public void Dispose()
        {

        }
        #endregion

        #region Public Methods

        private List<System.Type> m_HandledTypes;
        /// <summary>
        /// Gets the Message Types handled by this instance.
        /// </summary>
        public List<Type> HandledTypes
        {
            get
            {
                // Created once on first access. Because the type is Exception, callers matching by
                // base type may route any exception here.
                if (m_HandledTypes == null)
                    m_HandledTypes = new List<Type>(new Type[] { typeof(Exception) });
                return m_HandledTypes;
            }
        }

        /// <summary>
        /// Provided a string, determines if this viewer is for it by attempting to deserialize.
        /// </summary>
        /// <param name="message">The xml string.</param>
        /// <returns>True or false if deserialization was successful.</returns>
        public bool IsViewerForString(string message)
        {
            // Always false. This viewer is only chosen by message type.
            return false;
        }

        private IMessageViewer m_SynchronizeSelectionWith;
        /// <summary>
        /// Gets/Sets the message viewer with which to synchronize selections with.
        /// </summary>
        public IMessageViewer SynchronizeSelectionWith
        {
            get { return m_SynchronizeSelectionWith; }
            set { m_SynchronizeSelectionWith = value; }
        }

        private object m_CompareTo;
        /// <summary>
        /// Gets/Sets the message to display in the secondary pane for comparison
        /// </summary>
        public object CompareTo
        {
            get { return m_CompareTo; }
            set { m_CompareTo = value; }
        }
        #endregion
    }
}

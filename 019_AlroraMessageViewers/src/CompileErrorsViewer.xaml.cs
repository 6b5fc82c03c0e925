using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Alrora.Core;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Interaction logic for CompileErrorsViewer.xaml
    /// </summary>
    public partial class CompileErrorsViewer : UserControl, IMessageViewer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CompileErrorsViewer()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties, such as
            // CompileResult and AsString.
            this.DataContext = this;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compileResult"><see cref="CompilerResults"/> Message to display</param>
        public CompileErrorsViewer(CompilerResults compileResult) : this()
        {
            // This goes through the Message setter, so the result is stored in
            // CompileResultProperty and the grid binding picks it up.
            this.Message = compileResult;
        }

        /// <summary>
        /// Creates a new instance of this type
        /// </summary>
        /// <returns></returns>
        public FrameworkElement Create()
        {
            // Returns a new, empty viewer. It does not copy this instance's message, comparison or
            // read-only settings.
            return new CompileErrorsViewer();
        }

        #region Events
        public event EventHandler MessageChanged;
        #endregion

        #region DependencyProperties
		/// <summary>
		/// The result is a dependency property so that bindings refresh whenever a new result is
		/// assigned. The default is null, meaning no errors are shown.
		/// </summary>
		public static readonly DependencyProperty CompileResultProperty = DependencyProperty.Register(
			"CompileResult", typeof(CompilerResults), typeof(CompileErrorsViewer),
			new UIPropertyMetadata(null));
        #endregion

        #region Public Properties
        /// <summary>
        /// <see cref="CompilerResults"/> Message to display
        /// </summary>
        public CompilerResults CompileResult
        {
            get { return (CompilerResults)this.GetValue(CompileResultProperty); }
            set { this.SetValue(CompileResultProperty, value); }
        }

        /// <summary>
        /// The CompileErrors as string
        /// </summary>
        public string AsString
        {
            // Each error is joined with "\n". A null message gives an empty string rather than an
            // exception.
            get { return Message == null ? string.Empty : ((CompilerResults)Message).Errors.Cast<CompilerError>().Stringify("\n");  }
        }

        /// <summary>
        /// Message to display
        /// </summary>
        public object Message
        {
            get { return this.CompileResult; }
            // Any value that is not a CompilerResults throws InvalidCastException here. Null is
            // accepted and clears the display.
            set { this.CompileResult = (CompilerResults)value; }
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

        public bool IsReadOnly
        {
            get { return this.errorsGrid.IsReadOnly; }
            set { this.errorsGrid.IsReadOnly = value; }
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
                // Created once on first access, and the same list is returned after that. A caller
                // that changes it changes what this instance reports.
                if (m_HandledTypes == null)
                    m_HandledTypes = new List<Type>(new Type[] { typeof(CompilerResults) });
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
            // Always false. This viewer is only chosen by message type through HandledTypes, never
            // from a raw string.
            return false;
        }

        #endregion
    }
}

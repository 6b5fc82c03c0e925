/*
 * Shows a string message both as HTML source in a syntax editor and rendered in a browser control,
 * and implements the viewer contract used to choose and create viewers. Setting Message runs the
 * change callback. That callback raises MessageChanged, formats the editor when the old value was
 * null, and re-renders the browser. Ctrl+F or the toggle handler opens or closes a single search
 * window, and the image handler reformats on demand.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;
using Microsoft.Win32;

#endregion

namespace Alrora.MessageViewers
{
    public partial class HTMLViewer : IMessageViewer
    {
        /// <summary>
        /// The default is null. WPF calls MessagePropertyChanged only when the value actually
        /// changes, so assigning an equal value twice does nothing.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(HTMLViewer), new UIPropertyMetadata(null, MessagePropertyChanged));
        private EventHandler m_MessageChanged;
        private SyntaxEditorSearch m_SearchWindow = null;
        private List<Type> m_HandledTypes;

        public HTMLViewer()
        {
            InitializeComponent();
            DataContext = this;
        }

        public HTMLViewer(string message)
            : this()
        {
            Message = message;
        }

        #region IMessageViewer Members

        /// <summary>
        /// This is the factory use: it returns a fresh, empty viewer, not this instance.
        /// </summary>
        public FrameworkElement Create()
        {
            return new HTMLViewer();
        }

        public string AsString
        {
            get { return (Message == null) ? string.Empty : Message.ToString(); }
        }

        #endregion

        private static void MessagePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var comp = (HTMLViewer)sender;
            comp.OnMessageChanged(e.NewValue);
            // Formats only when the previous message was null, meaning the first assignment or the
            // first one after clearing. Replacing one message with another skips formatting.
            if (e.OldValue == null)
            {
                EditorCommands.FormatDocument.Execute(null, comp.HtmlSyntaxEditor);
            }
            // A null message clears the browser by navigating to an empty string.
            comp.Browser.NavigateToString(e.NewValue == null ? "" : e.NewValue.ToString());
        }

        #region IMessageViewer Members

        public object Message
        {
            get { return GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        #endregion

        protected virtual void OnMessageChanged(object message)
        {
            // The delegate is copied to a local so that a handler removed between the check and
            // the call cannot leave a null to invoke.
            var messageChanged = m_MessageChanged;
            if (null != messageChanged) messageChanged(this, new EventArgs());
        }

        #region IMessageViewer Members

        public bool IsReadOnly
        {
            get { return HtmlSyntaxEditor.Document.IsReadOnly; }
            set { HtmlSyntaxEditor.Document.IsReadOnly = value; }
        }

        public event EventHandler MessageChanged
        {
            add { m_MessageChanged += value; }
            remove { m_MessageChanged -= value; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (null != Browser) Browser.Dispose();
            HtmlSyntaxEditor = null;
        }

        #endregion

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            EditorCommands.FormatDocument.Execute(null, HtmlSyntaxEditor);
        }

        private void ToggleSearchWindow(object sender, RoutedEventArgs e)
        {
            if (null == m_SearchWindow)
            {
                m_SearchWindow = new SyntaxEditorSearch(this.HtmlSyntaxEditor);
                // Clears the field when the window closes, so the next toggle builds a new window
                // instead of reusing the closed one.
                m_SearchWindow.Closed += (oCl, eCl) => m_SearchWindow = null;
            }
            if (m_SearchWindow.IsVisible) m_SearchWindow.Close();
            else m_SearchWindow.Show();
        }

        private void SyntaxEditorCommandStrokes(object sender, KeyEventArgs e)
        {
            // F with either Ctrl key toggles the search window. Marking the event handled stops
            // the editor from also processing the keystroke.
            if (e.Key == Key.F && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ToggleSearchWindow(null, null);
                e.Handled = true;
            }
        }
        #region IMessageViewer Members

        public List<Type> HandledTypes
        {
            get
            {
                // Created on first read and shared after that; it lists only string.
                if (null == m_HandledTypes) m_HandledTypes = new List<Type> { typeof(string) };
                return m_HandledTypes;
            }
        }

        public bool IsViewerForString(string message)
        {
            // A null message throws on Length and is caught, so it returns false just like an
            // empty one. For example, "<HTML><body>" returns true through the case-insensitive
            // search.
            try
            {
                if (message.Length > 0)
                {
                    if (message.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        #endregion

        private IMessageViewer compareTo;
        public IMessageViewer SynchronizeSelectionWith
        {
            get { return compareTo; }
            set { compareTo = value; }
        }

        private object m_CompareTo;
    
        public object CompareTo 
        {
          get { return m_CompareTo; }
          set { m_CompareTo = value; }
        }
    }
}

/*
 * Hosts a WPF RichTextBox whose content is mirrored into the DocumentBinary dependency property as
 * XamlPackage bytes, in both directions. Edits restart a one-shot timer, and when it fires a save
 * runs on the dispatcher, writes the bytes to DocumentBinary and queues OnDocumentChanged. Setting
 * DocumentBinary from outside reloads the box through Refresh. Two flags break the loop:
 * _documentInvalid makes the property callback ignore the control's own writes, and
 * _bDocumentChanging makes TextChanged ignore changes caused by a reload.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Alrora.Core;
using DataFormats = System.Windows.DataFormats;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = System.Windows.MessageBox;

namespace Alrora.Share
{
    public partial class RichTextBoxEx
    {
        public static readonly DependencyProperty DocumentBinaryProperty = DependencyProperty.Register("DocumentBinary",
            typeof (byte[]),
            typeof (RichTextBoxEx), new UIPropertyMetadata(DocumentBinaryChanged));

        private bool _bDocumentChanging;
        private bool _documentInvalid;
        /// <summary>
        /// Holds the last bytes received from outside, and Refresh loads from this field rather
        /// than from the property.
        /// </summary>
        private byte[] _documentBinary;
        private System.Timers.Timer _editTimer;
        public event EventHandler OnDocumentChanged;

        public RichTextBoxEx()
        {
            InitializeComponent();
            rtb.TextChanged += rtb_TextChanged;
        }

        void rtb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_bDocumentChanging)
                return;
            RestartEditTimer();
        }

        void _editTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised off the UI thread, so the save is marshalled to the dispatcher
            // that owns rtb.
            Dispatcher.BeginInvoke((Action)Editor_Handler);
        }

        void RestartEditTimer()
        {
            if (_editTimer == null)
            {
                _editTimer = new System.Timers.Timer(750);
                // The timer is one-shot, firing once 750 ms after the last edit.
                _editTimer.AutoReset = false;
                _editTimer.Elapsed += _editTimer_Elapsed;
            }
            // Stopping and then starting resets the countdown, so continuous typing postpones the
            // save until a pause.
            _editTimer.Stop();
            _editTimer.Start();
        }

        void Editor_Handler()
        {
            MemoryStream mStream = new MemoryStream();
            try
            {
                // This is set before the property write so DocumentBinaryChanged does not reload
                // bytes the control has just produced.
                _documentInvalid = true;
                TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                range.Save(mStream, DataFormats.XamlPackage);
                DocumentBinary = mStream.ToArray();
                _documentInvalid = false;
                // The event is queued rather than raised inline, so handlers run after this save
                // completes.
                if (OnDocumentChanged != null)
                    Dispatcher.BeginInvoke((Action)delegate { OnDocumentChanged(this, new EventArgs()); });
            }
            finally
            {
                if (mStream != null)
                    mStream.Dispose();
            }
        }

        public byte[] DocumentBinary
        {
            get { return (byte[])GetValue(DocumentBinaryProperty); }
            set { SetValue(DocumentBinaryProperty, value); }
        }

        public static void DocumentBinaryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RichTextBoxEx editor = (RichTextBoxEx)sender;
            // Ignore when we are changing from within object
            if (editor._documentInvalid)
                return;
            editor._documentBinary = e.NewValue as byte[];
            editor.Refresh();
        }

        void Refresh()
        {
            try
            {
                _bDocumentChanging = true;
                FlowDocument doc = null;
                if (_documentBinary != null)
                    try
                    {
                        using (MemoryStream mStream = new MemoryStream(_documentBinary))
                        {
                            doc = new FlowDocument();
                            TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
                            // If the bytes are not a valid XamlPackage, Load throws and the catch
                            // shows the exception text in the box instead.
                            range.Load(mStream, DataFormats.XamlPackage);
                        }
                    }
                    catch (Exception exc)
                    {
                        try
                        {
                            // Angle brackets and apostrophes are escaped so the exception text
                            // parses as plain content of the FlowDocument element.
                            doc =
                                XamlReader.Parse(@"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                                    exc.ToString().Replace(@"<", @"&lt;").Replace(@">", @"&gt;").Replace(@"'", @"&apos;") +
                                    "</FlowDocument>") as FlowDocument;
                        }
                        catch
                        {
                            // If the error text fails to parse, a message box reports the error
                            // and doc keeps the FlowDocument created before Load failed.
                            MessageBox.Show(string.Format(@"Unable to load document as XAML, error=\n\n{0}", exc.GetExceptionChain(false)));
                        }
                    }

                // doc is null here when _documentBinary is null, or when the parse returned
                // something other than a FlowDocument.
                if (doc == null)
                    doc = new FlowDocument();
                rtb.Document = doc;
            }
            finally
            {
                // The flag is cleared in finally so a failed reload cannot leave later edits
                // ignored.
                _bDocumentChanging = false;
            }
        }

        public FlowDocument Document { get { return rtb.Document;} }
    }
}

/*
 * Shows a SerializeableMailMessage in a WPF control. Assigning Message unpacks the mail into
 * string properties (From, To, Subject, Body, DateStamp) and an attachment list, and each of these
 * raises PropertyChanged so that bindings on this control, which is its own DataContext, refresh.
 * Double-clicking an attachment's TextBlock writes its bytes into the temp folder and hands that
 * path to the shell. A menu item whose Tag holds the attachment saves it through a file dialog
 * instead. Both handlers catch any failure and report it in a MessageDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using Alrora.Core;
using Microsoft.Win32;
using ListView = System.Windows.Controls.ListView;
using UserControl = System.Windows.Controls.UserControl;

namespace Alrora.MessageViewers.EmailViewer
{
	/// <summary>
	/// Base form for message viewing controls
	/// </summary>
	public partial class EmailViewer : UserControl, IMessageViewer, INotifyPropertyChanged
	{
		public EmailViewer()
		{
			InitializeComponent();
            // Bindings resolve against this control's own properties, such as From and
            // Attachments.
            DataContext = this;
		}

		/// <summary>
		/// Returns a fresh, empty viewer; the current message is not carried over.
		/// </summary>
		public System.Windows.FrameworkElement Create()
		{
			return new EmailViewer();
		}

		#region Events
		public event EventHandler MessageChanged;

		#endregion

		#region Public Properties
        /// <summary>
        /// Holds the last assigned message; the display properties below are derived from it in the
        /// Message setter.
        /// </summary>
        private SerializeableMailMessage m_MailMessage;
		public object Message
		{
			get { return m_MailMessage; }

			set
			{
				// This is a reference comparison, so assigning the same instance again skips the
				// rebuild and its notifications.
				if (m_MailMessage == value)
					return;

			    // A value that is not a SerializeableMailMessage makes the field null and returns
			    // early, leaving the display properties as they were.
			    m_MailMessage = value as SerializeableMailMessage;
			    if (m_MailMessage == null) return;
			    var msg = m_MailMessage.GetMailMessage();
			    // A null subject, body, date or sender skips that assignment, so the previous
			    // value stays shown.
			    if (msg.Subject != null)
			        Subject = msg.Subject;

			    if (msg.Body != null)
			        Body = msg.Body;
			    if (m_MailMessage.DateStamp != null)
			        DateStamp = m_MailMessage.DateStamp.ToString();

			    if (msg.From != null)
			        From = msg.From.Address;
            // build string of addresses separated by commas
                var addresses = new StringBuilder();
                // To, CC and Bcc are merged into one line: recipients A and B build "A, B, ", and
                // the trailing two characters are then cut to give "A, B". With no recipients the
                // builder stays empty and is used as is.
                foreach (var address in msg.To.Concat(msg.CC).Concat(msg.Bcc)) {
                    addresses.Append(address.Address + ", ");
                }
                // remove trailing ", "
                To = addresses.Length > 2 ? addresses.Remove(addresses.Length - 2, 2).ToString() : addresses.ToString();

                var attachments = new List<EmailViewerAttachment>();
                // Each entry's Key becomes the display name and its Value the bytes.
                if (m_MailMessage.Attachments != null && m_MailMessage.Attachments.Count > 0)
                    m_MailMessage.Attachments.ForEach(att => attachments.Add(new EmailViewerAttachment { Name = att.Key, Binary = att.Value }));
                // A new list is built on every change, so this reference always differs and
                // PropertyChanged fires even when there are no attachments.
                Attachments = attachments;
			}
		}

        /// <summary>
        /// Email body as string
        /// </summary>
        public string AsString
        {
            // Rebuilds the mail from the serialized form on each read and returns only its Body.
            get { return m_MailMessage == null ? string.Empty : m_MailMessage.GetMailMessage().Body; }
        }

        private string m_From;
        /// <summary>
        /// This setter and the other string setters raise PropertyChanged only when the value
        /// differs, so assigning the same text again does not refresh bindings.
        /// </summary>
        public string From
        {
            get { return m_From; }
            set { if (m_From != value) { m_From = value; OnPropertyChanged("From"); } }
        }

        private string m_To;
        public string To
        {
            get { return m_To; }
            set { if (m_To != value) { m_To = value; OnPropertyChanged("To"); } }
        }

        private string m_DateStamp;
        public string DateStamp
        {
            get { return m_DateStamp; }
            set { if (m_DateStamp != value) { m_DateStamp = value; OnPropertyChanged("DateStamp"); } }
        }

        private string m_Body;
        public string Body
        {
            get { return m_Body; }
            set { if (m_Body != value) { m_Body = value; OnPropertyChanged("Body"); } }
        }


        private string m_Subject;
        public string Subject
        {
            get { return m_Subject; }
            set { if (m_Subject != value) { m_Subject = value; OnPropertyChanged("Subject"); } }
        }

        private List<EmailViewerAttachment> m_Attachments;
        public List<EmailViewerAttachment> Attachments
        {
            get { return m_Attachments; }
            set
            {
                if (m_Attachments == value)
                    return;
                m_Attachments = value;
                OnPropertyChanged("Attachments");
            }
        }

		/// <summary>
		/// Gets/Sets the readonly property
		/// </summary>
		public bool IsReadOnly
		{
			// Always reports true, and the setter discards whatever value it is given.
			get { return true; }
			set { }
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

        #region Methods



		public new void Dispose()
		{

		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
		/// <summary>
		/// The handler is copied to a local before the null check, so a subscriber removed between
		/// the check and the call cannot cause a null invocation.
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler) handler(this, e);
		}

		#endregion

        #region Attachment handlers
        private void Attachments_Clicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a double click opens the file; single clicks and senders that are not a
                // TextBlock tagged with an attachment are ignored.
                if (e.ClickCount != 2) return;
                var ctl = sender as TextBlock;
                if (ctl == null) return;
                var att = ctl.Tag as EmailViewerAttachment;
                if (att == null) return;

                //save the file to temp directory
                var fileName = Path.GetFileName(att.Name);
                var tempDir = Path.GetFullPath(Path.GetTempPath());
                // GetFileName drops any directory part of the attachment name, and the combined
                // path is normalized before the check below.
                var temp = string.IsNullOrEmpty(fileName) ? null : Path.GetFullPath(Path.Combine(tempDir, fileName));
                // The result must lie under the temp folder and be longer than it. For example,
                // the name ".." resolves to the folder's parent and throws, as does an empty name;
                // the exception is handled by the catch below.
                if (temp == null || !temp.StartsWith(tempDir, StringComparison.OrdinalIgnoreCase) || temp.Length == tempDir.Length)
                    throw new InvalidOperationException("Invalid attachment file name: " + att.Name);
                // WriteAllBytes replaces any existing temp file that has the same name.
                File.WriteAllBytes(temp, att.Binary);

                //let the os figure out what program to open it in
                System.Diagnostics.Process.Start(temp);
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Shell Failed", true, MessageDialogStyle.Ok, "Failed to open attachment: {0}", ex);
            }
        }

        /// <summary>
        /// Runs from a MenuItem whose Tag holds the attachment; the dialog opens prefilled with the
        /// attachment's name.
        /// </summary>
        private void SaveAttachment(object sender, RoutedEventArgs e)
        {
            try
            {
                var mnu = sender as MenuItem;
                if (mnu == null) return;
                var att = mnu.Tag as EmailViewerAttachment;
                if (att == null) return;

                //brings up a save file dialog to save the attachment
                var saveFileDialog1 = new SaveFileDialog {FileName = att.Name};

                var res = saveFileDialog1.ShowDialog();

                // ShowDialog returns a nullable bool, and the bytes are written only on a true
                // result; cancel or null writes nothing.
                if (res.GetValueOrDefault() && res != null)
                {
                    File.WriteAllBytes(saveFileDialog1.FileName, att.Binary);
                }
            }
            catch (Exception ex)
            {
                MessageDialog.ShowFormat("Save Failed", true, MessageDialogStyle.Ok, "Failed to save attachment: {0}", ex);
            }
        }
        #endregion

		#region Public Methods

		/// <summary>
		/// Created on first read and reused after that; its single entry names
		/// SerializeableMailMessage as the type this viewer takes.
		/// </summary>
		private List<System.Type> m_HandledTypes;
		/// <summary>
		/// Gets the Message Types handled by this instance.
		/// </summary>
		public List<Type> HandledTypes
		{
			get
			{
				if (m_HandledTypes == null)
					m_HandledTypes = new List<Type>(new Type[] { typeof(SerializeableMailMessage) });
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
			// Always reports false without inspecting the string.
			return false;
		}

		#endregion
	}
}

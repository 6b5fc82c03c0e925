using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Alrora.Core;
using Alrora.Core.Internal;
using Alrora.MessageViewers;
using Alrora.Queue.Entity;
using Microsoft.Win32;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// Shows a message of the queue in an HL7 viewer (editable when edits are allowed) to queue it, or reads
    /// the HL7 messages of a file to queue them one by one.
    /// </summary>
    public partial class QueueMessageDialog : WindowBase
    {
        public QueueMessageDialog(QueueDeviceViewModel2 viewModel, bool AllowEdits)
        {
            InitializeComponent();
            MessageViewer = new Hl7Viewer { IsReadOnly = !AllowEdits };
            ViewerHost.Content = MessageViewer;
            OpenFileButton.Visibility = AllowEdits ? Visibility.Collapsed : Visibility.Visible;
            var selected = viewModel.SelectedMessage as Message;
            if (selected != null)
                MessageViewer.Message = selected.Object;
        }

        /// <summary>The viewer holding the message to queue.</summary>
        public Hl7Viewer MessageViewer { get; }

        /// <summary>The messages read from a file, or null.</summary>
        public List<IMessageData> Messages { get; private set; }

        /// <summary>The single message to queue when no file was read.</summary>
        public object Message { get; private set; }

        public void CloseStreams()
        {
            Messages = null;
        }

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "HL7 files|*.hl7;*.txt|All files|*.*" };
            if (dialog.ShowDialog(this) != true)
                return;

            // Each message starts at an MSH segment; frame characters around messages are dropped.
            var text = File.ReadAllText(dialog.FileName).Replace("\x0b", "").Replace("\x1c", "");
            Messages = Regex.Split(text, @"(?=^MSH\|)", RegexOptions.Multiline)
                            .Select(m => m.Trim('\r', '\n'))
                            .Where(m => m.StartsWith("MSH|"))
                            .Select(m => (IMessageData)new ReadonlyMessage(m.Replace("\r\n", "\r").Replace('\n', '\r')))
                            .ToList();
            FileText.Text = string.Format("{0}: {1} message(s)", Path.GetFileName(dialog.FileName), Messages.Count);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (Messages == null)
                Message = MessageViewer.Message;
            DialogResult = true;
        }
    }
}

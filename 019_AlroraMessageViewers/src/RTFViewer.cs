using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    /// <summary>Shows a rich text (RTF) message as formatted text.</summary>
    public class RTFViewer : UserControl, IMessageViewer
    {
        private readonly RichTextBox box = new RichTextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private object message;

        public RTFViewer()
        {
            Content = box;
        }

        public event EventHandler MessageChanged;

        public object Message
        {
            get { return message; }
            set
            {
                message = value;
                var range = new TextRange(box.Document.ContentStart, box.Document.ContentEnd);
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(value as string ?? string.Empty)))
                {
                    try
                    {
                        range.Load(stream, DataFormats.Rtf);
                    }
                    catch (ArgumentException)
                    {
                        range.Text = value as string ?? string.Empty;
                    }
                }
                MessageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public List<Type> HandledTypes
        {
            get { return new List<Type>(); }
        }

        public object CompareTo { get; set; }

        public IMessageViewer SynchronizeSelectionWith { get; set; }

        public bool IsReadOnly
        {
            get { return box.IsReadOnly; }
            set { box.IsReadOnly = value; }
        }

        public string AsString
        {
            get { return message as string; }
        }

        public void Dispose()
        {
        }

        public FrameworkElement Create()
        {
            return new RTFViewer();
        }

        public bool IsViewerForString(string text)
        {
            return MessageTypeParser.InferMessageType(text) == MessageTypeParser.MessageType.RTF;
        }
    }
}

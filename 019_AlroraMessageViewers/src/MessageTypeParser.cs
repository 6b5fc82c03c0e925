using System;
using System.Windows;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    /// <summary>Infers what a text message is (HL7, XML, HTML, RTF or plain text) and picks its viewer.</summary>
    public static class MessageTypeParser
    {
        public enum MessageType
        {
            Text,
            HL7,
            XML,
            HTML,
            RTF,
        }

        public static MessageType InferMessageType(string message)
        {
            var text = (message ?? string.Empty).TrimStart();
            if (text.StartsWith("MSH", StringComparison.Ordinal) || text.StartsWith("FHS", StringComparison.Ordinal) || text.StartsWith("BHS", StringComparison.Ordinal)) return MessageType.HL7;
            if (text.StartsWith("{\\rtf", StringComparison.Ordinal)) return MessageType.RTF;
            if (text.StartsWith("<!DOCTYPE html", StringComparison.OrdinalIgnoreCase) || text.StartsWith("<html", StringComparison.OrdinalIgnoreCase)) return MessageType.HTML;
            if (text.StartsWith("<", StringComparison.Ordinal))
            {
                try
                {
                    System.Xml.Linq.XDocument.Parse(text);
                    return MessageType.XML;
                }
                catch (System.Xml.XmlException)
                {
                }
            }
            return MessageType.Text;
        }

        /// <summary>The viewer for the text: the current one when it is of the right type, otherwise a new one.</summary>
        public static FrameworkElement InferCreateViewer(IMessageViewer currentViewer, string message)
        {
            object content = message;
            Type viewerType;
            Func<FrameworkElement> create;
            switch (InferMessageType(message))
            {
                case MessageType.HL7:
                    viewerType = typeof(Hl7Viewer);
                    create = () => new Hl7Viewer();
                    content = new HL7Message(message);
                    break;
                case MessageType.XML:
                    viewerType = typeof(XMLViewer);
                    create = () => new XMLViewer();
                    break;
                case MessageType.HTML:
                    viewerType = typeof(HTMLViewer);
                    create = () => new HTMLViewer();
                    break;
                case MessageType.RTF:
                    viewerType = typeof(RTFViewer);
                    create = () => new RTFViewer();
                    break;
                default:
                    viewerType = typeof(TextViewer);
                    create = () => new TextViewer();
                    break;
            }
            if (currentViewer != null && currentViewer.GetType() == viewerType)
            {
                currentViewer.Message = content;
                return (FrameworkElement)currentViewer;
            }
            currentViewer?.Dispose();
            var viewer = create();
            ((IMessageViewer)viewer).Message = content;
            return viewer;
        }
    }
}

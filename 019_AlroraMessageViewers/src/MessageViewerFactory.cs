/*
 * Chooses and builds the WPF control that displays a message object, and also reports which viewer
 * type a message would get without building one. CreateOrSetMessageViewer works through a fixed
 * order of checks: registered external viewers matched by exact type, then built-in message types,
 * then strings, and finally a plain-text fallback. Each choice goes to CreateOrReuseViewer, which
 * keeps the caller's current viewer when its type already matches. GetMessageViewerType repeats
 * the same order to answer by type alone, so the two methods must change together. External
 * viewers are kept in one static list that any caller can add to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.Windows;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.MessageViewers;
using System.Xml;
using System.Xml.Linq;

namespace Alrora.MessageViewers
{
    public static class MessageViewerFactory
    {
        /// <summary>
        /// Created on first access by ExternalViewers. The list order decides which registered
        /// viewer wins when several match.
        /// </summary>
        private static List<IMessageViewer> m_ExternalViewers;
        /// <summary>
        /// Cache for AllViewerTypes, filled on its first read.
        /// </summary>
        private static List<Type> m_AllViewersTypes;

        /// <summary>
        /// Returns an instance of a messageviewer whose create method has been called.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="parameters">The message types parameters.</param>
        /// <returns></returns>
        public static FrameworkElement GetMessageViewer(object message, object[] parameters)
        {
            // Passes no current viewer, so a new control is always built. The parameters argument
            // plays no part in the choice.
            return CreateOrSetMessageViewer(null, message);
        }

        /// <summary>
        /// Optimisation for (re-)using message viewers if they do not change.
        /// </summary>
        /// <param name="messageViewer"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static FrameworkElement CreateOrSetMessageViewer(IMessageViewer messageViewer, object message)
        {
            // A null message gets an empty TextViewer, reusing messageViewer if it is already a
            // TextViewer.
            if (message == null) return CreateOrReuseViewer(messageViewer,
                                                            typeof(TextViewer),
                                                            () => new TextViewer(),
                                                            string.Empty);
            
            // External viewers match only on the exact runtime type, so a subclass of a handled
            // type does not match here. The built-in checks below use 'is' and do accept
            // subclasses. The first match in list order wins.
            IMessageViewer viewer = ExternalViewers.FirstOrDefault(v => v.HandledTypes.Any(t => t == message.GetType()));
            // For an external match, the registered instance's Create method is the factory, so
            // reuse is decided against that instance's concrete type.
            if (viewer != null)
                return CreateOrReuseViewer(messageViewer, viewer.GetType(), viewer.Create, message);

            if (message is HL7Message)
                return CreateOrReuseViewer(messageViewer,
                                           typeof(Hl7Viewer),
                                           () => new Hl7Viewer(),
                                           message);

            if (message is Exception)
                return CreateOrReuseViewer(messageViewer,
                                           typeof(ExceptionViewer),
                                           () => new ExceptionViewer(),
                                           message);
            
            if (message is CompilerResults)
                return CreateOrReuseViewer(messageViewer,
                                           typeof(CompileErrorsViewer),
                                           () => new CompileErrorsViewer(), message);

            if (message is SerializeableMailMessage)
                return CreateOrReuseViewer(messageViewer,
                                           typeof(EmailViewer.EmailViewer),
                                           () => new EmailViewer.EmailViewer(),
                                           message);
            // Both XML object models are shown by the same XMLViewer.
            if (message is XmlDocument || message is XDocument)
                return CreateOrReuseViewer(messageViewer,
                                           typeof(XMLViewer),
                                           () => new XMLViewer(),
                                           message);

            //Check if it is a string message that need to be inferred or wrapped
            var s = message as string;
            // Strings first go to external viewers that claim them by content. If none does,
            // MessageTypeParser infers the format and builds or reuses the viewer itself.
            if (s != null)
            {
                viewer = ExternalViewers.FirstOrDefault(v => v.IsViewerForString(s));
                if (viewer != null)
                    return CreateOrReuseViewer(messageViewer, viewer.GetType(), viewer.Create, message);
                return MessageTypeParser.InferCreateViewer(messageViewer, s);
            }

           // Any other object falls back to TextViewer, which serializes non-string messages for
           // display.
           return CreateOrReuseViewer(messageViewer,
                                      typeof(TextViewer),
                                      () => new TextViewer(),
                                      message);
        }

        /// <summary>
        /// Predicts the viewer type CreateOrSetMessageViewer would pick, using the same order of
        /// checks. For strings no external viewer claims, the inferred format maps to the HL7, XML,
        /// HTML, RTF or text viewer. Example: such a string that MessageTypeParser reports as XML
        /// yields typeof(XMLViewer).
        /// </summary>
        public static Type GetMessageViewerType(object message)
        {
            //When modifying this method make sure to keep in in sinc with CreateOrSetMessageViewer
            var viewer = ExternalViewers.FirstOrDefault(v => v.HandledTypes.Any(t => t == message.GetType()));
            if (viewer != null) return viewer.GetType();
            if (message is HL7Message) return typeof(Hl7Viewer);
            if (message is Exception) return typeof(ExceptionViewer);
            if (message is CompilerResults) return typeof(CompileErrorsViewer);
            if (message is SerializeableMailMessage) return typeof(EmailViewer.EmailViewer);
            if (message is XmlDocument) return typeof(XMLViewer);
            if (message is XDocument) return typeof(XMLViewer);
            
            //Check if it is a string message that need to be inferred or wrapped
            if (message is string)
            {
                string strMessage = (string)message;
                viewer = ExternalViewers.FirstOrDefault(v => v.IsViewerForString(strMessage));
                if (viewer != null) return viewer.GetType();
                switch (MessageTypeParser.InferMessageType(strMessage))
                {
                    case MessageTypeParser.MessageType.HL7:
                        return typeof(Hl7Viewer);
                    case MessageTypeParser.MessageType.XML:
                        return typeof(XMLViewer);
                    case MessageTypeParser.MessageType.HTML:
                        return typeof(HTMLViewer);
                    case MessageTypeParser.MessageType.RTF:
                        return typeof(RTFViewer);
                    default:
                        return typeof(TextViewer);
                }
            }
            return typeof(TextViewer);
        }

        /// <summary>
        /// Reuses currentViewer only when its concrete type equals proposedViewerType exactly, and
        /// then just assigns the new Message. Otherwise it disposes the old viewer and calls
        /// viewerFactory, whose result must implement IMessageViewer because it is cast to set
        /// Message. Example: an XMLViewer passed in with an XDocument comes back as the same
        /// instance.
        /// </summary>
        private static FrameworkElement CreateOrReuseViewer(IMessageViewer currentViewer, Type proposedViewerType, Func<FrameworkElement> viewerFactory, object message)
        {
            if ((currentViewer != null))
            {
                if (currentViewer.GetType() == proposedViewerType)
                {
                    currentViewer.Message = message;
                    return (FrameworkElement) currentViewer;
                }
                else
                    currentViewer.Dispose();
            }

            FrameworkElement viewer = viewerFactory();
            currentViewer = (IMessageViewer)viewer;
            currentViewer.Message = message; 
            return viewer;
        }

        /// <summary>
        /// External viewers can be defined in scripts
        /// </summary>
        public static List<IMessageViewer> ExternalViewers
        {
            // Created on first access and shared by every caller for the life of the process.
            get { return m_ExternalViewers ?? (m_ExternalViewers = new List<IMessageViewer>()); }
        }

        /// <summary>
        /// Returns the complete set of Viewers that Alrora knows about, after already accounting for external viewers
        /// </summary>
        public static List<Type> AllViewerTypes
        {
            get
            {
                // Built once from the external viewers registered at the moment of the first read,
                // with the three built-in types appended after them. Later reads return this
                // cached list.
                if (m_AllViewersTypes == null)
                {
                    m_AllViewersTypes =
                        new List<Type>(from e in ExternalViewers select e.GetType());
                    m_AllViewersTypes.AddRange(new[] {typeof (TextViewer), typeof (Hl7Viewer), typeof (XMLViewer)});
                }
                return m_AllViewersTypes;
            }
        }
    }
}

/*
 * Device plug-in that runs each message through the configured active XSLT and replaces the
 * message with the output text. Load and Start both pick the first transform flagged active, and
 * Start throws when there is none. ClientProcessMessage selects the transform again and drops its
 * compiled copy before processing, so edits to the transform text take effect on every client run.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Alrora.Core;
using Alrora.Share;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;

namespace Alrora.Device.XSLTransformDevice
{
    [DevicePlugin("XSL Transform Device", "XSL Transform Device", DeviceDefinitionFlags.None, typeof(String), typeof(object), typeof(XSLTransformDeviceConfigurationFactory))]
    public class XSLTransformDevice : VelreVanBaseDevice<XSLTransformDeviceConfiguration>
    {
        private XSLTransform transform;

        public override void Load(string configuration)
        {
            base.Load(configuration);
            // Unlike Start, Load leaves transform null when nothing is active instead of throwing.
            transform = Configuration.Transforms.FirstOrDefault(t => t.IsActiveTransform);
        }

        public override bool DeviceChangesMessage { get { return true; } }

        public override void Start()
        {
            transform = Configuration.Transforms.FirstOrDefault(t => t.IsActiveTransform);
            if (transform == null)
                throw new Exception("Could not start the XSLT Transform Device. No active XSLT has been configured. Please update the configuration and select a valid XSLT to use.");
        }

        public override void ClientProcessMessage(IMessageContext context)
        {
            // for clarity, this should always reload
            Start();
            // Forces the active XSLT to be compiled again from its current text.
            transform.Reset();
            ProcessMessage(context);
        }

        public override void ProcessMessage(IMessageContext context)
        {
            // Messages that are not an XmlDocument are parsed from their ToString text, with
            // XmlResolver null so external resources named in the text are not fetched; text that
            // is not well-formed XML throws.
            XmlDocument document = context.Message as XmlDocument;
            if (document == null)
            {
                document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(context.Message.ToString());
            }

            if (Configuration.Namespaces.Count > 0)
            {
                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(document.NameTable);
                Configuration.Namespaces.ForEach(ns => namespaceManager.AddNamespace(ns.Prefix, ns.NamespaceUri));
            }

            StringWriter resultWriter = new StringWriter();
            XPathNavigator navigator = document.CreateNavigator();

            XmlTextWriter resultXmlWriter = new XmlTextWriter(resultWriter);
            // No XSLT arguments are passed; the output goes through an XmlTextWriter into
            // resultWriter.
            transform.CompiledTransform.Transform(navigator, null, resultXmlWriter);

            // The message becomes a string even when it arrived as an XmlDocument.
            context.Message = resultWriter.GetStringBuilder().ToString();
        }
    }
}

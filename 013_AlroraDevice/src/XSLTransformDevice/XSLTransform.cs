/*
 * Holds one named XSLT, its active flag, and a compiled copy built on demand. Reading
 * CompiledTransform compiles the text the first time and caches the result. Setting Transform to
 * new text or calling Reset drops the cache, so the next read compiles again.
 */
using Alrora.Core;
using System.Runtime.Serialization;
using System.Xml.Xsl;
using System.IO;
using System.Xml.XPath;

namespace Alrora.Device.XSLTransformDevice
{
    [DataContract(IsReference = true)]
    public class XSLTransform : NotifyBase
    {
        private XslCompiledTransform compiledTransform;

        /// <summary>
        /// The writer is flushed and the stream rewound to the start, otherwise XPathDocument would
        /// read nothing; a null or empty Transform leaves the stream empty and loading it throws.
        /// </summary>
        private void ResetTransform()
        {
            using (MemoryStream transformStream = new MemoryStream())
            {
                StreamWriter writer = new StreamWriter(transformStream);
                writer.Write(Transform);
                writer.Flush();
                transformStream.Position = 0;
                XPathDocument xpd = new XPathDocument(transformStream);
                compiledTransform = new XslCompiledTransform();
                compiledTransform.Load(xpd);
            }
        }

        public void Reset()
        {
            // Only clears the cache; compiling happens on the next read of CompiledTransform.
            compiledTransform = null;
        }

        public XslCompiledTransform CompiledTransform
        {
            get
            {
                if (compiledTransform == null)
                    ResetTransform();

                return compiledTransform;
            }
        }


        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
        private string name;

        [DataMember]
        public string Transform
        {
            get { return transform; }
            set
            {
                if (transform != value)
                {
                    transform = value;
                    RaisePropertyChanged("Transform");
                    // Dropping the compiled copy here keeps CompiledTransform in step with the
                    // text.
                    compiledTransform = null;
                }
            }
        }
        private string transform;


        /// <summary>
        /// The device uses the first transform with this flag set; setting it here does not clear
        /// the flag on other transforms.
        /// </summary>
        [DataMember]
        public bool IsActiveTransform
        {
            get { return isActiveTransform; }
            set
            {
                if (isActiveTransform != value)
                {
                    isActiveTransform = value;
                    RaisePropertyChanged("IsActiveTransform");
                }
            }
        }
        private bool isActiveTransform;

        
	}
}

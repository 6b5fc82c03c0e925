/*
 * Builds a NetTcpBinding whose binary message encoder uses GZip compression, then returns the base
 * elements as a cloned collection.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Alrora.Share.ServiceInterface
{
    public class CompressedNetTcpBinding : NetTcpBinding
    {
        public override BindingElementCollection CreateBindingElements()
        {
            // Single throws unless exactly one binary encoding element is present.
            BindingElementCollection bindingElements = base.CreateBindingElements();
            ((BinaryMessageEncodingBindingElement)bindingElements.Single(c => c is BinaryMessageEncodingBindingElement)).CompressionFormat = CompressionFormat.GZip;
            var bec = new BindingElementCollection();
            foreach (var BindingElement in bindingElements)
                bec.Add(BindingElement);
            return bec.Clone();
        }
    }
}

/*
 * Lets the client encoding be declared in configuration: the config system reads
 * BindingElementType, and CreateBindingElement builds a fresh binding element and has the base
 * class copy the configured values onto it.
 */
using System;
using System.ServiceModel.Configuration;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Alrora.License
{
    class ClientMessageEncodingElement : CommonMessageEncodingElement
    {
        protected override BindingElement CreateBindingElement()
        {
            ClientMessageEncodingBindingElement element1 = new ClientMessageEncodingBindingElement();
            this.ApplyConfiguration(element1);
            return element1;
        }

        public override Type BindingElementType
        {
            get { return typeof(ClientMessageEncodingBindingElement); }
        }
    }
}

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device.OutboundHL7Device
{
    /// <summary>
    /// One MLLP peer: host, port, socket options and framing of the outbound connection.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MllpDestination : NotifyBase
    {
        private string _host = "127.0.0.1";
        private int _port = 11000;
        private int _connectionTimeout = 30;
        private bool _keepAlive = true;
        private bool _noDelay = true;
        private bool _dontLinger = true;
        private HL7MessageFraming _messageFraming;

        [DataMember]
        public string Host
        {
            get { return _host; }
            set { if (_host != value) { _host = value; RaisePropertyChanged("Host"); } }
        }

        [DataMember]
        public int Port
        {
            get { return _port; }
            set { if (_port != value) { _port = value; RaisePropertyChanged("Port"); } }
        }

        /// <summary>Connection timeout in seconds.</summary>
        [DataMember]
        public int ConnectionTimeout
        {
            get { return _connectionTimeout; }
            set { if (_connectionTimeout != value) { _connectionTimeout = value; RaisePropertyChanged("ConnectionTimeout"); } }
        }

        [DataMember]
        public bool KeepAlive
        {
            get { return _keepAlive; }
            set { if (_keepAlive != value) { _keepAlive = value; RaisePropertyChanged("KeepAlive"); } }
        }

        [DataMember]
        public bool NoDelay
        {
            get { return _noDelay; }
            set { if (_noDelay != value) { _noDelay = value; RaisePropertyChanged("NoDelay"); } }
        }

        [DataMember]
        public bool DontLinger
        {
            get { return _dontLinger; }
            set { if (_dontLinger != value) { _dontLinger = value; RaisePropertyChanged("DontLinger"); } }
        }

        [DataMember]
        public HL7MessageFraming MessageFraming
        {
            get
            {
                if (_messageFraming == null)
                {
                    _messageFraming = new HL7MessageFraming();
                    _messageFraming.PropertyChanged += (s, e) => RaisePropertyChanged("MessageFraming");
                }
                return _messageFraming;
            }
            set { _messageFraming = value; RaisePropertyChanged("MessageFraming"); }
        }

        /// <summary>
        /// The remote endpoint; a host name is resolved to its first IPv4 address.
        /// </summary>
        public IPEndPoint EndPoint
        {
            get
            {
                IPAddress address;
                if (!IPAddress.TryParse(Host, out address))
                {
                    address = Dns.GetHostEntry(Host).AddressList.FirstOrDefault(e => e.AddressFamily == AddressFamily.InterNetwork);
                    if (address == null) throw new Exception(string.Format("Couldn't resolve '{0}'.", Host));
                }
                return new IPEndPoint(address, Port);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Host, Port);
        }
    }
}

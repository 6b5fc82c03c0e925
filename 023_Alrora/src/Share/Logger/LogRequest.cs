/*
 * Carries log events as serialized bytes, plus a client name, in a data contract; the bytes become
 * a RemoteLogInfoCollection only when Events is read.
 */
using System.Runtime.Serialization;

namespace Alrora.Share.Logger
{
	[DataContract]
	public class LogRequest
	{
	    private RemoteLogInfoCollection _remoteLogInfos;
	    private string _user;
		private byte[] _eventBytes;

		public LogRequest( byte[] eventBytes )
		{
			EventBytes = eventBytes;
		}

        [DataMember]
        public string Client
        {
            get { return _user; }
            set { _user = value; }
        }

		[DataMember]
		public byte[] EventBytes
		{
			get { return _eventBytes; }
            private set { _eventBytes = value; }
		}

        public RemoteLogInfoCollection Events 
        {
            // The decoded collection is cached after the first read; when EventBytes is null the
            // result stays null.
            get { return _remoteLogInfos ?? (_remoteLogInfos = (null != EventBytes) ? Serialization.ProtoDeserialize<RemoteLogInfoCollection>(EventBytes) : null); }
        }
	}
}

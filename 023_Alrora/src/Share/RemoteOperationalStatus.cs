/*
 * Pairs a RemoteEldetor with its OperationalStatus in a data contract, serialized in that order by
 * their Order values; the plain properties raise no change notifications.
 */
using System.Runtime.Serialization;

namespace Alrora.Share
{
    [DataContract]
    public class RemoteOperationalStatus
    {
        RemoteEldetor mRemoteEldetor;
        OperationalStatus mOpStatus;

        [DataMember(Order=1)]
        public RemoteEldetor RemoteEldetor
        {
            get { return mRemoteEldetor; }
            set { mRemoteEldetor = value; }
        }

        [DataMember(Order=2)]
        public OperationalStatus OpStatus
        {
            get { return mOpStatus; }
            set { mOpStatus = value; }
        }        
    }
}

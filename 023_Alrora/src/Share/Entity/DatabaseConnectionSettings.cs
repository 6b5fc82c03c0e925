/*
 * Wraps one connection-parameters object and passes on its change notifications as a change of
 * ConnectionParameters, so listeners on the settings also see edits made inside the parameters.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Alrora.Core;
using NLog;

namespace Alrora.Share.Entity
{
    [DataContract]
    public class DatabaseConnectionSettings : NotifyBase
    {
        [DataMember]
        public DatabaseConnectionParameters ConnectionParameters
        {
            get
            {
                // Created on first read when nothing has been set, so the getter never returns
                // null. Forwarding of notifications is hooked up at the same moment.
                if (_connectionParameters == null)
                {
                    _connectionParameters = new DatabaseConnectionParameters();
                    _connectionParameters.PropertyChanged += delegate { this.RaisePropertyChanged("ConnectionParameters"); };
                }

                return _connectionParameters;
            }
            private set
            {
                _connectionParameters = value;
                if (_connectionParameters != null)
                {
                    _connectionParameters.PropertyChanged += delegate { this.RaisePropertyChanged("ConnectionParameters"); };
                }
            }
        }

        private DatabaseConnectionParameters _connectionParameters;
    }
}

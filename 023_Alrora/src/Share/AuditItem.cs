/*
 * Holds one audit entry (time, action and user) as a data contract serialized in member order 1 to
 * 3. Each setter stores the value and raises a change notification through the base class only
 * when the new value differs.
 */
using NLog;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using Alrora.Core;
using NuGet;

namespace Alrora.Share
{
    [DataContract]
    public class AuditItem : NotifyBase
    {
        [DataMember(Order = 1)]
        public DateTime ActionStame { get { return _actionStame; } set { if (_actionStame != value) { _actionStame = value; base.RaisePropertyChanged("ActionStame"); } } }
        [DataMember(Order = 2)]
        public string Action { get { return _action; } set { if (_action != value) { _action = value; base.RaisePropertyChanged("Action"); } } }
        [DataMember(Order = 3)]
        public string User { get { return _user; } set { if (_user != value) { _user = value; base.RaisePropertyChanged("User"); } } }

        private DateTime _actionStame;
        private string _action;
        private string _user;
    }
}

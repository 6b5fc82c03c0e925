using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.Documentation
{
    [DataContract]
    public class Note : NotifyBase
    {
        #region Data Members

        private string _User;
        [DataMember]
        public string User
        {
            get { return _User; }
            set
            {
                if (_User != value)
                {
                    _User = value;
                    base.RaisePropertyChanged("User");
                }
            }
        }

        private DateTime _DateStamp;
        [DataMember]
        public DateTime DateStamp
        {
            get { return _DateStamp; }
            set
            {
                if (_DateStamp != value)
                {
                    _DateStamp = value;
                    base.RaisePropertyChanged("DateStamp");
                }
            }
        }

        private string _Description;
        [DataMember]
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    base.RaisePropertyChanged("Description");
                }
            }
        }

        private byte[] _NoteBinary;
        [DataMember]
        public byte[] NoteBinary
        {
            get { return _NoteBinary; }
            set
            {
                if (!_NoteBinary.AreEquivalent(value))
                {
                    _NoteBinary = value;
                    base.RaisePropertyChanged("NoteBinary");
                }
            }
        }

        private string _ChangeNote;
        [DataMember]
        public string ChangeNote
        {
            get { return _ChangeNote; }
            set
            {
                if (_ChangeNote != value)
                {
                    _ChangeNote = value;
                    base.RaisePropertyChanged("ChangeNote");
                }
            }
        }
        [DataMember]
        public bool IsChangeTrackingNote { get; set; }
        [DataMember]
        public bool IsUserDescription { get; set; }
        [DataMember]
        public string Channel { get; set; }
        [DataMember]
        public Guid ChannelKey { get; set; }
        private Tracker<Attachment> _Attachments;
        [DataMember]
        public Tracker<Attachment> Attachments
        {
            get
            {
                if (_Attachments == null)
                {
                    _Attachments = new Tracker<Attachment>();
                    _Attachments.MemberPropertyChanged += (e, a) =>
                {
                    if (a.PropertyName != "IsLoading" && a.PropertyName != "IsSaving" && a.PropertyName != "CompressedFileBytes")
                    {
                        base.RaisePropertyChanged(a.PropertyName, true);
                    }
                };
                    _Attachments.CollectionChanged += (e, a) =>
                    {
                        base.RaisePropertyChanged("Attachments");
                    };
                }
                return _Attachments;
            }
        }
        #endregion
        private Attachment _SelectedAttachment;
        public Attachment SelectedAttachment
        {
            get
            {
                return _SelectedAttachment;
            }
            set
            {
                if (_SelectedAttachment != value)
                {
                    _SelectedAttachment = value;
                    base.RaisePropertyChanged(false, "SelectedAttachment");
                }
            }
        }
        private List<Attachment> _SelectedAttachments;
        public List<Attachment> SelectedAttachments
        {
            get
            {
                return _SelectedAttachments;
            }
            set
            {
                if (_SelectedAttachments != value)
                {
                    _SelectedAttachments = value;
                    base.RaisePropertyChanged(false, "SelectedAttachments");
                }
            }
        }
    }
}

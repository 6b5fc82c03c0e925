using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.SystemDevice.Documentation
{
    [DataContract]
    public class DocumentationConfiguration : NotifyBase
    {
        private Tracker<Note> notes;

        [DataMember]
        public Tracker<Note> Notes
        {
            get
            {
                if (notes == null)
                {
                    notes = new Tracker<Note>();
                    notes.MemberPropertyChanged += (e, a) =>
                    {
                        var eldetorPropertyChangedEventArgs = a as EldetorPropertyChangedEventArgs;
                        if (eldetorPropertyChangedEventArgs != null && !eldetorPropertyChangedEventArgs.MakesChannelDirty)
                        {
                            return;
                        }
                        base.RaisePropertyChanged(a.PropertyName, true);
                    };
                    notes.CollectionChanged += (e, a) =>
                    {
                        base.RaisePropertyChanged("Notes");
                    };
                }
                return notes;
            }
        }
        public List<Guid> GetAttachmentKeys()
        {
            return Notes.SelectMany(n => n.Attachments, (a, b) => b.AttachmentHashKey).ToList();
        }
    }
}

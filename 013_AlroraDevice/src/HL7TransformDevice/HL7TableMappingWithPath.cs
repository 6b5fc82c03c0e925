/*
 * Pairs a table mapping with the HL7 path it reads from, as a serializable object that raises
 * change notifications. Only the path and the mapping's key are data members, so after
 * deserialization the mapping object is absent until TableMapping is assigned, which copies its
 * key and forwards its change notices.
 */
using System;
using Alrora.Core.HL7;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device.HL7TransformDevice
{
    [DataContract]
    public class HL7TableMappingWithPath : NotifyBase
    {
        private HL7Path sourcePath_;
        private Guid tableMappingKey_;
        private HL7TableMapping tableMapping_;

        [DataMember]
        public HL7Path SourcePath
        {
            get { return sourcePath_; }
            set
            {
                if (sourcePath_ != value)
                {
                    sourcePath_ = value;
                    RaisePropertyChanged("SourcePath");
                }
            }
        }
        /// <summary>
        /// Persisted link to the mapping; it is updated whenever a non-null TableMapping is set,
        /// and left unchanged when TableMapping is set to null.
        /// </summary>
        [DataMember]
        public Guid TableMappingKey
        {
            get { return tableMappingKey_; }
            set
            {
                if (tableMappingKey_ != value)
                {
                    tableMappingKey_ = value;
                    RaisePropertyChanged("TableMappingKey");
                }
            }
        }

        public HL7TableMapping TableMapping
        {
            get { return tableMapping_; }
            set
            {
                if (tableMapping_ != value)
                {
                    tableMapping_ = value;
                    RaisePropertyChanged("TableMapping");
                    //if the table mapping is assigned then create the link
                    if (tableMapping_ != null)
                    {
                        TableMappingKey = tableMapping_.Key;
                        // Re-raises each property change of the assigned mapping on this object
                        // under the same property name.
                        tableMapping_.PropertyChanged += (e, i) => RaisePropertyChanged(i.PropertyName, true);
                    }
                }
            }
        }
    }
}

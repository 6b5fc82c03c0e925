using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Device
{
    /// <summary>
    /// A user HL7 schema of the HL7 to XML device: its name, the schema it was based on, the list
    /// of changes made, and the profile file itself, kept as an attachment of the configuration.
    /// </summary>
    [DataContract]
    public class HL7SchemaConfiguration : NotifyBase
    {
        private Guid _schemaKey;
        private string _schemaName;
        private string _basedOnSchema;
        private ObservableCollection<string> _schemaChanges;
        private Attachment _hl7DatabaseAttachment;

        [DataMember]
        public Guid SchemaKey
        {
            get { return _schemaKey; }
            set { if (_schemaKey != value) { _schemaKey = value; RaisePropertyChanged("SchemaKey"); } }
        }

        [DataMember]
        public string SchemaName
        {
            get { return _schemaName; }
            set { if (_schemaName != value) { _schemaName = value; RaisePropertyChanged("SchemaName"); } }
        }

        [DataMember]
        public string BasedOnSchema
        {
            get { return _basedOnSchema; }
            set { if (_basedOnSchema != value) { _basedOnSchema = value; RaisePropertyChanged("BasedOnSchema"); } }
        }

        [DataMember]
        public ObservableCollection<string> SchemaChanges
        {
            get
            {
                if (_schemaChanges == null)
                {
                    _schemaChanges = new ObservableCollection<string>();
                    _schemaChanges.CollectionChanged += (s, e) => RaisePropertyChanged("SchemaChanges");
                }
                return _schemaChanges;
            }
        }

        /// <summary>The profile file of the schema.</summary>
        [DataMember]
        public Attachment HL7DatabaseAttachment
        {
            get
            {
                if (_hl7DatabaseAttachment == null)
                {
                    _hl7DatabaseAttachment = new Attachment();
                    _hl7DatabaseAttachment.PropertyChanged += (s, e) => RaisePropertyChanged("HL7DatabaseAttachment");
                }
                return _hl7DatabaseAttachment;
            }
        }

        /// <summary>
        /// Writes the stored profile file to the temp folder and returns its path; null when the
        /// schema has no file of its own (a built-in schema).
        /// </summary>
        public string InitDatabase()
        {
            if (_hl7DatabaseAttachment == null || _hl7DatabaseAttachment.IsMissing || _hl7DatabaseAttachment.CompressedFileBytes == null)
            {
                return null;
            }
            var folder = Path.Combine(Path.GetTempPath(), "AlroraHL7Schemas");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, SchemaKey.ToString("N") + ".sdf");
            File.WriteAllBytes(path, _hl7DatabaseAttachment.GetFileBytes());
            return path;
        }
    }
}

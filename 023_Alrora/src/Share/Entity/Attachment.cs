/*
 * Holds one stored file as a serializable record that notifies listeners when it changes: its
 * name, hash key, both sizes, compressed bytes, creation time, compression code, and the related
 * notes and devices. Every setter compares the new value with its field and calls
 * OnPropertyChanged only when they differ, so bound views refresh once per real change.
 * SetFromFile, SetFromStream and SetFileBytes each hand content to AttachmentHelpers and store the
 * Guid it returns in AttachmentHashKey, and reading bytes or IsCompressed also goes through that
 * helper. IsCompressed, IsSaving and IsLoading are not data members, so they live only in memory
 * and are not serialized.
 */
#pragma warning disable 1591

namespace Alrora.Share.Entity {
    using System;
    
    
    [System.Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Attachment : System.ComponentModel.INotifyPropertyChanged, IAttachment {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private System.Guid _attachmentHashKey;
        
        private string _name;
        
        private int _uncompressedSize;
        
        private int _compressedSize;
        
        private byte[] _compressedFileBytes;
        
        private System.DateTime _createdDateTime;
        
        private string _compressionTypeCode;
        
        /// <summary>
        /// Holds the related CompressionTypeCode object, kept separate from the string code of the
        /// same name; its setter compares by reference rather than by value.
        /// </summary>
        private CompressionTypeCode _compressionTypeCode1;

        /// <summary>
        /// Notes and Devices start as empty collections, so code that adds to a newly constructed
        /// attachment needs no null check.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Note> _notes = new System.Collections.ObjectModel.ObservableCollection<Note>();
        
        private System.Collections.ObjectModel.ObservableCollection<Device> _devices = new System.Collections.ObjectModel.ObservableCollection<Device>();
        
        private bool m_IsMissing;
        
        private bool m_IsSaving;
        
        private bool m_IsLoading;
        
        protected virtual void OnPropertyChanged(string propertyName) {
            // Copying the event to a local means a handler removed on another thread between the
            // null test and the call cannot cause a null dereference.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null)) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid AttachmentHashKey {
            get {
                return this._attachmentHashKey;
            }
            set {
                if ((this._attachmentHashKey != value)) {
                    this._attachmentHashKey = value;
                    this.OnPropertyChanged("AttachmentHashKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this._name;
            }
            set {
                if ((this._name != value)) {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UncompressedSize {
            get {
                return this._uncompressedSize;
            }
            set {
                if ((this._uncompressedSize != value)) {
                    this._uncompressedSize = value;
                    this.OnPropertyChanged("UncompressedSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CompressedSize {
            get {
                return this._compressedSize;
            }
            set {
                if ((this._compressedSize != value)) {
                    this._compressedSize = value;
                    this.OnPropertyChanged("CompressedSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] CompressedFileBytes {
            get {
                return this._compressedFileBytes;
            }
            set {
                // Arrays compare by reference here. Assigning a new array with identical contents
                // still raises a notification, while changing bytes inside the current array
                // raises none.
                if ((this._compressedFileBytes != value)) {
                    this._compressedFileBytes = value;
                    this.OnPropertyChanged("CompressedFileBytes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreatedDateTime {
            get {
                return this._createdDateTime;
            }
            set {
                if ((this._createdDateTime != value)) {
                    this._createdDateTime = value;
                    this.OnPropertyChanged("CreatedDateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompressionTypeCode {
            get {
                return this._compressionTypeCode;
            }
            set {
                if ((this._compressionTypeCode != value)) {
                    this._compressionTypeCode = value;
                    this.OnPropertyChanged("CompressionTypeCode");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual CompressionTypeCode CompressionTypeCode1 {
            get {
                return this._compressionTypeCode1;
            }
            set {
                // Two distinct CompressionTypeCode objects with equal contents still count as a
                // change, because only reference identity is tested.
                if ((!object.ReferenceEquals(this._compressionTypeCode1, value))) {
                    this._compressionTypeCode1 = value;
                    this.OnPropertyChanged("CompressionTypeCode1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Collections.ObjectModel.ObservableCollection<Note> Notes {
            get {
                return this._notes;
            }
            set {
                if ((this._notes != value)) {
                    this._notes = value;
                    this.OnPropertyChanged("Notes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Collections.ObjectModel.ObservableCollection<Device> Devices {
            get {
                return this._devices;
            }
            set {
                if ((this._devices != value)) {
                    this._devices = value;
                    this.OnPropertyChanged("Devices");
                }
            }
        }
        
        
        public void SetFromFile(string fileName) {
            // GetFileName drops the directory, so a path such as docs/report.pdf stores only
            // report.pdf as Name.
            Name = System.IO.Path.GetFileName(fileName);
            // The file is opened read-only, and the using block closes it after Store returns,
            // including when Store throws.
            using (var f = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                AttachmentHashKey = Alrora.Share.Entity.AttachmentHelpers.Store(this, f, true);
                // Raised again even though the setter already notifies on a real change, so
                // listeners still hear about the key when Store returns the same Guid the
                // attachment already had.
                OnPropertyChanged("AttachmentHashKey");
            }
        }
        
        public void SetFromStream(string name, System.IO.Stream stream) {
            Name = name;
            // Unlike SetFromFile, this method does not dispose the stream, so the caller keeps
            // ownership of it. No extra notification is raised when the key comes back unchanged.
            AttachmentHashKey = AttachmentHelpers.Store(this, stream, true);
        }
        
        public bool IsCompressed {
            get {
                return AttachmentHelpers.IsCompressed(this);
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsMissing {
            get {
                return this.m_IsMissing;
            }
            set {
                if ((this.m_IsMissing == value)) {
                }
                else {
                    this.m_IsMissing = value;
                    this.OnPropertyChanged("IsMissing");
                }
            }
        }
        
        public string CompressedKb {
            get {
                // Uses integer division and then adds one: 2500 bytes gives 2 + 1 = 3, 999 gives
                // 1, and exactly 1000 gives 2, so any non-negative size shows at least 1.
                return string.Format("{0}", ((CompressedSize / 1000) 
                                + 1));
            }
        }
        
        public bool IsSaving {
            get {
                return this.m_IsSaving;
            }
            set {
                if ((this.m_IsSaving == value)) {
                }
                else {
                    this.m_IsSaving = value;
                    this.OnPropertyChanged("IsSaving");
                }
            }
        }
        
        public bool IsLoading {
            get {
                return this.m_IsLoading;
            }
            set {
                if ((this.m_IsLoading == value)) {
                }
                else {
                    this.m_IsLoading = value;
                    this.OnPropertyChanged("IsLoading");
                }
            }
        }
        
        public byte[] GetFileBytes() {
            return AttachmentHelpers.GetFileBytes(this);
        }
        
        public void SetFileBytes(byte[] uncompressedData) {
            // The caller passes raw uncompressed data. The Guid that AttachmentHelpers returns
            // replaces the hash key, and a notification is raised only if the Guid differs.
            AttachmentHashKey = AttachmentHelpers.SetFileBytes(this, uncompressedData, true);
        }
        
        public override string ToString() {
            // Shows the uncompressed size in whole units of 1024 bytes, truncated: report.pdf with
            // 5000 bytes gives "report.pdf (4)", and anything under 1024 bytes shows (0).
            return string.Format("{0} ({1})", this.Name, (UncompressedSize / 1024));
        }
    }
}

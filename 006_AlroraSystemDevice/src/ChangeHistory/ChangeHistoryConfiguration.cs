using Alrora.Core;
using Alrora.Device.FileWriter;
using System;
using System.Runtime.Serialization;
using System.Windows.Controls;

namespace Alrora.SystemDevice.ChangeHistory {
    /// <summary>
    /// Change history configuration.
    /// </summary>
    [DataContract]
    public class ChangeHistoryConfiguration : NotifyBase {
        /// <summary>
        /// Created lazily on first read and never replaced, so the one instance keeps its change
        /// subscription; there is no setter.
        /// </summary>
        private FileWriterConfiguration _fileWriterConfig;
        /// <summary>
        /// Gets or sets the file writer configuration.
        /// </summary>
        /// <value>The file writer configuration.</value>
        [DataMember]
        public FileWriterConfiguration FileWriterConfig {
            get {
                if (_fileWriterConfig == null) {
                    _fileWriterConfig = new FileWriterConfiguration();
                    _fileWriterConfig.PropertyChanged += _fileWriterConfig_PropertyChanged;
                }
                return _fileWriterConfig;
            }
        }

        /// <summary>
        /// Forwards nested file writer changes under the same property name, so listeners on this
        /// object see edits made inside the file writer settings.
        /// </summary>
        void _fileWriterConfig_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            RaisePropertyChanged(e.PropertyName, true);
        }

        /// <summary>
        /// Only the hour and minute are used when scheduling; the date part and seconds are
        /// ignored.
        /// </summary>
        DateTime _backupTime;
        /// <summary>
        /// Gets or sets the backup time.
        /// </summary>
        /// <value>The backup time.</value>
        [DataMember]
        public DateTime BackupTime {
            get { return _backupTime; }
            set {
                  if (_backupTime != value) {
                      _backupTime = value;
                      RaisePropertyChanged("BackupTime");
                  }
            }
        }
        private bool _isEnabled;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                if (_isEnabled != value) {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Kept in encrypted form; the device decrypts it just before building the archive, and a
        /// blank result means no password.
        /// </summary>
        private string _encryptionPassword;
        /// <summary>
        /// Gets or sets the encryption password.
        /// </summary>
        /// <value>The encryption password.</value>
        [DataMember]
        public string EncryptionPassword {
            get { return _encryptionPassword; }
            set {
                if (_encryptionPassword != value) {
                    _encryptionPassword = value;
                    RaisePropertyChanged("EncryptionPassword");
                }
            }
        }
    }
}

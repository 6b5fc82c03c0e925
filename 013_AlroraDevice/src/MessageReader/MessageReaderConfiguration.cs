using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Settings of the File Reader device: where and how often to scan, which files to take,
    /// how to read them, and where to move them afterwards.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MessageReaderConfiguration : NotifyBase
    {
        private string _sourcePath;
        private string _moveToPath;
        private string _filter = "*.*";
        private int _fileAge = 5;
        private int _pollingInterval = 10;
        private FileOrder _readFileOrder = FileOrder.Age_Ascending;
        private ReaderTypes _readerType = ReaderTypes.File_Reader;
        private OutputTypes _outputType = OutputTypes.HL7_Message;
        private int _encodingCodePage = 65001;
        private bool _useImpersonation;
        private string _username;
        private string _password;
        private DelimitedConfiguration _delimitedConfiguration;

        [DataMember]
        public string SourcePath
        {
            get { return _sourcePath; }
            set { if (_sourcePath != value) { _sourcePath = value; RaisePropertyChanged("SourcePath"); } }
        }

        /// <summary>Folder the read files are moved to; empty deletes them after reading.</summary>
        [DataMember]
        public string MoveToPath
        {
            get { return _moveToPath; }
            set { if (_moveToPath != value) { _moveToPath = value; RaisePropertyChanged("MoveToPath"); } }
        }

        [DataMember]
        public string Filter
        {
            get { return _filter; }
            set { if (_filter != value) { _filter = value; RaisePropertyChanged("Filter"); } }
        }

        /// <summary>Seconds a file must be unchanged before it is read.</summary>
        [DataMember]
        public int FileAge
        {
            get { return _fileAge; }
            set { if (_fileAge != value) { _fileAge = value; RaisePropertyChanged("FileAge"); } }
        }

        /// <summary>Seconds between directory scans.</summary>
        [DataMember]
        public int PollingInterval
        {
            get { return _pollingInterval; }
            set { if (_pollingInterval != value) { _pollingInterval = value; RaisePropertyChanged("PollingInterval"); } }
        }

        [DataMember]
        public FileOrder ReadFileOrder
        {
            get { return _readFileOrder; }
            set { if (_readFileOrder != value) { _readFileOrder = value; RaisePropertyChanged("ReadFileOrder"); } }
        }

        [DataMember]
        public ReaderTypes ReaderType
        {
            get { return _readerType; }
            set { if (_readerType != value) { _readerType = value; RaisePropertyChanged("ReaderType"); } }
        }

        /// <summary>What the whole file reader posts: HL7 messages, the text, or the bytes.</summary>
        [DataMember]
        public OutputTypes OutputType
        {
            get { return _outputType; }
            set { if (_outputType != value) { _outputType = value; RaisePropertyChanged("OutputType"); } }
        }

        [DataMember]
        public int EncodingCodePage
        {
            get { return _encodingCodePage; }
            set { if (_encodingCodePage != value) { _encodingCodePage = value; RaisePropertyChanged("EncodingCodePage"); } }
        }

        [DataMember]
        public bool UseImpersonation
        {
            get { return _useImpersonation; }
            set { if (_useImpersonation != value) { _useImpersonation = value; RaisePropertyChanged("UseImpersonation"); } }
        }

        [DataMember]
        public string Username
        {
            get { return _username; }
            set { if (_username != value) { _username = value; RaisePropertyChanged("Username"); } }
        }

        [DataMember]
        [Encrypted]
        public string Password
        {
            get { return _password; }
            set { if (_password != value) { _password = value; RaisePropertyChanged("Password"); } }
        }

        [DataMember]
        public DelimitedConfiguration DelimitedConfiguration
        {
            get { return _delimitedConfiguration; }
            set { _delimitedConfiguration = value; RaisePropertyChanged("DelimitedConfiguration"); }
        }

        /// <summary>
        /// Brings a configuration saved by an older version up to date: parts it did not have yet
        /// get their defaults.
        /// </summary>
        public void UpdateFromOld()
        {
            if (_delimitedConfiguration == null)
            {
                _delimitedConfiguration = new DelimitedConfiguration();
            }
            if (string.IsNullOrWhiteSpace(_filter))
            {
                _filter = "*.*";
            }
        }
    }
}

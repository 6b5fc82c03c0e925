using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Expression;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace Alrora.Device.OutboundHL7Device
{
    /// <summary>
    /// Serialized with object references preserved, so a shared instance round-trips as one object;
    /// the WPF view binds to it through change notification and IDataErrorInfo. MultiOutbound
    /// configurations are cloned into this type member by member.
    /// </summary>
    [DataContract(IsReference = true)]
    public class OutboundHL7DeviceConfiguration : NotifyBase, IDataErrorInfo
    {
        private string _localEndpoint;
        /// <summary>Local address the connection binds to; empty lets the system choose.</summary>
        [DataMember]
        public string LocalEndpoint
        {
            get { return _localEndpoint; }
            set { if (_localEndpoint != value) { _localEndpoint = value; RaisePropertyChanged("LocalEndpoint"); } }
        }
        private ProtocolLogLevel _protocolLogLevel;
        [DataMember]
        public ProtocolLogLevel ProtocolLogLevel
        {
            get { return _protocolLogLevel; }
            set { if (_protocolLogLevel != value) { _protocolLogLevel = value; RaisePropertyChanged("ProtocolLogLevel"); } }
        }
        private string _certificateHashString;
        /// <summary>Hash of the client certificate offered when SSL is on.</summary>
        [DataMember]
        public string CertificateHashString
        {
            get { return _certificateHashString; }
            set { if (_certificateHashString != value) { _certificateHashString = value; RaisePropertyChanged("CertificateHashString"); } }
        }
        private bool _enableHeartbeat;
        [DataMember]
        public bool EnableHeartbeat
        {
            get { return _enableHeartbeat; }
            set { if (_enableHeartbeat != value) { _enableHeartbeat = value; RaisePropertyChanged("EnableHeartbeat"); } }
        }
        private int _heartbeatFrequencyInMinutes = 5;
        [DataMember]
        public int HeartbeatFrequencyInMinutes
        {
            get { return _heartbeatFrequencyInMinutes; }
            set { if (_heartbeatFrequencyInMinutes != value) { _heartbeatFrequencyInMinutes = value; RaisePropertyChanged("HeartbeatFrequencyInMinutes"); } }
        }
        private string _heartbeatMessageString = "MSH|^~\\&|ALRORA||||||ACK^A01|HB|P|2.3\rMSA|AA|HB";
        /// <summary>The HL7 message sent as heartbeat; MSH-7 and MSH-10 are renewed on every send.</summary>
        [DataMember]
        public string HeartbeatMessageString
        {
            get { return _heartbeatMessageString; }
            set { if (_heartbeatMessageString != value) { _heartbeatMessageString = value; RaisePropertyChanged("HeartbeatMessageString"); } }
        }
        private MllpDestination _destination;
        [DataMember]
        public MllpDestination Destination
        {
            // Created lazily on first read and never replaced, since there is no setter; the
            // handler is attached only here, so nested edits are forwarded only for the instance
            // this getter creates.
            get { if (_destination == null) { _destination = new MllpDestination(); _destination.PropertyChanged += _destination_PropertyChanged; } return _destination; }
        }
        void _destination_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside the destination is reported as a change of Destination itself, so
            // bindings and keyword lists on the whole object refresh.
            RaisePropertyChanged("Destination");
        }
        private bool _processAcks;
        [DataMember]
        public bool ProcessAcks
        {
            get { return _processAcks; }
            set { if (_processAcks != value) { _processAcks = value; RaisePropertyChanged("ProcessAcks"); } }
        }
        private bool _logAsError;
        [DataMember]
        public bool LogAsError
        {
            get { return _logAsError; }
            set { if (_logAsError != value) { _logAsError = value; RaisePropertyChanged("LogAsError"); } }
        }
        /// <summary>
        /// The default condition matches acknowledgements whose MSA-1 is AE or AR.
        /// </summary>
        private string _processAckExpression = "MSA-1='AE' OR MSA-1='AR'";
        [DataMember]
        public string ProcessAckExpression
        {
            get { return _processAckExpression; }
            set { if (_processAckExpression != value) { _processAckExpression = value; RaisePropertyChanged("ProcessAckExpression"); } }
        }
        private bool _enableContinuationMessageSupport;
        [DataMember]
        public bool EnableContinuationMessageSupport
        {
            get { return _enableContinuationMessageSupport; }
            set { if (_enableContinuationMessageSupport != value) { _enableContinuationMessageSupport = value; RaisePropertyChanged("EnableContinuationMessageSupport"); } }
        }
        private bool _enableSplitByLines = true;
        [DataMember]
        public bool EnableSplitByLines
        {
            get { return _enableSplitByLines; }
            set { if (_enableSplitByLines != value) { _enableSplitByLines = value; RaisePropertyChanged("EnableSplitByLines"); } }
        }
        private bool _enableSplitBySize;
        [DataMember]
        public bool EnableSplitBySize
        {
            get { return _enableSplitBySize; }
            set { if (_enableSplitBySize != value) { _enableSplitBySize = value; RaisePropertyChanged("EnableSplitBySize"); } }
        }
        /// <summary>
        /// Defaults sit inside the validated ranges below: 30 lines (5 to 999) and 32 KB (4 to
        /// 9999).
        /// </summary>
        private int _maximumNumLinesPerMessage = 30;
        [DataMember]
        public int MaximumNumLinesPerMessage
        {
            get { return _maximumNumLinesPerMessage; }
            set { if (_maximumNumLinesPerMessage != value) { _maximumNumLinesPerMessage = value; RaisePropertyChanged("MaximumNumLinesPerMessage"); } }
        }
        private int _maximumMessageSizeInKB = 32;
        [DataMember]
        public int MaximumMessageSizeInKB
        {
            get { return _maximumMessageSizeInKB; }
            set { if (_maximumMessageSizeInKB != value) { _maximumMessageSizeInKB = value; RaisePropertyChanged("MaximumMessageSizeInKB"); } }
        }
        /// <summary>
        /// The forward pointer goes in DSC-1 and the back pointer in MSH-14 unless changed.
        /// </summary>
        private HL7Path _continuationForwardPointerPath = new HL7Path("DSC-1");
        [DataMember]
        public HL7Path ContinuationForwardPointerPath
        {
            get { return _continuationForwardPointerPath; }
            set { if (_continuationForwardPointerPath != value) { _continuationForwardPointerPath = value; RaisePropertyChanged("ContinuationForwardPointerPath"); } }
        }
        private HL7Path _continuationBackPointerPath = new HL7Path("MSH-14");
        [DataMember]
        public HL7Path ContinuationBackPointerPath
        {
            get { return _continuationBackPointerPath; }
            set { if (_continuationBackPointerPath != value) { _continuationBackPointerPath = value; RaisePropertyChanged("ContinuationBackPointerPath"); } }
        }
        private bool _includePIDSegmentInContinuation;
        [DataMember]
        public bool IncludePIDSegmentInContinuation
        {
            get { return _includePIDSegmentInContinuation; }
            set { if (_includePIDSegmentInContinuation != value) { _includePIDSegmentInContinuation = value; RaisePropertyChanged("IncludePIDSegmentInContinuation"); } }
        }
        private bool _includeEVNSegmentInContinuation;
        [DataMember]
        public bool IncludeEVNSegmentInContinuation
        {
            get { return _includeEVNSegmentInContinuation; }
            set { if (_includeEVNSegmentInContinuation != value) { _includeEVNSegmentInContinuation = value; RaisePropertyChanged("IncludeEVNSegmentInContinuation"); } }
        }
        private bool _useSsl;
        [DataMember]
        public bool UseSsl
        {
            get { return _useSsl; }
            set { if (_useSsl != value) { _useSsl = value; RaisePropertyChanged("UseSsl"); } }
        }
        /// <summary>
        /// Shown in place of a certificate when none is set; the setter of SslCertificateString
        /// ignores it, so the prompt text is never parsed as hex.
        /// </summary>
        private const string InvalidCertificate = "<Paste the certificate string used by the inbound system here>";
        private byte[] _sslCertificateBytes;
        [DataMember]
        [Encrypted]
        public byte[] SslCertificateBytes
        {
            get
            {
                return _sslCertificateBytes;
            }
            set
            {
                // Setting the bytes drops the cached certificate so the next read rebuilds it from
                // the new bytes, and both the byte and string views are told to refresh.
                _sslCertificateBytes = value;
                _sslCertificate = null;
                RaisePropertyChanged("SslCertificateBytes");
                RaisePropertyChanged("SslCertificateString");
            }
        }
        private X509Certificate2 _sslCertificate;
        public X509Certificate2 SslCertificate
        {
            get
            {
                if (_sslCertificate == null)
                {
                    // Built once from the raw bytes and cached; the constructor throws if the
                    // bytes are not a readable certificate, and nothing is cached in that case.
                    _sslCertificate = new X509Certificate2(SslCertificateBytes);
                }
                return _sslCertificate;
            }
        }
        public string SslCertificateString
        {
            get
            {
                // With no bytes, the paste prompt is shown instead of trying to build a
                // certificate.
                if (_sslCertificateBytes == null)
                    return InvalidCertificate;
                try
                {
                    return SslCertificate.GetRawCertDataString();
                }
                catch
                {
                    // Bytes that cannot be loaded as a certificate show a marker instead of
                    // throwing into the binding.
                    return "<Invalid>";
                }
            }
            set
            {
                // Blank input and the unchanged prompt leave the stored certificate as it is, so
                // clearing the box never removes it.
                if (!string.IsNullOrWhiteSpace(value) && value != InvalidCertificate)
                {
                    // The pasted text is read as hexadecimal, e.g. "3082" becomes bytes 0x30 0x82;
                    // text that is not valid hex throws from Parse.
                    var binHex = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(value);
                    SslCertificateBytes = binHex.Value;
                }
            }
        }
        private ExpressionEvaluator _expressionEvaluator;
        public ExpressionEvaluator ExpressionEvaluator
        {
            get
            {
                if (_expressionEvaluator == null)
                {
                    // Built from the expression as it stands on first read; later direct sets of
                    // ProcessAckExpression do not update an evaluator that already exists.
                    _expressionEvaluator = new ExpressionEvaluator(this.ProcessAckExpression) { IsCondition = true };
                    _expressionEvaluator.PropertyChanged += _expressionEvaluator_PropertyChanged;
                }
                return _expressionEvaluator;
            }
        }
        void _expressionEvaluator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Edits made through the evaluator are copied back so the serialized expression stays
            // in step.
            ProcessAckExpression = _expressionEvaluator.Expression;
        }
        private bool _expressionHasErrors;
        public bool ExpressionHasErrors
        {
            get { return _expressionHasErrors; }
            set { if (_expressionHasErrors != value) { _expressionHasErrors = value; RaisePropertyChanged("ExpressionHasErrors"); } }
        }

        public string Error
        {
            // Fixed text; per-field messages come from the indexer.
            get { return "Validation Error"; }
        }
        public string this[string columnName]
        {
            get
            {
                // Null means valid; only the two size limits are checked, every other field
                // passes.
                string error = null;
                switch (columnName)
                {
                    case "MaximumNumLinesPerMessage":
                        if (MaximumNumLinesPerMessage < 5 || MaximumNumLinesPerMessage > 999)
                        {
                            error = "Lines per message must be between 5 and 999";
                        }
                        break;

                    case "MaximumMessageSizeInKB":
                        if (MaximumMessageSizeInKB < 4 || MaximumMessageSizeInKB > 9999)
                        {
                            error = "Maximum size (KB) must be between 4 and 9999";
                        }
                        break;
                }
                return error;
            }
        }
    }
}

/*
 * Holds the settings of an inbound HL7 listener device as a serializable, change-notifying object:
 * listening ports and interface, socket options, timeouts, acknowledgement and error handling,
 * message filtering and continuation, and SSL certificate material. Each settable property stores
 * a new value only when it differs and then raises a change notification under its own name, so
 * bound views see edits. Nested objects (transform settings, framing, string replacements, rules)
 * have their change events forwarded upward, so an edit inside them also reads as an edit of this
 * configuration. Validation for the UI comes through IDataErrorInfo, which checks the interface,
 * timeout, ports and message size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.HL7TransformDevice;
using Alrora.Share;
using System.Security.Cryptography.X509Certificates;

namespace Alrora.Device.InboundHL7Device
{
	// Data Transfer Object (DTO) tier model
	[DataContract(IsReference = true)]
	public class InboundHL7DeviceConfiguration : NotifyBase, IDataErrorInfo
	{
		#region Fields

		/// <summary>
		/// Zero by default; the validator rejects only negative values.
		/// </summary>
		private int _connectionTimeout;
		private ErrorActions _errorAction;
		private NetworkInterfaces _networkInterface;
		private List<int> _listeningPorts;
		private bool _sendHL7Ack = true;
		private string _specificInterface;
		private HL7MessageFraming _framing;
		private HL7TransformDeviceConfiguration _transformConfiguration;
		private bool _useIPv6;
		private int _endOfMessageTimeout = 30;
		private bool _keepAlive = true;
		private bool _noDelay = true;
		private bool _dontLinger = true;
		private bool _storeHL7Ack;
		private ProtocolLogLevel _protocolLogLevel;
		/// <summary>
		/// Defaults to the HL7 acknowledgement code AE.
		/// </summary>
		private string _errorCode = "AE";
		/// <summary>
		/// The default of 10000 KB lies inside the 1024 to 102400 KB range the validator enforces.
		/// </summary>
		private int _maxMessageSizeInKB = 10000;
		private Tracker<StringReplacerItem> _stringReplacements;
		private string _acceptedHostList;
		/// <summary>
		/// Default continuation pointer locations, as HL7 paths: DSC-1 for the forward pointer and
		/// MSH-14 for the back pointer.
		/// </summary>
		private HL7Path _continuationForwardPointerPath = new HL7Path("DSC-1");
		private HL7Path _continuationBackPointerPath = new HL7Path("MSH-14");

		/// <summary>
		/// Both rules are created lazily from the evaluator provider and stay null until a read
		/// finds one.
		/// </summary>
		private IExpressionEvaluator _errorRule;
		private IExpressionEvaluator _filterRule;
		private bool _discardFilteredMessages;
		private ContinuationMode _continuationMode = ContinuationMode.Strict;
		private ClientCardinalityMode _clientCardinalityMode;
		private int _disconnectOnConsecutiveErrors;
		private string _x509Password;
		private bool _useSsl;
		private byte[] _sslCertificateBytes;
		private X509Certificate2 _sslCertificate;
		private string _sslCertificateSubject;
		private bool _useSelfsignedCertificate = true;

		#endregion

		public InboundHL7DeviceConfiguration()
		{
			_listeningPorts = new List<int>();
			_errorAction = ErrorActions.ACK;
			_networkInterface = NetworkInterfaces.AllInterfaces;
			_specificInterface = "0.0.0.0";
			// Assigned through the property rather than the field so that the framing's change
			// events are hooked up.
			MessageFraming = new HL7MessageFraming();
		}

		#region Properties

		[DataMember]
		public HL7TransformDeviceConfiguration TransformConfiguration
		{
			get
			{
				// Created on first read and never replaced, since there is no setter, so the
				// forwarding handler is attached once; each inner property change is re-raised
				// under the inner property name with the extra true argument.
				if (_transformConfiguration == null)
				{
					_transformConfiguration = new HL7TransformDeviceConfiguration();
					_transformConfiguration.PropertyChanged +=
						(sender, args) => RaisePropertyChanged(args.PropertyName, true);
				}
				return _transformConfiguration;
			}
		}

		[DataMember]
		public HL7MessageFraming MessageFraming
		{
			get { return _framing; }
			set
			{
				// Reference comparison: assigning the same framing object again neither re-raises
				// nor re-subscribes, and a null value is stored without a handler.
				if (_framing != value)
				{
					_framing = value;
					RaisePropertyChanged("MessageFraming");

					if (_framing != null)
						_framing.PropertyChanged += (sender, args) => RaisePropertyChanged(args.PropertyName, true);
				}
			}
		}

		[DataMember]
		public string SpecificInterface
		{
			get { return _specificInterface; }
			set
			{
				if (value != _specificInterface)
				{
					_specificInterface = value;
					RaisePropertyChanged("SpecificInterface");
				}
			}
		}

		[DataMember]
		public bool UseIPv6
		{
			get { return _useIPv6; }
			set
			{
				if (value != _useIPv6)
				{
					_useIPv6 = value;
					RaisePropertyChanged("UseIPv6");
				}
			}
		}

		[DataMember]
		public bool KeepAlive
		{
			get { return _keepAlive; }
			set
			{
				if (value != _keepAlive)
				{
					_keepAlive = value;
					RaisePropertyChanged("KeepAlive");
				}
			}
		}

		[DataMember]
		public bool NoDelay
		{
			get { return _noDelay; }
			set
			{
				if (value != _noDelay)
				{
					_noDelay = value;
					RaisePropertyChanged("NoDelay");
				}
			}
		}

		[DataMember]
		public bool DontLinger
		{
			get { return _dontLinger; }
			set
			{
				if (value != _dontLinger)
				{
					_dontLinger = value;
					RaisePropertyChanged("DontLinger");
				}
			}
		}

		[DataMember]
		public ErrorActions ErrorAction
		{
			get { return _errorAction; }
			set
			{
				if (value != _errorAction)
				{
					_errorAction = value;
					RaisePropertyChanged("ErrorAction");
				}
			}
		}

		[DataMember]
		public string ErrorCode
		{
			get { return _errorCode; }
			set
			{
				if (value != _errorCode)
				{
					_errorCode = value;
					RaisePropertyChanged("ErrorCode");
				}
			}
		}

		[DataMember]
		public NetworkInterfaces NetworkInterface
		{
			get { return _networkInterface; }
			set
			{
				// The old value is captured before assignment so both checks below compare against
				// it; SpecificInterface is re-announced because its validation result depends on
				// whether NetworkInterface is SpecificInterface.
				NetworkInterfaces oldvalue = _networkInterface;
				NetworkInterfaces newvalue = value;

				if (oldvalue != newvalue)
				{
					_networkInterface = value;
					RaisePropertyChanged("NetworkInterface");
				}

				if (oldvalue != newvalue)
				{
					RaisePropertyChanged("SpecificInterface");
				}
			}
		}

		[DataMember]
		public List<int> ListeningPorts
		{
			get { return _listeningPorts; }
			set
			{
				var oldList = _listeningPorts;
				var newList = value;

				// Only replacing the list raises a notification; adding or removing ports in the
				// existing list does not, because the comparison is by reference.
				if (oldList != newList)
				{
					_listeningPorts = value;
					RaisePropertyChanged("ListeningPorts");
				}
			}
		}

		[DataMember]
		public bool SendHL7Ack
		{
			get { return _sendHL7Ack; }
			set
			{
				var oldSendHL7Ack = _sendHL7Ack;
				var newSendHL7Ack = value;

				if (oldSendHL7Ack != newSendHL7Ack)
				{
					_sendHL7Ack = value;
					RaisePropertyChanged("SendHL7Ack");
				}
			}
		}

		[DataMember]
		public int ConnectionTimeout
		{
			get { return _connectionTimeout; }
			set
			{
				int oldValue = _connectionTimeout;
				int newValue = value;

				if (oldValue != newValue)
				{
					_connectionTimeout = value;
					RaisePropertyChanged("ConnectionTimeout");
				}
			}
		}

		[DataMember]
		public int EndOfMessageTimeout
		{
			get { return _endOfMessageTimeout; }
			set
			{
				var oldValue = _endOfMessageTimeout;
				var newValue = value;

				if (oldValue != newValue)
				{
					_endOfMessageTimeout = value;
					RaisePropertyChanged("EndOfMessageTimeout");
				}
			}
		}

		[DataMember]
		public bool StoreHL7Ack
		{
			get { return _storeHL7Ack; }
			set
			{
				var oldValue = _storeHL7Ack;
				var newValue = value;

				if (oldValue != newValue)
				{
					_storeHL7Ack = value;
					RaisePropertyChanged("StoreHL7Ack");
				}
			}
		}

		[DataMember]
		public ProtocolLogLevel ProtocolLogLevel
		{
			get { return _protocolLogLevel; }
			set
			{
				var oldValue = _protocolLogLevel;
				var newValue = value;

				if (oldValue != newValue)
				{
					_protocolLogLevel = value;
					RaisePropertyChanged("ProtocolLogLevel");
				}
			}
		}

		[DataMember]
		public int MaxMessageSizeInKB
		{
			get { return _maxMessageSizeInKB; }
			set
			{
				var oldValue = _maxMessageSizeInKB;
				var newValue = value;

				if (oldValue != newValue)
				{
					_maxMessageSizeInKB = value;
					RaisePropertyChanged("MaxMessageSizeInKB");
				}
			}
		}

		[DataMember]
		public Tracker<StringReplacerItem> StringReplacements
		{
			get
			{
				// Created lazily; MemberPropertyChanged forwards edits inside an item under the
				// item's property name, while CollectionChanged reports adds and removes as a
				// change of StringReplacements itself.
				if (_stringReplacements == null)
				{
					_stringReplacements = new Tracker<StringReplacerItem>();
					_stringReplacements.MemberPropertyChanged +=
						(sender, args) => RaisePropertyChanged(args.PropertyName, true);
					_stringReplacements.CollectionChanged +=
						(sender, args) => RaisePropertyChanged("StringReplacements");
				}

				return _stringReplacements;
			}
		}

		[DataMember]
		public string AcceptedHostList
		{
			get { return _acceptedHostList; }
			set
			{
				if (value != _acceptedHostList)
				{
					_acceptedHostList = value;
					RaisePropertyChanged("AcceptedHostList");
				}
			}
		}


		[DataMember]
		public IExpressionEvaluator ErrorRule
		{
			get
			{
				// If no IExpressionEvaluatorProvider is registered, the field stays null, this
				// getter returns null, and the lookup is tried again on the next read. A found
				// evaluator gets the default expression "NEVER", is marked as a condition, and any
				// change to it is reported as a change of ErrorRule.
				if (_errorRule == null)
				{
					var expressionEvaluatorProvider = ServiceProvider.GetInstance<IExpressionEvaluatorProvider>();

					if (expressionEvaluatorProvider != null)
					{
						_errorRule = expressionEvaluatorProvider.ExpressionEvaluator;
						_errorRule.DefaultExpression = "NEVER";
						_errorRule.IsCondition = true;

						_errorRule.PropertyChanged += (sender, args) => RaisePropertyChanged("ErrorRule");
					}
				}

				return _errorRule;
			}
		}

		[DataMember]
		public IExpressionEvaluator FilterRule
		{
			get
			{
				// Built the same way as ErrorRule with the same defaults; its changes are reported
				// as FilterRule.
				if (_filterRule == null)
				{
					var expressionEvaluatorProvider = ServiceProvider.GetInstance<IExpressionEvaluatorProvider>();

					if (expressionEvaluatorProvider != null)
					{
						_filterRule = expressionEvaluatorProvider.ExpressionEvaluator;
						_filterRule.DefaultExpression = "NEVER";
						_filterRule.IsCondition = true;

						_filterRule.PropertyChanged += (sender, args) => RaisePropertyChanged("FilterRule");
					}
				}

				return _filterRule;
			}
		}

		[DataMember]
		public bool DiscardFilteredMessages
		{
			get { return _discardFilteredMessages; }
			set
			{
				var oldValue = _discardFilteredMessages;
				var newValue = value;

				if (oldValue != newValue)
				{
					_discardFilteredMessages = value;
					RaisePropertyChanged("DiscardFilteredMessages");
				}
			}
		}

		[DataMember]
		public ClientCardinalityMode ClientCardinalityMode
		{
			get { return _clientCardinalityMode; }
			set
			{
				var oldValue = _clientCardinalityMode;
				var newValue = value;

				if (oldValue != newValue)
				{
					_clientCardinalityMode = value;
					RaisePropertyChanged("ClientCardinalityMode");
				}
			}
		}

		[DataMember]
		public int DisconnectAfterConsecutiveErrors
		{
			get { return _disconnectOnConsecutiveErrors; }
			set
			{
				var oldValue = _disconnectOnConsecutiveErrors;
				var newValue = value;

				if (oldValue != newValue)
				{
					_disconnectOnConsecutiveErrors = value;
					RaisePropertyChanged("DisconnectAfterConsecutiveErrors");
				}
			}
		}

		[DataMember]
		public HL7Path ContinuationForwardPointerPath
		{
			get { return _continuationForwardPointerPath; }
			set
			{
				if (_continuationForwardPointerPath != value)
				{
					_continuationForwardPointerPath = value;
					RaisePropertyChanged("ContinuationForwardPointerPath");
				}
			}
		}

		[DataMember]
		public HL7Path ContinuationBackPointerPath
		{
			get { return _continuationBackPointerPath; }
			set
			{
				if (_continuationBackPointerPath != value)
				{
					_continuationBackPointerPath = value;
					RaisePropertyChanged("ContinuationBackPointerPath");
				}
			}
		}

		[DataMember]
		public ContinuationMode ContinuationMode
		{
			get { return _continuationMode; }
			set
			{
				var oldValue = _continuationMode;
				var newValue = value;

				if (oldValue != newValue)
				{
					_continuationMode = value;
					RaisePropertyChanged("ContinuationMode");
				}
			}
		}

		[DataMember]
		[Encrypted]
		public string X509Password
		{
			get { return _x509Password; }
			set
			{
				// The thumbprint text is derived from the certificate and password, so it is
				// re-announced along with the password.
				if (_x509Password != value)
				{
					_x509Password = value;
					RaisePropertyChanged("X509Password");
					RaisePropertyChanged("SslCertificateThumbprint");
				}
			}
		}

		[DataMember]
		public bool UseSsl
		{
			get { return _useSsl; }
			set
			{
				var oldValue = _useSsl;
				var newValue = value;

				if (oldValue != newValue)
				{
					_useSsl = value;
					RaisePropertyChanged("UseSsl");
				}
			}
		}

		[DataMember]
		[Encrypted]
		public byte[] SslCertificateBytes
		{
			get { return _sslCertificateBytes; }
			set
			{
				// Every assignment raises both notifications, even for the same array, and drops
				// the cached certificate so that SslCertificate rebuilds it from the new bytes on
				// the next read.
				_sslCertificateBytes = value;
				_sslCertificate = null;

				RaisePropertyChanged("SslCertificateBytes");
				RaisePropertyChanged("SslCertificateThumbprint");
			}
		}

		public X509Certificate2 SslCertificate
		{
			get
			{
				// Built only when both bytes and password are non-null, then cached until
				// SslCertificateBytes is set again; otherwise null is returned. An empty password
				// string still counts as present.
				if (_sslCertificate == null && SslCertificateBytes != null && X509Password != null)
				{
					_sslCertificate = new X509Certificate2(SslCertificateBytes, X509Password);
				}

				return _sslCertificate;
			}
		}

		public string SslCertificateThumbprint
		{
			get
			{
				// With no bytes the text is "<Empty>". With bytes, any exception raised while
				// loading or hashing the certificate, such as one from a wrong password, is
				// returned as its message instead of a hash, so reading this property does not
				// throw.
				try
				{
					return _sslCertificateBytes != null ? SslCertificate.GetCertHashString() : "<Empty>";
				}
				catch (Exception ex)
				{
					return ex.Message;
				}
			}
		}

		[DataMember]
		public string SslCertificateSubject
		{
			get { return _sslCertificateSubject; }
			set
			{
				if (_sslCertificateSubject != value)
				{
					_sslCertificateSubject = value;
					RaisePropertyChanged("SslCertificateSubject");
				}
			}
		}
		[DataMember]
		public bool UseSelfSignedCertificate
		{
			get { return _useSelfsignedCertificate; }
			set
			{
				var oldValue = _useSelfsignedCertificate;
				var newValue = value;

				if (oldValue != newValue)
				{
					_useSelfsignedCertificate = value;
					RaisePropertyChanged("UseSelfSignedCertificate");
				}
			}
		}

		#endregion

		#region Implementation of IDataErrorInfo

		/// <summary>
		/// The object-level error text is fixed; the per-property messages come from the indexer.
		/// </summary>
		public string Error { get { return "Validation Error"; } }
		public string this[string columnName]
		{
			get
			{
				// Null means valid; property names not listed below always yield null.
				string result = null;
				switch (columnName)
				{
					case "SpecificInterface":
						// A blank address is an error only when the specific-interface mode is
						// selected; in AllInterfaces mode it is ignored.
						if (String.IsNullOrWhiteSpace(SpecificInterface) && NetworkInterface == NetworkInterfaces.SpecificInterface)
							result = "Please input an interface (IP address or computer name)";
						break;

					case "ConnectionTimeout":
						if (ConnectionTimeout < 0)
							result = "Value must be greater than, or equal to 0";
						break;

					case "ListeningPorts":
						// An empty port list is invalid; the factory adds port 11000 on load when
						// none are stored.
						if (ListeningPorts.Count == 0)
							result = "Please enter at least one port";
						break;

					case "MaxMessageSizeInKB":
						// Both bounds are inclusive: 1024 and 102400 pass, while 1023 and 102401
						// fail with the same message.
						if (MaxMessageSizeInKB < 1024)
							return "Maximum message size must be between 1MB (1024 KB) and 100MB (102400 KB)";
						else if (MaxMessageSizeInKB > 102400)
							return "Maximum message size must be between 1MB (1024 KB) and 100MB (102400 KB)";
						break;
				}

				return result;
			}
		}

		#endregion
	}
}

/*
 * Holds the settings for writing messages to files or to an FTP server. These cover the file name
 * and destination templates, purge limits, compression, renaming, an encryption password, FTP and
 * certificate options, and a list of high-limit conditions, all persisted with DataContract
 * serialization. Each setter stores a changed value and raises PropertyChanged, and the
 * IDataErrorInfo indexer reports range and path-character errors for each property. File name and
 * destination templates are parsed on first use into DateCode token lists, which GetFilename
 * expands for each write; the setters that change those inputs drop the parsed lists. High-limit
 * conditions live in a Tracker that is not serialized directly: SerializeHighLimitConditions
 * copies them into JSON wrappers before saving, and DeserializeHighLimitConditions rebuilds them
 * after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alrora.Core;
using System.Globalization;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// IsReference = true makes the DataContract serializer keep object identity, so an object
    /// referenced twice in the graph is written once and restored as one shared instance.
    /// </summary>
    [DataContract(IsReference = true)]
    public class FileWriterConfiguration : NotifyBase, IDataErrorInfo
    {
        #region Properties


        [DataMember]
        public string TempDestination
        {
            get
            {
                return _tempDestination;
            }
            set
            {
                if (_tempDestination != value)
                {
                    _tempDestination = value;
                    RaisePropertyChanged("TempDestination");
                }
            }
        }
        [DataMember]
        public string ProcessingSubFolder
        {
            get
            {
                return _processingSubFolder;
            }
            set
            {
                if (_processingSubFolder != value)
                {
                    _processingSubFolder = value;
                    RaisePropertyChanged("ProcessingSubFolder");
                }
            }
        }

        [DataMember]
        public string ContextVariable
        {
            get
            {
                return _contextVariable;
            }
            set
            {
                if (_contextVariable != value)
                {
                    _contextVariable = value;
                    RaisePropertyChanged("ContextVariable");
                }
            }
        }

        [DataMember]
        public bool IsSynchronous
        {
            get
            {
                return _isSynchronous;
            }
            set
            {
                if (_isSynchronous != value)
                {
                    _isSynchronous = value;
                    RaisePropertyChanged("IsSynchronous");
                }
            }
        }

        /// <summary>
        /// There is no setter: the instance is created on first read, and its PropertyChanged is
        /// hooked to FileWriter_PropertyChanged at that moment. An edit inside the framing object
        /// therefore surfaces as a change of this configuration.
        /// </summary>
        [DataMember]
        public HL7MessageFraming MessageFraming
        {
            get
            {
                if (_messageFraming == null)
                {
                    _messageFraming = new HL7MessageFraming();
                    _messageFraming.PropertyChanged += new PropertyChangedEventHandler(FileWriter_PropertyChanged);
                }
                return _messageFraming;

            }
        }

        [DataMember]
        public bool FrameMessages
        {
            get
            {
                return _frameMessages;
            }
            set
            {
                // The new value is stored whenever it differs from the current one.
                // An equal value is ignored.
                if (_frameMessages != value)
                {
                    _frameMessages = value;
                    RaisePropertyChanged("FrameMessages");
                }
            }
        }

        /// <summary>
        /// Serialized form of HighLimitConditions, filled by SerializeHighLimitConditions and read
        /// by DeserializeHighLimitConditions. It is created empty on first read, so the getter
        /// never returns null.
        /// </summary>
        [DataMember]
        public List<JsonTypeWrapper> HighLimitConditionWrappers
        {
            get
            {
                if (_highLimitConditionWrappers == null)
                {
                    _highLimitConditionWrappers = new List<JsonTypeWrapper>();
                }
                return _highLimitConditionWrappers;
            }
        }

        /// <summary>
        /// Not a DataMember, so its contents survive a save only through the wrappers. On first
        /// read the tracker is created and two events are hooked: member property changes are
        /// relayed as changes of this object, and collection changes renumber RowIndex.
        /// </summary>
        public Tracker<HighLimitCondition> HighLimitConditions
        {
            get
            {
                if (_highLimitConditions == null)
                {
                    _highLimitConditions = new Tracker<HighLimitCondition>();
                    _highLimitConditions.MemberPropertyChanged += new PropertyChangedEventHandler(Alrora_PropertyChanged);
                    _highLimitConditions.CollectionChanged += new NotifyCollectionChangedEventHandler(FileWriter_CollectionChanged);
                }
                return _highLimitConditions;
            }
        }


        [DataMember]
        public int FilePurgingTimerIntervalInHours
        {
            get
            {
                return _filePurgingTimerIntervalInHours;
            }
            set
            {
                if (_filePurgingTimerIntervalInHours != value)
                {
                    _filePurgingTimerIntervalInHours = value;
                    RaisePropertyChanged("FilePurgingTimerIntervalInHours");
                }
            }
        }




        [DataMember]
        public bool RemoveLogFolderIfEmpty
        {
            get
            {
                return _removeLogFolderIfEmpty;
            }
            set
            {
                if (_removeLogFolderIfEmpty != value)
                {
                    _removeLogFolderIfEmpty = value;
                    RaisePropertyChanged("RemoveLogFolderIfEmpty");
                }
            }
        }



        [DataMember]
        public bool OverridePurgeIntervalToMinutes
        {
            get
            {
                return _timePeriodInMinutes;
            }
            set
            {
                if (_timePeriodInMinutes != value)
                {
                    _timePeriodInMinutes = value;
                    RaisePropertyChanged("OverridePurgeIntervalToMinutes");
                }
            }
        }



        [DataMember]
        public FilePurgeAction FilePurgeAction
        {
            get
            {
                return _filePurgeAction;
            }
            set
            {
                if (_filePurgeAction != value)
                {
                    _filePurgeAction = value;
                    RaisePropertyChanged("FilePurgeAction");
                }
            }
        }

        [DataMember]
        public int PurgeWhenLogOlderThanDays
        {
            get
            {
                return _purgeWhenLogOlderThanDays;
            }
            set
            {
                if (_purgeWhenLogOlderThanDays != value)
                {
                    _purgeWhenLogOlderThanDays = value;
                    RaisePropertyChanged("PurgeWhenLogOlderThanDays");
                }
            }
        }

        [DataMember]
        public int PurgeWhenLogBiggerThanMb
        {
            get
            {
                return _purgeWhenLogBiggerThanMb;
            }
            set
            {
                if (_purgeWhenLogBiggerThanMb != value)
                {
                    _purgeWhenLogBiggerThanMb = value;
                    RaisePropertyChanged("PurgeWhenLogBiggerThanMb");
                }
            }
        }

        [DataMember]
        public int PurgeWhenDriveSpaceLessThanMb
        {
            get
            {
                return _purgeWhenDriveSpaceLessThanMb;
            }
            set
            {
                if (_purgeWhenDriveSpaceLessThanMb != value)
                {
                    _purgeWhenDriveSpaceLessThanMb = value;
                    RaisePropertyChanged("PurgeWhenDriveSpaceLessThanMb");
                }
            }
        }

        /// <summary>
        /// The file name template, parsed on first use and kept until ResetCache clears it. The
        /// FileNameTemplate setter clears it through HandlePropertyChange, so the next read
        /// reparses the new text.
        /// </summary>
        private List<DateCode> _parsedFileNameTemplate
        {
            get
            {
                if (_parsedFilenameTemplate == null)
                {
                    _parsedFilenameTemplate = Init_ParseFilenameTemplate(FileNameTemplate);
                }
                return _parsedFilenameTemplate;
            }
        }

        /// <summary>
        /// Parses FileDestination for the File destination type and FtpDestination for any other
        /// type. The choice is made when parsing, so it holds until the cache is cleared; the
        /// DestinationType and FileDestination setters clear it.
        /// </summary>
        private List<DateCode> _parsedDestination
        {
            get
            {
                if (_parsedDestinationTemplate == null)
                {
                    _parsedDestinationTemplate = DestinationType == DestinationType.File ?
                        Init_ParseFilenameTemplate(FileDestination) :
                        Init_ParseFilenameTemplate(FtpDestination);
                }
                return _parsedDestinationTemplate;
            }
        }

        /// <summary>
        /// Called by the setters whose values feed the parsed templates. The caches are cleared
        /// first, so a handler of the three notifications below that reads CanRunPurge,
        /// PurgeExtension or PurgeDirectory gets values parsed from the new text.
        /// </summary>
        private void HandlePropertyChange()
        {
            ResetCache();
            RaisePropertyChanged("CanRunPurge");
            RaisePropertyChanged("PurgeExtension");
            RaisePropertyChanged("PurgeDirectory");
        }

        /// <summary>
        /// Purging is allowed only for a File destination whose folder begins with literal text
        /// other than "." and whose names end in a known extension. Example: destination
        /// "d:\logs\{d:yyyyMM}" with the default template gives folder "d:\logs\" and extension
        /// ".txt", so the result is true. A destination that begins with "{d:yyyy}" gives an empty
        /// folder, and the result is false.
        /// </summary>
        public bool CanRunPurge
        {
            get
            {


                if (string.IsNullOrEmpty(PurgeDirectory)) return false;
                if (PurgeDirectory == ".") return false;
                if (DestinationType != DestinationType.File) return false;
                return !string.IsNullOrEmpty(PurgeExtension);
            }
        }

        /// <summary>
        /// Compress takes priority over Rename, so with both on the result is ".zip". Otherwise it
        /// is the last template token when that token is literal, and the whole token is returned.
        /// The default template gives ".txt", "{counter}_log.txt" gives "_log.txt", and a template
        /// ending in "{counter}" gives empty text, which makes CanRunPurge false.
        /// </summary>
        public string PurgeExtension
        {
            get
            {
                if (Compress) return ".zip";
                if (Rename) return ".txt";

                DateCode lastCode = _parsedFileNameTemplate.LastOrDefault();
                if (lastCode == null) return string.Empty;
                if (lastCode.CodeFunction != null) return string.Empty;
                return lastCode.Name;

            }
        }



        /// <summary>
        /// Takes the first token of the parsed destination: the literal prefix before the first
        /// code is the fixed part of the folder path. If the destination is empty or starts with a
        /// code, the result is empty text.
        /// </summary>
        public string PurgeDirectory
        {
            get
            {

                DateCode lastCode = _parsedDestination.FirstOrDefault();
                if (lastCode == null) return string.Empty;
                if (lastCode.CodeFunction != null) return string.Empty;
                return lastCode.Name;
            }
        }

        #endregion


        #region Methods
        /// <summary>
        /// Expands the file name template for one message. The context supplies usercontext values,
        /// and each counter code advances the counter held by this instance.
        /// </summary>
        internal string GetFilename(IMessageContext context)
        {
            return GetFilename(true, _parsedFileNameTemplate, context);
        }

        /// <summary>
        /// Expands the destination with no message context, so any usercontext code becomes empty
        /// text; date codes use the current local time.
        /// </summary>
        internal string GetDestinationFolder()
        {
            return GetFilename(false, _parsedDestination, null);
        }


        /// <summary>
        /// Joins the tokens in order. A code token appends its function's output for its name, the
        /// current local time and the context, and a literal token appends its name. Each code
        /// reads DateTime.Now on its own. Example with the default template and the counter at 0:
        /// "cnxn_" + timestamp + "_" + "1" + ".txt".
        /// </summary>
        internal string GetFilename(bool forFile, List<DateCode> parsedFileNameTemplate, IMessageContext context)
        {

            StringBuilder builder = new StringBuilder();
            foreach (DateCode code in parsedFileNameTemplate)
            {
                if (code.CodeFunction != null)
                {
                    builder.Append(code.CodeFunction(code.Name, DateTime.Now, context));
                }
                else
                {
                    builder.Append(code.Name);
                }
            }

            //when we are do not sanitize filenames when attempting to find the destination folder
            if (forFile)
            {
                return FileUtility.CleanFileName(builder.ToString(), "");
            }
            else
            {
                return builder.ToString();
            }

        }

        /// <summary>
        /// Splits the pattern at every '{' and '}' and drops empty pieces, so braces only mark
        /// boundaries. A piece is a code if its text matches one of the code forms below and is
        /// literal otherwise. The default template splits into "cnxn_", "d:yyyyMMddHHmmssfff", "_",
        /// "counter" and ".txt": literal, date code, literal, counter code, literal. A null or
        /// empty pattern yields an empty list, which expands to empty text.
        /// </summary>
        private List<DateCode> Init_ParseFilenameTemplate(string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) return new List<DateCode>();

            List<DateCode> results = new List<DateCode>();

            string[] split = pattern.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string token in split)
            {
                string codeChunk = token;
                // A piece starting with "d:" is a .NET date format, but "d:\" and "d:/" are
                // excluded, so a drive path such as "d:\out\" stays literal. Matching ignores
                // case, so "D:yyyy" is also a date code with format "yyyy".
                if (codeChunk.StartsWith("d:", StringComparison.InvariantCultureIgnoreCase) &&
                    !codeChunk.StartsWith(@"d:\", StringComparison.InvariantCultureIgnoreCase)
                    && !codeChunk.StartsWith("d:/", StringComparison.InvariantCultureIgnoreCase))
                {

                    results.Add(new DateCode
                    {
                        Name = codeChunk.Substring(2),
                        CodeFunction = (name, dateTime, context) =>
                        {
                            // name is the format text after the two-character prefix, e.g.
                            // "yyyyMMdd", formatted with the current culture.
                            return dateTime.ToString(name);
                        }
                    });

                }
                else if (codeChunk.StartsWith("usercontext.", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The key is the piece with "usercontext." removed, ignoring case; for example
                    // "UserContext.Site" gives the key "Site".
                    results.Add(new DateCode
                    {
                        Name = codeChunk.Replace("usercontext.", "", StringComparison.InvariantCultureIgnoreCase),
                        CodeFunction = (name, dateTime, context) =>
                        {
                            // GetDestinationFolder passes a null context (a batch file has no
                            // single message), so there the code expands to empty text, as a
                            // missing key does.
                            if (context != null && context.UserContext.Contains(name))
                            {
                                // Backslashes and forward slashes are removed from the value, so
                                // it cannot add folder levels to the expanded name.
                                string retVal = context.UserContext[name].ToString();
                                return retVal.Replace(@"\", "").Replace("/", "");
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                    });
                }
                else if (string.Compare(codeChunk, "dayofyear", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    results.Add(new DateCode
                    {
                        Name = codeChunk,
                        CodeFunction = (name, dateTime, context) =>
                        {
                            // Day of the year padded to three digits; for example, day 32 gives
                            // "032".
                            return dateTime.DayOfYear.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0');
                        }
                    });
                }
                else if (string.Compare(codeChunk, "secondsfrommidnight", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    results.Add(new DateCode
                    {
                        Name = codeChunk,
                        CodeFunction = (name, dateTime, context) =>
                        {
                            // Time since local midnight. The "0" format rounds to whole seconds,
                            // and PadLeft makes the result at least five digits, so 01:00:00 gives
                            // "03600".
                            TimeSpan ts = dateTime.Subtract(DateTime.Today);
                            return ts.TotalSeconds.ToString("0").PadLeft(5, '0');
                        }
                    });
                }
                else if (string.Compare(codeChunk, "counter", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    results.Add(new DateCode
                    {
                        Name = codeChunk,
                        CodeFunction = (name, dateTime, context) =>
                        {
                            // Increments an instance field, so every counter code in both
                            // templates shares one count, and ResetCache does not reset it. The
                            // field is not a DataMember, so a freshly loaded configuration starts
                            // again at 0 and its first expansion gives "1".
                            _counter++;
                            return _counter.ToString(CultureInfo.InvariantCulture);
                        }
                    });
                }
                else
                {
                    // Anything else, including path text and unknown words, is copied as it
                    // stands.
                    results.Add(new DateCode { Name = codeChunk });
                }
            }
            return results;
        }

        #endregion



        #region Serialization (Moved to Wrappers)

        /// <summary>
        /// Rebuilds the wrapper list from the current conditions. Only the wrappers are
        /// DataMembers, so this must run before serializing or the saved list is stale.
        /// </summary>
        public void SerializeHighLimitConditions()
        {
            HighLimitConditionWrappers.Clear();
            foreach (HighLimitCondition condition in HighLimitConditions)
            {
                HighLimitConditionWrappers.Add(new JsonTypeWrapper(condition));
            }
        }

        /// <summary>
        /// Run after loading. Conditions are appended, not replaced, so calling this twice on one
        /// object adds each condition again. A wrapper that does not deserialize to a
        /// HighLimitCondition is skipped, and each Add raises CollectionChanged, which renumbers
        /// RowIndex.
        /// </summary>
        public void DeserializeHighLimitConditions()
        {
            if (HighLimitConditionWrappers != null)
            {
                HighLimitCondition condition;
                foreach (JsonTypeWrapper wrapper in HighLimitConditionWrappers)
                {
                    condition = wrapper.Deserialize() as HighLimitCondition;
                    if (condition != null)
                    {
                        HighLimitConditions.Add(condition);
                    }
                }
            }
        }

        #endregion

        #region Compress

        [DataMember]
        public bool Compress
        {
            get
            {
                return _compress;
            }
            set
            {
                if (_compress != value)
                {
                    _compress = value;
                    RaisePropertyChanged("Compress");
                }
            }
        }
        #endregion

        #region Encryption





        [DataMember]
        public string EncryptionPassword
        {
            get
            {
                return _encryptionPassword;
            }
            set
            {
                if (_encryptionPassword != value)
                {
                    _encryptionPassword = value;
                    RaisePropertyChanged("EncryptionPassword");
                }
            }
        }
        #endregion

        #region Rename

        [DataMember]
        public bool Rename
        {
            get
            {
                return _rename;
            }
            set
            {
                if (_rename != value)
                {
                    _rename = value;
                    RaisePropertyChanged("Rename");
                }
            }
        }
        #endregion

        #region Filename Template



        /// <summary>
        /// The setter clears the parsed caches before notifying, so PurgeExtension and the next
        /// GetFilename use the new text.
        /// </summary>
        [DataMember]
        public string FileNameTemplate
        {
            get
            {
                return _fileNameTemplate;
            }
            set
            {
                if (_fileNameTemplate != value)
                {
                    _fileNameTemplate = value;
                    HandlePropertyChange();
                    RaisePropertyChanged("FileNameTemplate");
                }
            }
        }
        #endregion

        #region Timestamp

        [DataMember]
        public bool UseMessageReceivedDate
        {
            get
            {
                return _useMessageReveicedDate;
            }
            set
            {
                if (_useMessageReveicedDate != value)
                {
                    _useMessageReveicedDate = value;
                    RaisePropertyChanged("UseMessageReceivedDate");
                }
            }
        }
        #endregion

        #region Destination

        /// <summary>
        /// Decides which destination text _parsedDestination parses and whether CanRunPurge can be
        /// true, which is why the setter clears the caches.
        /// </summary>
        [DataMember]
        public DestinationType DestinationType
        {
            get
            {
                return _destinationType;
            }
            set
            {
                if (_destinationType != value)
                {
                    _destinationType = value;
                    HandlePropertyChange();
                    RaisePropertyChanged("DestinationType");
                }
            }
        }
        #endregion

        #region Filesystem


        [DataMember]
        public bool UseImpersonation
        {
            get
            {
                return _useImpersonation;
            }
            set
            {
                if (_useImpersonation != value)
                {
                    _useImpersonation = value;
                    RaisePropertyChanged("UseImpersonation");
                }
            }
        }



        /// <summary>
        /// Feeds PurgeDirectory and GetDestinationFolder when the destination type is File; a
        /// change clears the parsed caches.
        /// </summary>
        [DataMember]
        public string FileDestination
        {
            get
            {
                return _filedestination;
            }
            set
            {
                if (_filedestination != value)
                {
                    _filedestination = value;
                    HandlePropertyChange();
                    RaisePropertyChanged("FileDestination");
                }
            }
        }
        #endregion

        #region Ftp

        [DataMember]
        public string Username
        {
            get
            {
                return _sharedusername;
            }
            set
            {
                if (_sharedusername != value)
                {
                    _sharedusername = value;
                    RaisePropertyChanged("Username");
                }
            }
        }



        [DataMember]
        public string Password
        {
            get
            {
                return _sharedpassword;
            }
            set
            {
                if (_sharedpassword != value)
                {
                    _sharedpassword = value;
                    RaisePropertyChanged("Password");
                }
            }
        }



        [DataMember]
        public string FtpHost
        {
            get
            {
                return _ftphost;
            }
            set
            {
                if (_ftphost != value)
                {
                    _ftphost = value;
                    RaisePropertyChanged("FtpHost");
                }
            }
        }



        [DataMember]
        public int? FtpPort
        {
            get
            {
                return _ftpport;
            }
            set
            {
                if (_ftpport != value)
                {
                    _ftpport = value;
                    RaisePropertyChanged("FtpPort");
                }
            }
        }



        [DataMember]
        public string FtpDestination
        {
            get
            {
                return _destination;
            }
            set
            {
                if (_destination != value)
                {
                    _destination = value;
                    RaisePropertyChanged("FtpDestination");
                }
            }
        }



        [DataMember]
        public string FtpUsername
        {
            get
            {
                return _username;
            }
            set
            {
                if (_username != value)
                {
                    _username = value;
                    RaisePropertyChanged("FtpUsername");
                }
            }
        }



        [DataMember]
        public string FtpPassword
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("FtpPassword");
                }
            }
        }

        [DataMember]
        public bool FtpUsePassiveMode
        {
            get
            {
                return _usePassive;
            }
            set
            {
                if (_usePassive != value)
                {
                    _usePassive = value;
                    RaisePropertyChanged("FtpUsePassiveMode");
                }
            }
        }


        [DataMember]
        public FtpSecurityMode FtpSecurityMode
        {
            get
            {
                return _ftpsecurity;
            }
            set
            {
                if (_ftpsecurity != value)
                {
                    _ftpsecurity = value;
                    RaisePropertyChanged("FtpSecurityMode");
                }
            }
        }

        [DataMember]
        public string CertificateName
        {
            get
            {
                return _certName;
            }
            set
            {
                if (_certName != value)
                {
                    _certName = value;
                    RaisePropertyChanged("CertificateName");
                }
            }
        }


        /// <summary>
        /// Compared by reference. Assigning a different array with the same bytes still raises a
        /// change, while editing the current array in place raises none.
        /// </summary>
        [DataMember]
        public byte[] CertificateBytes
        {
            get
            {
                return _certBytes;
            }
            set
            {
                if (_certBytes != value)
                {
                    _certBytes = value;
                    RaisePropertyChanged("CertificateBytes");
                }
            }
        }

        [DataMember]
        public bool ValidateCertificate
        {
            get
            {
                return _validateCertificate;
            }
            set
            {
                if (_validateCertificate != value)
                {
                    _validateCertificate = value;
                    RaisePropertyChanged("ValidateCertificate");
                }
            }
        }

        [DataMember]
        public bool AllowUntrustedServerCertificates
        {
            get
            {
                return _allowUntrustedServerCertificates;
            }
            set
            {
                if (_allowUntrustedServerCertificates != value)
                {
                    _allowUntrustedServerCertificates = value;
                    RaisePropertyChanged("AllowUntrustedServerCertificates");
                }
            }
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Always the same fixed text; the messages for each property come from the indexer.
        /// </summary>
        public string Error
        {
            get { return "Validation Error"; }
        }

        /// <summary>
        /// Returns a message when the named property is invalid, and null when it is valid or not
        /// checked. The limits are: purge interval at least 1 hour, log size at least 5 MB, log age
        /// at least 1 day, and free drive space at least 500 MB. The field defaults of 24, 30, 30
        /// and 5000 all pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "FileDestination" && HasInvalidPathChars(FileDestination))
                {
                    return "Invalid filename / directory characters found.";
                }
                else if (columnName == "FtpDestination" && HasInvalidPathChars(FtpDestination))
                {
                    return "Invalid filename / directory characters found.";
                }
                else if (columnName == "FilePurgingTimerIntervalInHours" && FilePurgingTimerIntervalInHours < 1)
                {
                    return "Purging interval must be at least 1 hour";
                }
                else if (columnName == "PurgeWhenLogBiggerThanMb" && PurgeWhenLogBiggerThanMb < 5)
                {
                    return "Log total size must be at least 5 megabytes";
                }
                else if (columnName == "PurgeWhenLogOlderThanDays" && PurgeWhenLogOlderThanDays < 1)
                {
                    return "Log age must be at least 1 day";
                }
                else if (columnName == "PurgeWhenDriveSpaceLessThanMb" && PurgeWhenDriveSpaceLessThanMb < 500)
                {
                    return "Remaining drive space must be at least 500 MB";
                }
                else
                {
                    return null;
                }
            }
        }

        readonly char[] _invalidPathChars = Path.GetInvalidPathChars();
        /// <summary>
        /// A null target counts as valid; any character from the platform's invalid path set, read
        /// once for each instance, makes the text invalid.
        /// </summary>
        private bool HasInvalidPathChars(string target)
        {
            if (target == null) return false;
            return (target.IndexOfAny(_invalidPathChars) >= 0);
        }
        #endregion

        #region MemberVariables
        private string _tempDestination;
        /// <summary>
        /// Starts as empty text rather than null.
        /// </summary>
        private string _processingSubFolder = string.Empty;
        private string _contextVariable;
        private bool _isSynchronous;
        private HL7MessageFraming _messageFraming;
        private bool _frameMessages;
        private List<JsonTypeWrapper> _highLimitConditionWrappers;
        private Tracker<HighLimitCondition> _highLimitConditions;
        private int _filePurgingTimerIntervalInHours = 24;
        private bool _removeLogFolderIfEmpty;
        private bool _timePeriodInMinutes;
        private FilePurgeAction _filePurgeAction;
        private int _purgeWhenLogOlderThanDays = 30;
        private int _purgeWhenLogBiggerThanMb = 30;
        private int _purgeWhenDriveSpaceLessThanMb = 5000;

        private List<DateCode> _parsedFilenameTemplate;
        private List<DateCode> _parsedDestinationTemplate;
        private int _counter;
        private bool _compress;
        private string _encryptionPassword;
        private bool _rename;

        /// <summary>
        /// The default template gives names made of "cnxn_", a millisecond timestamp, "_", the
        /// counter and ".txt".
        /// </summary>
        private string _fileNameTemplate = "cnxn_{d:yyyyMMddHHmmssfff}_{counter}.txt";
        private bool _useMessageReveicedDate = true;

        private DestinationType _destinationType;
        private bool _useImpersonation;
        private string _filedestination;
        private string _username;
        private string _password;
        private string _ftphost;
        private int? _ftpport;
        private string _destination;
        private string _sharedusername;
        private string _sharedpassword;
        private bool _usePassive;
        private FtpSecurityMode _ftpsecurity;
        private string _certName;
        private byte[] _certBytes;
        private bool _validateCertificate;
        private bool _allowUntrustedServerCertificates;

        #endregion
        /// <summary>
        /// Public, so a caller can force a reparse. It clears both parsed templates but leaves
        /// _counter unchanged.
        /// </summary>
        public void ResetCache()
        {
            _parsedDestinationTemplate = null;
            _parsedFilenameTemplate = null;
        }
        /// <summary>
        /// Relays a property change inside MessageFraming as a change of this object, under the
        /// child's property name.
        /// </summary>
        void FileWriter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName, true);
        }

        /// <summary>
        /// Relays a property change of any tracked HighLimitCondition in the same way.
        /// </summary>
        void Alrora_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName, true);

        }
        /// <summary>
        /// After any add, removal or reorder, renumbers each condition's RowIndex from 0 in list
        /// order, so removing the first of three leaves indexes 0 and 1. It then raises
        /// HighLimitConditions.
        /// </summary>
        void FileWriter_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int index = 0;
            foreach (HighLimitCondition condition in _highLimitConditions)
            {
                condition.RowIndex = index++;
            }
            RaisePropertyChanged("HighLimitConditions");
        }

    }
}

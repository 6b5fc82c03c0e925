/*
 * Holds one named piece of code together with its kind flags, connection settings and lock state.
 * It raises change notifications so views can bind to it. Properties marked DataMember are
 * serialized. Selection, expansion, edit, lock and scroll state are not serialized and live only
 * in memory. Renaming, selection and edit mode are linked: entering edit mode records the current
 * name, and both a rename and deselection end edit mode.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// CodeFile
    /// </summary>
    [DataContract]
    public class CodeFile : NotifyBase
    {
        /// <summary>
        /// The field starts as an empty string, not null, so the CodeFileName setter can recognise
        /// a first assignment with its empty check.
        /// </summary>
        private string _codeFileName = "";
        private string _code;
        private int _sequence;
        /// <summary>
        /// This is serialized through IsLockedAtLoad and is separate from _isLocked, which holds
        /// the in-memory IsLocked state.
        /// </summary>
        private bool _isLockedAtLoad;
        private string _lockPassword;
        /// <summary>
        /// This is the backing field for IsEnabled, so a file created with new starts out enabled.
        /// </summary>
        private bool _isActive = true;

        /// <summary>
        /// CodeFileName
        /// </summary>
        [DataMember]
        public string CodeFileName
        {
            get { return _codeFileName; }
            set
            {
                if (_codeFileName != value)
                {
                    // Example: the first rename from "" to "Main" sets PreviousCodeFileName to
                    // "Main". A later rename from "Main" to "Util" also sets it to "Main", the
                    // name being replaced.
                    PreviousCodeFileName = string.IsNullOrEmpty(_codeFileName) ? value : _codeFileName;
                    _codeFileName = value;
                    RaisePropertyChanged("CodeFileName");

                    // A completed rename leaves edit mode. Leaving edit mode does not touch
                    // PreviousCodeFileName, so the value set just above is kept.
                    if (IsInEditMode) IsInEditMode = false;
                }
            }
        }

        /// <summary>
        /// Code
        /// </summary>
        [DataMember]
        public string Code
        {
            get { return _code; }
            set
            {
                if (_code != value)
                {
                    _code = value;
                    RaisePropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// IsServiceCode
        /// </summary>
        [DataMember]
        public bool IsServiceCode { get; set; }

        /// <summary>
        /// ServiceUri
        /// </summary>
        [DataMember]
        public string ServiceUri { get; set; }

        /// <summary>
        /// IsPrimaryCode
        /// </summary>
        [DataMember]
        public bool IsPrimaryCode { get; set; }

        /// <summary>
        /// IsInternal
        /// </summary>
        [DataMember]
        public bool IsInternal { get; set; }

        /// <summary>
        /// IsTransient
        /// </summary>
        [DataMember]
        public bool IsTransient { get; set; }

        /// <summary>
        /// IsEntity
        /// </summary>
        [DataMember]
        public bool IsEntity { get; set; }

        /// <summary>
        /// IsEntityListFile
        /// </summary>
        [DataMember]
        public bool IsEntityListFile { get; set; }

        /// <summary>
        /// ConnectionString
        /// </summary>
        [DataMember]
        [Encrypted]
        public string ConnectionString { get; set; }

        /// <summary>
        /// Provider
        /// </summary>
        [DataMember]
        public string Provider { get; set; }

        /// <summary>
        /// EfFilters
        /// </summary>
        [DataMember]
        public List<ContextItem> EfFilters { get; set; }

        /// <summary>
        /// Sequence
        /// </summary>
        [DataMember]
        public int Sequence
        {
            get { return _sequence; }
            set
            {
                // Assigning the current value raises no notification, as in the other setters.
                if (_sequence != value ) 
                    {
                    _sequence = value;
                    RaisePropertyChanged("Sequence");
                }
            }
        }

        /// <summary>
        /// IsLockedAtLoad
        /// </summary>
        [DataMember]
        public bool IsLockedAtLoad
        {
            get { return _isLockedAtLoad; }
            set
            {
                if (_isLockedAtLoad != value)
                {
                    _isLockedAtLoad = value;
                    RaisePropertyChanged("IsLockedAtLoad");
                }
            }
        }

        /// <summary>
        /// LockPassword
        /// </summary>
        [DataMember]
        [Encrypted]
        public string LockPassword
        {
            get { return _lockPassword; }
            set
            {
                if (_lockPassword != value)
                {
                    _lockPassword = value;
                    RaisePropertyChanged("LockPassword");
                }
            }
        }

        /// <summary>
        /// IsTemplate
        /// </summary>
        [DataMember]
        public bool IsTemplate { get; set; }

        /// <summary>
        /// IsEnabled
        /// </summary>
        [DataMember]
        public bool IsEnabled
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        private bool _isSelected;

        /// <summary>
        /// IsSelected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected", false, false);

                    // Deselecting a file ends any rename in progress, while selecting it does not
                    // start one.
                    if (!value) IsInEditMode = false;
                }
            }
        }

        /// <summary>
        /// IsExpanded
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// PreviousCodeFileName
        /// </summary>
        public string PreviousCodeFileName { get; set; }

        private bool _isInEditMode;

        /// <summary>
        /// IsInEditMode
        /// </summary>
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set
            {
                if (_isInEditMode != value)
                {
                    _isInEditMode = value;
                    RaisePropertyChanged("IsInEditMode");

                    // The current name is recorded only on entering edit mode, and leaving edit
                    // mode keeps the recorded value.
                    if (value) PreviousCodeFileName = CodeFileName;
                }
            }
        }

        private RelayCommand _switchToEditingMode;

        /// <summary>
        /// SwitchToEditingMode
        /// </summary>
        public ICommand SwitchToEditingMode
        {
            // The command is created on first access and then cached. It can always execute,
            // ignores its parameter and toggles edit mode.
            get { return _switchToEditingMode ?? (_switchToEditingMode = new RelayCommand(param => SwitchEditingMode(), param => true)); }
        }

        /// <summary>
        /// SwitchEditingMode
        /// </summary>
        /// <param name="param"></param>
        void SwitchEditingMode(object param = null)
        {
            // The toggle goes through the setter, so entering edit mode also records
            // PreviousCodeFileName and raises the notification.
            IsInEditMode = !IsInEditMode;
        } 

        private bool _isLocked;

        /// <summary>
        /// IsLocked
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                if (_isLocked != value)
                {
                    _isLocked = value;
                    RaisePropertyChanged("IsLocked", false, false);
                }
            }
        }

        private bool _unlockFailed;

        /// <summary>
        /// UnlockFailed
        /// </summary>
        public bool UnlockFailed
        {
            get { return _unlockFailed; }
            set
            {
                if (_unlockFailed != value)
                {
                    _unlockFailed = value;
                    RaisePropertyChanged("UnlockFailed", false, false);
                }
            }
        }

        /// <summary>
        /// ScrollOffset
        /// </summary>
        public int ScrollOffset { get; set; }

        /// <summary>
        /// IsUserCode
        /// </summary>
        public bool IsUserCode
        {
            // This is true only when none of IsServiceCode, IsInternal, IsEntity and
            // IsEntityListFile is set. For example, a file with only IsPrimaryCode or IsTemplate
            // set still counts as user code.
            get { return IsServiceCode || IsInternal || IsEntity || IsEntityListFile ? false : true; }
        }
    }
}

/*
 * Holds one code file's saved settings plus its editor state, and tells bound views when key
 * properties change. Members marked DataMember are serialized; selection, expansion, edit mode,
 * scroll offset and lock status exist only at run time. Edit mode ties several setters together:
 * entering it copies the current name into PreviousCodeFileName, while renaming the file or
 * deselecting it leaves edit mode. The SwitchToEditingMode command toggles edit mode and can
 * always run.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// DataContractSerializer builds objects without running constructors or field initializers, so
    /// a deserialized instance gets isEnabled and displayName only from the stored data, or false
    /// and null if they are absent.
    /// </summary>
    [DataContract]
    public class CodeFile : NotifyBase
    {
        private string id;
        private bool isLockedAtLoad;
        private string lockPassword;
        private bool isEnabled = true;
        private bool isSelected;
        private bool editMode;
        private RelayCommand switchToEditingMode;
        private bool isLocked;
        private bool unlockFailed;
        private bool isServiceCode;
        private string serviceUri;
        /// <summary>
        /// New instances start with this name until CodeFileName is assigned.
        /// </summary>
        private string displayName = "CustomDevice";
        private bool isPrimaryCode;
        private bool isInternal;
        private bool isTransient;
        private bool isEntity;
        private bool isEntityListFile;
        private string connectionString;
        private string provider;
        /// <summary>
        /// Stays null until EfFilters is set, so readers must allow for a missing list.
        /// </summary>
        private List<ContextItem> efFilters;
        private bool isTemplate;
        private bool isExpanded;
        private string previousCodeFileName;
        private int scrollOffset;

        [DataMember]
        public string CodeFileName
        {
            get
            {
                return displayName;
            }
            set
            {
                // Equal values, null included, return early, so no notification fires and edit
                // mode is kept.
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged("CodeFileName");
                    // Renaming ends edit mode after the change is raised; e.g. name "A", enter
                    // edit mode (previous name becomes "A"), set "B", edit mode turns off and the
                    // previous name stays "A".
                    IsInEditMode = false;
                }
            }
        }

        [DataMember]
        public string Code
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    RaisePropertyChanged("Code");
                }
            }
        }

        [DataMember]
        public bool IsServiceCode
        {
            // This and the other plain setters raise no change notification, so bound views see a
            // new value only when they read the property again.
            get { return isServiceCode; }
            set { isServiceCode = value; }
        }

        [DataMember]
        public string ServiceUri
        {
            get { return serviceUri; }
            set { serviceUri = value; }
        }

        [DataMember]
        public bool IsPrimaryCode
        {
            get { return isPrimaryCode; }
            set { isPrimaryCode = value; }
        }

        [DataMember]
        public bool IsInternal
        {
            get { return isInternal; }
            set { isInternal = value; }
        }

        [DataMember]
        public bool IsTransient
        {
            get { return isTransient; }
            set { isTransient = value; }
        }

        [DataMember]
        public bool IsEntity
        {
            get { return isEntity; }
            set { isEntity = value; }
        }

        [DataMember]
        public bool IsEntityListFile
        {
            get { return isEntityListFile; }
            set { isEntityListFile = value; }
        }

        [DataMember]
        [Encrypted]
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        [DataMember]
        public string Provider
        {
            get { return provider; }
            set { provider = value; }
        }

        [DataMember]
        public List<ContextItem> EfFilters
        {
            get { return efFilters; }
            set { efFilters = value; }
        }

        [DataMember]
        public bool IsLockedAtLoad
        {
            get
            {
                return isLockedAtLoad;
            }
            set
            {
                if (isLockedAtLoad != value)
                {
                    isLockedAtLoad = value;
                    RaisePropertyChanged("IsLockedAtLoad");
                }
            }
        }

        [Encrypted]
        [DataMember]
        public string LockPassword
        {
            get
            {
                return lockPassword;
            }
            set
            {
                if (lockPassword != value)
                {
                    lockPassword = value;
                    RaisePropertyChanged("LockPassword");
                }
            }
        }

        [DataMember]
        public bool IsTemplate
        {
            get { return isTemplate; }
            set { isTemplate = value; }
        }

        /// <summary>A code file the user writes: not generated, not a template, service or entity file.</summary>
        public bool IsUserCode
        {
            // Computed from five flags whose setters don't notify, so nothing signals when this
            // result changes.
            get { return !IsInternal && !IsTransient && !IsTemplate && !IsServiceCode && !IsEntity; }
        }

        [DataMember]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected", false, false);
                    // Losing selection also leaves edit mode, so no item stays in edit mode once
                    // it is deselected.
                    if (!value) IsInEditMode = false;
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; }
        }

        public string PreviousCodeFileName
        {
            get { return previousCodeFileName; }
            set { previousCodeFileName = value; }
        }

        public bool IsInEditMode
        {
            get
            {
                return editMode;
            }
            set
            {
                if (editMode != value)
                {
                    editMode = value;
                    RaisePropertyChanged("IsInEditMode");
                    // Only entry into edit mode records the name; leaving it keeps the recorded
                    // name, so PreviousCodeFileName still holds the name from before the last
                    // rename.
                    if (value) PreviousCodeFileName = CodeFileName;
                };
            }
        }

        public ICommand SwitchToEditingMode
        {
            get
            {
                // Created on first access and cached, so every read returns the same command
                // instance; its can-execute check always returns true.
                return switchToEditingMode ??
                       (switchToEditingMode = new RelayCommand(e => { IsInEditMode = !IsInEditMode; },
                                                               e => true));
            }
        }

        /// <summary>
        /// Any int is stored as given, with no notification and no serialization.
        /// </summary>
        public int ScrollOffset
        {
            get
            {
                return scrollOffset;
            }
            set
            {
                scrollOffset = value;
            }
        }

        /// <summary>
        /// Not a DataMember, so this flag starts false each time the object is created or loaded,
        /// unlike the saved IsLockedAtLoad.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                if (isLocked != value)
                {
                    isLocked = value;
                    RaisePropertyChanged("IsLocked", false, false);
                }
            }
        }

        /// <summary>
        /// Like IsLocked, held only at run time and notified only when the value actually changes.
        /// </summary>
        public bool UnlockFailed
        {
            get
            {
                return unlockFailed;
            }
            set
            {
                if (unlockFailed != value)
                {
                    unlockFailed = value;
                    RaisePropertyChanged("UnlockFailed", false, false);
                }
            }
        }
    }

}

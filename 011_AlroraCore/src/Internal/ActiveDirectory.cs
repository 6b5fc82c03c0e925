/*
 * Holds five string settings for a directory domain as a data contract and reports each real
 * change through RaisePropertyChanged. Editing follows IEditableObject: BeginEdit copies the
 * current values into a private snapshot object, and CancelEdit copies them back. Both CancelEdit
 * and EndEdit take a fresh snapshot at once, so after the first BeginEdit a snapshot always
 * exists.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Alrora.Core.Internal
{
    [DataContract]
    public class ActiveDirectory : NotifyBase, IEditableObject
    {
        [DataMember]
        public string DomainFriendlyName
        {
            get { return m_DomainFriendlyName; }
            set
            {
                // Assigning an equal string is ignored, so no notification is raised for it. The
                // comparison is ordinal and case-sensitive.
                if (m_DomainFriendlyName != value)
                {
                    m_DomainFriendlyName = value;
                    RaisePropertyChanged("DomainFriendlyName");
                }
            }
        }

        [DataMember]
        public string FullyQualifiedDomainName
        {
            get { return m_FullyQualifiedDomainName; }
            set
            {
                if (m_FullyQualifiedDomainName != value)
                {
                    m_FullyQualifiedDomainName = value;
                    RaisePropertyChanged("FullyQualifiedDomainName");
                }
            }
        }

        [DataMember]
        public string Container
        {
            get { return m_Container; }
            set
            {
                if (m_Container != value)
                {
                    m_Container = value;
                    RaisePropertyChanged("Container");
                }
            }
        }

        [DataMember]
        public string User
        {
            get { return m_User; }
            set
            {
                if (m_User != value)
                {
                    m_User = value;
                    RaisePropertyChanged("User");
                }
            }
        }

        [DataMember]
        [Encrypted]
        public string Password
        {
            get { return m_Password; }
            set
            {
                if (m_Password != value)
                {
                    m_Password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        private string m_DomainFriendlyName;
        private string m_FullyQualifiedDomainName;
        private string m_Container;
        private string m_User;
        private string m_Password;

        /// <summary>
        /// Copy taken by BeginEdit; null until BeginEdit is first called.
        /// </summary>
        private ActiveDirectory m_OriginalAd;

        /// <summary>
        /// Copies through the public setters, so only the properties whose value differs from ad
        /// raise a notification.
        /// </summary>
        public void UpdateFrom(ActiveDirectory ad)
        {
            DomainFriendlyName = ad.DomainFriendlyName;
            FullyQualifiedDomainName = ad.FullyQualifiedDomainName;
            Container = ad.Container;
            User = ad.User;
            Password = ad.Password;
        }

        public void BeginEdit()
        {
            m_OriginalAd = new ActiveDirectory();
            m_OriginalAd.UpdateFrom(this);
        }

        /// <summary>
        /// Needs a prior BeginEdit, because without one the snapshot is null and the restore fails
        /// on it.
        /// </summary>
        public void CancelEdit()
        {
            UpdateFrom(m_OriginalAd);
            m_OriginalAd = null;
            BeginEdit();
        }


        /// <summary>
        /// Keeps the current values by dropping the snapshot and taking a new one from them.
        /// </summary>
        public void EndEdit()
        {
            m_OriginalAd = null;
            BeginEdit();
        }

        public bool HasSnapshot
        {
            get { return m_OriginalAd != null; }
        }
    }
}

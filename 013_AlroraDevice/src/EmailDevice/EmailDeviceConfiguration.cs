/*
 * Holds the serialisable settings of the email device: the nested email notification settings plus
 * a retry count and a wait time in minutes. Changes to the two numbers raise property
 * notifications, and changes inside the nested email settings are passed on under the inner
 * property's name. The IDataErrorInfo indexer checks both numbers against the range 1 to 999 for
 * the editor.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.EmailDevice
{
    [DataContract(IsReference = true)]
    public class EmailDeviceConfiguration : NotifyBase, IDataErrorInfo
    {
        private EmailNotificationConfiguration _emailConfig;
        /// <summary>
        /// DataContractSerializer does not run field initialisers when it rebuilds an object, so
        /// these defaults of 5 only apply to instances created with new.
        /// </summary>
        private int _maxRetries = 5;
        private int _waitBetweenRetries = 5;

        [DataMember, Encrypted]
        public EmailNotificationConfiguration EmailConfig
        {
            get
            {
                // Created on first read with empty addresses, so callers never get null even when
                // no settings were stored.
                if (_emailConfig == null)
                {
                    _emailConfig = new EmailNotificationConfiguration
                    {
                        AdministratorEmails = "",
                        FromAddress = ""
                    };
                    // The handler is hooked when the object is created here; a value set by
                    // deserialisation goes through the setter, which hooks it there.
                    _emailConfig.PropertyChanged += (o, e) => RaisePropertyChanged(e.PropertyName, true);
                }
                return _emailConfig;
            }
            private set
            {
                _emailConfig = value;
                if (_emailConfig != null)
                {
                    _emailConfig.PropertyChanged += (o, e) => RaisePropertyChanged(e.PropertyName, true);
                }
            }
        }

        [DataMember]
        public int MaxRetries
        {
            get { return _maxRetries; }
            // Notifying only on a real change avoids spurious change events when the editor writes
            // back the same value.
            set { if (_maxRetries != value) { _maxRetries = value; RaisePropertyChanged("MaxRetries"); } }
        }

        [DataMember]
        public int WaitBetweenRetries
        {
            get { return _waitBetweenRetries; }
            set { if (_waitBetweenRetries != value) { _waitBetweenRetries = value; RaisePropertyChanged("WaitBetweenRetries"); } }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxRetries":
                        // Values 0 and 1000 both return the message; 1 and 999 pass.
                        if (MaxRetries < 1 || MaxRetries > 999)
                        {
                            return "Max send attempts must be between 1 and 999";
                        }
                        break;

                    case "WaitBetweenRetries":
                        if (WaitBetweenRetries < 1 || WaitBetweenRetries > 999)
                        {
                            return "Retry sleep period must be between 1 and 999 minutes";
                        }
                        break;
                }

                // An empty string tells the binding the column is valid, which also covers every
                // property not named above.
                return string.Empty;
            }
        }

        public string Error
        {
            // Always empty, so only the per-property checks above report errors.
            get { return string.Empty; }
        }
    }
}

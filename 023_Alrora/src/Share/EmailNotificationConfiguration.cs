/*
 * Holds the SMTP settings for notification mail, serialized as a data contract, and raises a
 * property-change event on each real change so a bound view can follow edits. SendMessageAsync
 * reads these settings at call time. It fills in missing recipients and a missing sender from the
 * configured defaults, picks credentials by authentication mode, sends through a new SmtpClient,
 * and disposes the client and password afterwards. The stored Password is decrypted through a
 * lazily resolved IDecryption service, and only in Basic mode. Validation through IDataErrorInfo
 * covers only Port.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Alrora.Core;
using System.Runtime.Serialization;
using System.Security;
using System.Threading.Tasks;

namespace Alrora.Share
{
    [DataContract]
    public class EmailNotificationConfiguration : NotifyBase, IDataErrorInfo
    {
        /// <summary>
        /// Both ',' and ';' split AdministratorEmails, so "a,b;c" gives three entries.
        /// </summary>
        private static readonly char[] separator = new[] { ',', ';' };

        [DataMember]
        public int Port
        {
            get => _port;

            set
            {
                if (_port != value)
                {
                    _port = value;
                    RaisePropertyChanged(nameof(Port));
                }
            }
        }

        [DataMember]
        public string FromAddress
        {
            get => _fromAddress;

            set
            {
                if (_fromAddress != value)
                {
                    _fromAddress = value;
                    RaisePropertyChanged(nameof(FromAddress));
                }
            }
        }

        [DataMember, Encrypted]
        public string Password
        {
            get => _password;

            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged(nameof(Password));
                }
            }
        }

        [DataMember]
        public string Username
        {
            get => _username;

            set
            {
                if (_username != value)
                {
                    _username = value;
                    RaisePropertyChanged(nameof(Username));
                }
            }
        }

        [DataMember]
        public bool EnableSsl
        {
            get => _enableSsl;

            set
            {
                if (_enableSsl != value)
                {
                    _enableSsl = value;
                    RaisePropertyChanged(nameof(EnableSsl));
                }
            }
        }

        [DataMember]
        public SmtpAuthenticationMode AuthenticationMode
        {
            get => _authenticationMode;

            set
            {
                if (_authenticationMode != value)
                {
                    _authenticationMode = value;
                    RaisePropertyChanged(nameof(AuthenticationMode));
                }
            }
        }

        [DataMember]
        public string AdministratorEmails
        {
            get => _administratorEmails;

            set
            {
                if (_administratorEmails != value)
                {
                    _administratorEmails = value;
                    RaisePropertyChanged(nameof(AdministratorEmails));
                }
            }
        }

        [DataMember]
        public string SMTPServer
        {
            get => _serverSmtp;

            set
            {
                if (_serverSmtp != value)
                {
                    _serverSmtp = value;
                    RaisePropertyChanged(nameof(SMTPServer));
                }
            }
        }

        /// <summary>
        /// Defaults to 25, the standard SMTP port; the indexer rejects zero or negative values.
        /// </summary>
        private int _port = 25;
        /// <summary>
        /// Used as the sender when a message arrives with no From address or an empty one.
        /// </summary>
        private string _fromAddress = "Alrora@cynonex.com";
        private string _password;
        private string _username;

        //Whether or not to use SSL for the STARTTLS handshake. Recommended to leave this to true if possible.
        private bool _enableSsl;
        private SmtpAuthenticationMode _authenticationMode;

        // Administrator Emails
        private string _administratorEmails = "alroraadmin@cynonex.com";

        private string _serverSmtp;

        /// <summary>
        /// Resolved from ServiceProvider on the first Basic-mode send and reused for later sends on
        /// this instance.
        /// </summary>
        private IDecryption _decryption;

        /// <summary>
        /// Send an email.
        /// </summary>
        /// <param name="serializableMessage">The SerializatedMailMessage containing the email parameters.</param>
        /// <param name="timeoutInMilliseconds">Default is 30000ms (30 seconds)</param>
        /// <returns>Email that has been sent.</returns>
        public async Task<MailMessage> SendMessageAsync(SerializeableMailMessage serializableMessage, int timeoutInMilliseconds = 30000)
        {
            var message = serializableMessage.GetMailMessage();
            // With no recipients, every administrator entry is added to both the outgoing message
            // and the serializable copy, so the caller's object records who actually received the
            // mail. Empty entries from doubled or trailing separators are dropped, so "a;;b;"
            // yields two recipients.
            if (message.To.Count() == 0)
            {
                foreach (var adminEmail in AdministratorEmails.Split(separator, StringSplitOptions.RemoveEmptyEntries))
                {
                    message.To.Add(adminEmail);
                    serializableMessage.AddTo(new MailAddress(adminEmail));
                }
            }
            if (message.From == null || string.IsNullOrEmpty(message.From.Address))
                message.From = new MailAddress(FromAddress);

            // A username combined with mode None switches the stored mode to Basic. This writes
            // the property, so the change persists and raises PropertyChanged, and later sends go
            // straight to Basic.
            if (AuthenticationMode == SmtpAuthenticationMode.None && !string.IsNullOrWhiteSpace(Username))
            {
                AuthenticationMode = SmtpAuthenticationMode.Basic;
            }

            SmtpClient smtp = null;
            System.Security.SecureString password = null;
            try
            {
                // Client and password are created inside the try block so the finally block
                // disposes whichever exist, even if construction or sending throws.
                smtp = new SmtpClient(SMTPServer, Port);
                smtp.EnableSsl = EnableSsl;
                smtp.Timeout = timeoutInMilliseconds;

                // Ntlm sends as the current process identity; Username and Password are not used
                // in that mode.
                if (AuthenticationMode == SmtpAuthenticationMode.Ntlm)
                {
                    smtp.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else if (AuthenticationMode == SmtpAuthenticationMode.Basic)
                {
                    if (_decryption == null)
                    {
                        _decryption = ServiceProvider.GetInstance<IDecryption>();
                    }

                    // Password holds the stored form that IDecryption turns into a SecureString.
                    // It is decrypted again on each send and disposed in the finally block.
                    password = _decryption.DecryptToSecureString(Password);
                    smtp.Credentials = new NetworkCredential(Username, password);
                }

                await smtp.SendMailAsync(message);
            }
            finally
            {
                password?.Dispose();
                smtp?.Dispose();
            }

            // Attachment streams are closed only after a successful send; if SendMailAsync throws,
            // the exception leaves the method before this line.
            serializableMessage.OpenStreams?.ForEach(s => s.Close());

            return message;
        }

        /// <summary>
        /// Returns fixed text rather than a summary of errors; per-property checks go through the
        /// indexer.
        /// </summary>
        public string Error => "Should have used IDataErrorInfo.this [string ColumnName]";

        /// <summary>
        /// Returns null when the named property is valid or has no rule. Only Port has a rule, and
        /// it fails for 0 and -5 alike.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(Port):
                        if (Port <= 0)
                        {
                            return "Port cannot be 0 or less.";
                        }
                        break;
                }
                return null;
            }
        }

        public delegate void OnEmailSentDelegate(System.ComponentModel.AsyncCompletedEventArgs args);
    }
}

/*
 * Holds the editable metadata of a NuGet package so a view can bind to it. Each settable property
 * ignores a value equal to the current one; otherwise it stores the value and raises a change
 * notification under the property's name, so bound controls refresh only on real changes. The
 * properties marked DataMember form the serialized contract, while CredentialsVisibility, Files
 * and Keyword stay out of it. Setting PackageDestination also recomputes CredentialsVisibility,
 * which notifies only when the visibility actually flips.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using Alrora.Core;

namespace Alrora.Share {
    [DataContract]
    public class BindableNugetPackage : NotifyBase
    {
        private string _id;
        private string _version;
        private string _title;
        private string _authors;
        private string _owners;
        private string _projectUrl;
        private string _description;
        private string _summary;
        private string _releaseNotes;
        private string _tags;
        private string _copyright;
        /// <summary>
        /// Backs PackageDestination; the field and property names differ, so search by both when
        /// tracing it.
        /// </summary>
        private string _destination;
        private string _username;
        private string _password;
        private ObservableCollection<string> _files;
        /// <summary>
        /// Starts Collapsed to match the null destination that a newly constructed object has.
        /// </summary>
        private Visibility _credentialsVisibility = Visibility.Collapsed;
        [DataMember]
        public string Id
        {
            get { return _id; }
            set
            {
                // String == compares by value, so assigning the same text again raises no
                // notification; every setter in this class follows this pattern.
                if (_id == value)
                    return;
                _id = value;
                // The property name is passed as a literal, so renaming the property means
                // changing this string too, or listeners keyed by the name stop refreshing.
                RaisePropertyChanged("Id");
            }
        }

        [DataMember]
        public string Version
        {
            get { return _version; }
            set
            {
                if (_version == value)
                    return;
                _version = value;
                RaisePropertyChanged("Version");
            }
        }

        [DataMember]
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        [DataMember]
        public string Authors
        {
            get { return _authors; }
            set
            {
                if (_authors == value)
                    return;
                _authors = value;
                RaisePropertyChanged("Authors");
            }
        }

        [DataMember]
        public string Owners
        {
            get { return _owners; }
            set
            {
                if (_owners == value)
                    return;
                _owners = value;
                RaisePropertyChanged("Owners");
            }
        }

        [DataMember]
        public string ProjectUrl
        {
            get { return _projectUrl; }
            set
            {
                if (_projectUrl == value)
                    return;
                _projectUrl = value;
                RaisePropertyChanged("ProjectUrl");
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        [DataMember]
        public string Summary
        {
            get { return _summary; }
            set
            {
                if (_summary == value)
                    return;
                _summary = value;
                RaisePropertyChanged("Summary");
            }
        }

        [DataMember]
        public string ReleaseNotes
        {
            get { return _releaseNotes; }
            set
            {
                if (_releaseNotes == value)
                    return;
                _releaseNotes = value;
                RaisePropertyChanged("ReleaseNotes");
            }
        }

        [DataMember]
        public string Tags
        {
            get { return _tags; }
            set
            {
                if (_tags == value)
                    return;
                _tags = value;
                RaisePropertyChanged("Tags");
            }
        }

        [DataMember]
        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (_copyright == value)
                    return;
                _copyright = value;
                RaisePropertyChanged("Copyright");
            }
        }

        [DataMember]
        public string PackageDestination
        {
            get { return _destination; }
            set
            {
                if (_destination == value)
                    return;
                _destination = value;
                RaisePropertyChanged("PackageDestination");
                // The notification for PackageDestination is raised before this line runs, so a
                // handler for it still sees the old CredentialsVisibility. For example,
                // "\\server\share\out" gives Visible, while "C:\out" or null gives Collapsed. The
                // ignore-case comparison makes no difference for backslashes.
                CredentialsVisibility = _destination != null && _destination.StartsWith(@"\\", System.StringComparison.InvariantCultureIgnoreCase)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        [DataMember]
        public string Username
        {
            get { return _username; }
            set
            {
                if (_username == value)
                    return;
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

        /// <summary>
        /// A curious property that is encrypted on the client and stored on the server.
        /// </summary>
        [Encrypted]
        [DataMember]
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value)
                    return;
                // Password follows the same store-then-notify pattern as the other setters; the
                // Encrypted attribute above it does not change this setter.
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Collapsed unless the PackageDestination is a UNC path. If you need to package to a remote UNC path then we need a username and a password to log in with.
        /// </summary>
        public Visibility CredentialsVisibility
        {
            get { return _credentialsVisibility; }
            set
            {
                // Compares the old and new values so that moving from one UNC share to another,
                // which yields Visible both times, raises no notification.
                Visibility before = _credentialsVisibility;
                Visibility after = value;
                if (before == after)
                    return;
                _credentialsVisibility = value;
                RaisePropertyChanged("CredentialsVisibility");
            }
        }

        /// <summary>
        /// We don't send this to the server.
        /// </summary>
        public ObservableCollection<string> Files
        {
            // The collection is created on the first read and that same instance is returned
            // afterwards, so callers fill it in place; there is no setter. Because it is not a
            // DataMember, a deserialized instance also gets an empty collection on its first read.
            get { 
                return _files ?? (_files = new ObservableCollection<string>()); 
            }
        }

        /// <summary>
        /// Plain auto-property: it is neither serialized nor announced, so changing it does not
        /// refresh bindings.
        /// </summary>
        public string Keyword { get; set; }
    }
}

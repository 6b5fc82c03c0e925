/*
 * Wraps a NuGet IPackage for a WPF package list and for install or removal through the owning
 * NugetRepository. Most of what it shows is read from the package's Tags text: type, prerelease
 * state, required licenses, contained devices and a version range checked against the running
 * application's version. PackageType and IsVersionMatch compute once and cache, and the Package
 * setter does not reset those caches. RepoOperationCommand routes a button press to RepoOperation,
 * which uninstalls from a local repository and installs from any other, with CanRunRepoOperation
 * off while a call runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NuGet;
using System.Windows;
using System.Windows.Controls;
using Alrora.Share.Entity;
using Alrora.Core;

namespace Alrora.Share
{
    public class RepoPackage : NotifyBase
    {
        private readonly NugetRepository parentRepository;
        /// <summary>
        /// Read once per process from the entry assembly's version and used by IsVersionMatch as
        /// the running application's version.
        /// </summary>
        private readonly static Version currentVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
        private bool _IsInstalled;
        private IPackage _Package;
        /// <summary>
        /// NotSet means PackageType has not classified the package yet.
        /// </summary>
        private RepoPackageTypes packageType = RepoPackageTypes.NotSet;
        private bool _IsUpgrade;
        private bool _IsFiltered;
        private int _page;
        private bool _isOldVersion;
        /// <summary>
        /// Null until IsVersionMatch first computes a result.
        /// </summary>
        private bool? _versionMatch;

        /// <summary>
        /// Starts with the operation allowed, so the command is enabled as soon as the item exists.
        /// </summary>
        public RepoPackage(NugetRepository parentRepository)
        {
            this.parentRepository = parentRepository;
            CanRunRepoOperation = true;
        } // RepoPackage

        /// <summary>
        /// Comma-joined author list, or an empty string when no package is set; Owners follows the
        /// same rule.
        /// </summary>
        public string Authors
        {
            get
            {
                return Package != null ? Package.Authors.Stringify(",") : "";
            } // get
        } // Authors

        public string Owners
        {
            get
            {
                return Package != null ? Package.Owners.Stringify(",") : "";
            } // get
        } // Owners

        public NugetRepository ParentRepository
        {
            get
            {
                return parentRepository;
            } // get
        } // ParentRepository

        public bool IsInstalled
        { // IsInstalled
            get
            {
                return _IsInstalled;
            } // get
            set
            {
                if (_IsInstalled != value)
                {
                    _IsInstalled = value;
                    RaisePropertyChanged("IsInstalled");
                } // if
            } // set
        } // IsInstalled

        /// <summary>
        /// Besides its own name, the setter notifies Icon and Title so bound images and captions
        /// refresh. It leaves the cached package type and version match as they are.
        /// </summary>
        public IPackage Package
        {
            get
            {
                return _Package;
            } // get
            set
            {
                if (_Package != value)
                {
                    _Package = value;

                    RaisePropertyChanged("Package");
                    RaisePropertyChanged("Icon");
                    RaisePropertyChanged("Title");
                } // if
            } // set
        } // Package

        /// <summary>
        /// true if this package is a prerelease 
        /// </summary>
        public bool IsBeta
        {
            // Substring search, ignoring case: 'prerelease' anywhere in Tags makes this true,
            // including inside a longer word.
            get { return Package.Tags.IndexOf("prerelease", StringComparison.InvariantCultureIgnoreCase) >= 0; }
        }

        /// <summary>
        /// List of licenses the authors say are required on a alrora device to install this code snippet
        /// </summary>
        public List<string> RequiredLicenses
        {
            // Builds a new list on every read. After the marker, the text up to the next space is
            // split on '/', blank pieces are dropped and the rest trimmed, so a segment 'A/ B//C'
            // gives A, B and C. No marker, or no space after it, yields an empty list.
            get
            {
                List<string> licenses = new List<string>();
                int tIndex = Package.Tags.IndexOf("toLicensesTag=", 0, StringComparison.InvariantCultureIgnoreCase);
                if (tIndex >= 0)
                {
                    tIndex = tIndex + 9;
                    var tIndex2 = Package.Tags.IndexOf(" ", tIndex, StringComparison.InvariantCultureIgnoreCase);
                    if (tIndex2 > 0)
                    {
                        var tTagText = Package.Tags.Substring(tIndex, tIndex2 - tIndex);
                        licenses.AddRange(tTagText.Split('/').Where(p => !String.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
                    } // if
                } // if
                return licenses;
            } // get
        } // RequiredLicenses

        /// <summary>
        /// List of device package names this code snippet references 
        /// </summary>
        public List<string> ContainedDevices
        {
            // Parsed the same way as RequiredLicenses, but with its own marker.
            get
            {
                List<string> devices = new List<string>();
                int tIndex = Package.Tags.IndexOf("devicesTags=", 0, StringComparison.InvariantCultureIgnoreCase);
                if (tIndex >= 0)
                {
                    tIndex = tIndex + 7;
                    var tIndex2 = Package.Tags.IndexOf(" ", tIndex, StringComparison.InvariantCultureIgnoreCase);
                    if (tIndex2 > 0)
                    {
                        var tTagText = Package.Tags.Substring(tIndex, tIndex2 - tIndex);
                        devices.AddRange(tTagText.Split('/').Where(p => !String.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
                    } // if
                } // if
                // A package whose tags name no devices is treated as holding one device, named by
                // the package title.
                if (devices.Count == 0)
                    devices.Add(Package.Title);
                return devices;
            } // get
        } // ContainedDevices

        public bool IsUpgrade
        {
            get
            {
                return _IsUpgrade;
            } // get
            set
            {
                if (_IsUpgrade != value)
                {
                    _IsUpgrade = value;
                    RaisePropertyChanged("IsUpgrade");
                } // if
            } // set
        } // IsUpgrade

        public bool IsFiltered
        {
            get
            {
                return _IsFiltered;
            } // get
            set
            {
                if (_IsFiltered != value)
                {
                    _IsFiltered = value;
                    RaisePropertyChanged("IsFiltered");
                } // if
            } // set
        } // IsFiltered

        public int Page
        {
            get
            {
                return _page;
            } // get
            set
            {
                if (_page != value)
                {
                    _page = value;
                    RaisePropertyChanged("Page");
                } // if
            } // set
        } // Page

        public bool IsOldVersion
        {
            get
            {
                return _isOldVersion;
            } // get
            set
            {
                if(_isOldVersion != value)
                {
                    _isOldVersion = value;
                    RaisePropertyChanged("IsOldVersion");
                } // if
            } // set
        } // IsOldVersion

        /// <summary>
        /// Starts from a match and lets each version marker turn it off: a parsed appToVersion
        /// value above the running version, or a parsed appFromVersion value below it, gives false.
        /// A marker that is absent, has no following space or does not parse as a Version leaves
        /// the result unchanged. The result is stored in _versionMatch, so later reads skip the tag
        /// parsing; despite the nullable type, this getter only returns true or false.
        /// </summary>
        public bool? IsVersionMatch
        {
            get
            {
                if(!_versionMatch.HasValue)
                {
                    var match = true;

                    var tIndex = Package.Tags.IndexOf("appToVersion:", 0, StringComparison.InvariantCultureIgnoreCase);
                    if (tIndex >= 0)
                    {
                        tIndex = tIndex + 5;
                        var tIndex2 = Package.Tags.IndexOf(" ", tIndex, StringComparison.InvariantCultureIgnoreCase);
                        if (tIndex2 > 0)
                        {
                            var tTagText = Package.Tags.Substring(tIndex, tIndex2 - tIndex);
                            Version toVersion;
                            if (Version.TryParse(tTagText, out toVersion))
                                if(toVersion > currentVersion)
                                    match = false;
                        } // if
                    } // if

                    tIndex = Package.Tags.IndexOf("appFromVersion:", 0, StringComparison.InvariantCultureIgnoreCase);
                    if (tIndex >= 0)
                    {
                        tIndex = tIndex + 5;
                        var tIndex2 = Package.Tags.IndexOf(" ", tIndex, StringComparison.InvariantCultureIgnoreCase);
                        if (tIndex2 > 0)
                        {
                            var tTagText = Package.Tags.Substring(tIndex, tIndex2 - tIndex);
                            Version fromVersion;
                            if (Version.TryParse(tTagText, out fromVersion) && fromVersion < currentVersion)
                                match = false;
                        } // if
                    } // if

                    _versionMatch = match;
                } // if
                return _versionMatch;
            } // get
        } // IsVersionMatch

        /// <summary>
        /// Checks the trimmed, lower-cased tags against each type in turn (channel, device,
        /// messageviewer, codesnippet) and keeps the first hit. Order decides ties: tags 'device
        /// alrora codesnippet' give Device, because the bare word device at the start is tested
        /// before the codesnippet phrase. Tags with none of these become Unknown.
        /// </summary>
        public RepoPackageTypes PackageType
        {
            get
            {
                if (packageType == RepoPackageTypes.NotSet)
                {
                    // When Tags is null the getter returns Unknown without caching it, so a later
                    // read classifies again.
                    if (Package.Tags != null)
                    {
                        string tags = Package.Tags.Trim().ToLowerInvariant();
                        // A tag counts either as a "alrora <type>" phrase anywhere in the text
                        // or as a bare type word at the very start of the trimmed tags.
                        if(tags.Contains("alrora channel") || tags.StartsWith("channel"))
                        {
                            packageType = RepoPackageTypes.Channel;
                        } // if
                        else if(tags.Contains("alrora device") || tags.StartsWith("device"))
                        {
                            packageType = RepoPackageTypes.Device;
                        } // else if
                        else if(tags.Contains("alrora messageviewer") || tags.StartsWith("messageviewer"))
                        {
                            packageType = RepoPackageTypes.MessageViewer;
                        } // else if
                        else if(tags.Contains("alrora codesnippet") || tags.StartsWith("codesnippet"))
                        {
                            packageType = RepoPackageTypes.CodeSnippet;
                        } // else if
                        else
                            packageType = RepoPackageTypes.Unknown;
                    } // if
                    else
                        return RepoPackageTypes.Unknown;
                } // if
                return packageType;
            } // get
        } // PackageType

        /// <summary>
        /// A local repository always shows Delete, whatever IsUpgrade says; otherwise the caption
        /// is Upgrade or Install.
        /// </summary>
        public string ButtonText
        {
            get
            {
                if(ParentRepository.IsLocal)
                    return "Delete";

                if(IsUpgrade)
                    return "Upgrade";

                return "Install";
            } // get
        } // ButtonText

        /// <summary>
        /// Builds a new bitmap on every read. BeginInit and EndInit bracket the stream assignment
        /// so the image is set up once with its source in place; the stream is the embedded image
        /// resource chosen by PackageType, and Unknown or NotSet set no stream.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Icon
        {
            get
            {
                var icon = new System.Windows.Media.Imaging.BitmapImage();
                icon.BeginInit();
                switch (PackageType)
                {
                    case RepoPackageTypes.Channel:
                        icon.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Share.Images.network-switch.png");
                        break;
                    case RepoPackageTypes.Device:
                        icon.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Share.Images.device.png");
                        break;
                    case RepoPackageTypes.MessageViewer:
                        icon.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Share.Images.monitor.png");
                        break;
                    case RepoPackageTypes.CodeSnippet:
                        icon.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Alrora.Share.Images.black_code_file.png");
                        break;
                    default:
                        break;
                } // switch
                icon.EndInit();
                return icon;
            } // get
        } // Icon

        /// <summary>
        /// Reads the packageType field, not the property, so it shows NotSet until PackageType has
        /// been read once.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}, {1}", Package, packageType);
        } // ToString

        public System.Windows.Input.ICommand RepoOperationCommand
        {
            // Created on first read and reused, so every binding sees the same command instance.
            get { return repoOperationCommand ?? (repoOperationCommand = new RelayCommand(RepoOperation, CanExecuteRepoOperation)); }
        }

        public bool CanRunRepoOperation { get; set; }

        /// <summary>
        /// Clears CanRunRepoOperation while the call runs so CanExecuteRepoOperation reports false.
        /// A local repository gets the package uninstalled; any other gets it installed. Any
        /// exception is shown to the user in a message dialog with its message rather than
        /// rethrown, and the finally block re-enables the operation whether the call succeeded or
        /// not.
        /// </summary>
        private void RepoOperation()
        {
            try
            {
                CanRunRepoOperation = false;
                if (ParentRepository.IsLocal)
                {
                    ParentRepository.NugetOperations.UninstallPackage(this);
                }
                else
                {
                    ParentRepository.NugetOperations.InstallPackage(this);
                }
            }
            catch (Exception ex)
            {
                MessageDialog.Show(String.Format("An error occurred running an operation \nDetails - {0}", ex.Message), "Repository Operation", true, default(MessageDialogStyle), false);
            }
            finally
            {
                CanRunRepoOperation = true;
            }
        }

        /// <summary>
        /// Overload taking the command parameter, which it ignores.
        /// </summary>
        private void RepoOperation(object p)
        {
            RepoOperation();
        }

        /// <summary>
        /// Enabled exactly when CanRunRepoOperation is true.
        /// </summary>
        private bool CanExecuteRepoOperation(object p)
        {
            return CanRunRepoOperation;
        }

        #region Inner classes

        #region RepoOperationCommand Handler
        private Alrora.Core.RelayCommand repoOperationCommand;
        #endregion // RepoOperationCommand Handler
        #endregion Inner classes
    } // RepoPackage
} // Alrora

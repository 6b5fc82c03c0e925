/*
 * Describes one assembly or resource file as a change-notifying data-contract entity: its
 * identity, version strings, file metadata, compressed contents and links to devices and plugins.
 * CreateFrom reads these values from a file on disk and can store the file's bytes through
 * SetFileBytes. Clone, Matches and CollidesWith copy or compare instances. AssemblyNameString is
 * the source for the lazily parsed AssemblyName, and the handler attached in the constructor keeps
 * Name and AssemblyVersion in step with it. Path is held on that cached AssemblyName as its
 * CodeBase, so it exists only while AssemblyNameString is set and the cache has not been cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Alrora.Core;
using Alrora.Share.Logger;
namespace Alrora.Share.Entity
{
	[Serializable]
	[DataContract(IsReference = true)]
	public partial class AssemblyFile : INotifyPropertyChanged, IAttachment {

        

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. Each persistent setter calls it only after
        /// its value has actually changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {

            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Persistent Properties
        /// <summary>
        /// Shared by all instances. It is used only by CreateFrom, to warn when the build time
        /// cannot be read.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(AssemblyFile));
        #region AssemblyFileKey

        /// <summary>
        /// Each persistent setter below stores the value and raises PropertyChanged only when the
        /// new value differs. Strings compare by content, but byte arrays and collections compare
        /// by reference, so assigning back the same array after editing it raises no notification.
        /// </summary>
        [DataMember]
        public System.Guid AssemblyFileKey {
            get { return this._assemblyFileKey; }
            set {
                if(value != this._assemblyFileKey) {
                    _assemblyFileKey = value;
                    OnPropertyChanged("AssemblyFileKey");
                }
            }
        }
        private System.Guid _assemblyFileKey;
        #endregion

        #region Name

        /// <summary>
        /// Also written by the AssemblyNameString handler and by the AssemblyName getter, so a
        /// value set by hand is replaced whenever the name string is parsed.
        /// </summary>
        [DataMember]
        public string Name {
            get { return this._name; }
            set {
                if(value != this._name) {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private string _name;
        #endregion

        #region AssemblyVersion

        /// <summary>
        /// Like Name, this is overwritten from the parsed name whenever that name carries a
        /// version. A value set by hand lasts only until the name string is parsed again.
        /// </summary>
        [DataMember]
        public string AssemblyVersion {
            get { return this._assemblyVersion; }
            set {
                if(value != this._assemblyVersion) {
                    _assemblyVersion = value;
                    OnPropertyChanged("AssemblyVersion");
                }
            }
        }
        private string _assemblyVersion;
        #endregion

        #region FileVersion

        [DataMember]
        public string FileVersion {
            get { return this._fileVersion; }
            set {
                if(value != this._fileVersion) {
                    _fileVersion = value;
                    OnPropertyChanged("FileVersion");
                }
            }
        }
        private string _fileVersion;
        #endregion

        #region AssemblyNameString

        [DataMember]
        public string AssemblyNameString {
            get { return this._assemblyNameString; }
            set {
                if(value != this._assemblyNameString) {
                    _assemblyNameString = value;
                    OnPropertyChanged("AssemblyNameString");
                }
            }
        }
        private string _assemblyNameString;
        #endregion
        #region BuildDateTime

        /// <summary>
        /// Nullable. CreateFrom leaves it null when reading the build time fails, and Matches,
        /// CollidesWith, LocalBuildDateTime and ToString each handle the null case.
        /// </summary>
        [DataMember]
        public System.DateTime? BuildDateTime {
            get { return this._buildDateTime; }
            set {
                if(value != this._buildDateTime) {
                    _buildDateTime = value;
                    OnPropertyChanged("BuildDateTime");
                }
            }
        }
        private System.DateTime? _buildDateTime;
        #endregion

        #region IsDevice

        [DataMember]
        public bool IsDevice {
            get { return this._isDevice; }
            set {
                if(value != this._isDevice) {
                    _isDevice = value;
                    OnPropertyChanged("IsDevice");
                }
            }
        }
        private bool _isDevice;
        #endregion

        #region ProductName

        [DataMember]
        public string ProductName {
            get { return this._productName; }
            set {
                if(value != this._productName) {
                    _productName = value;
                    OnPropertyChanged("ProductName");
                }
            }
        }
        private string _productName;
        #endregion

        #region CompanyName

        [DataMember]
        public string CompanyName {
            get { return this._companyName; }
            set {
                if(value != this._companyName) {
                    _companyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }
        private string _companyName;
        #endregion

        #region Comments

        [DataMember]
        public string Comments {
            get { return this._comments; }
            set {
                if(value != this._comments) {
                    _comments = value;
                    OnPropertyChanged("Comments");
                }
            }
        }
        private string _comments;
        #endregion

        #region CompressionTypeCode

        [DataMember]
        public string CompressionTypeCode {
            get { return this._compressionTypeCode; }
            set {
                if(value != this._compressionTypeCode) {
                    _compressionTypeCode = value;
                    OnPropertyChanged("CompressionTypeCode");
                }
            }
        }
        private string _compressionTypeCode;
        #endregion

        #region CompressedFileBytes

        [DataMember]
        public byte[] CompressedFileBytes {
            get { return this._compressedFileBytes; }
            set {
                if(value != this._compressedFileBytes) {
                    _compressedFileBytes = value;
                    OnPropertyChanged("CompressedFileBytes");
                }
            }
        }
        private byte[] _compressedFileBytes;
        #endregion

        #region CompressedSize

        [DataMember]
        public int CompressedSize {
            get { return this._compressedSize; }
            set {
                if(value != this._compressedSize) {
                    _compressedSize = value;
                    OnPropertyChanged("CompressedSize");
                }
            }
        }
        private int _compressedSize;
        #endregion

        #region UncompressedSize

        [DataMember]
        public int UncompressedSize {
            get { return this._uncompressedSize; }
            set {
                if(value != this._uncompressedSize) {
                    _uncompressedSize = value;
                    OnPropertyChanged("UncompressedSize");
                }
            }
        }
        private int _uncompressedSize;
        #endregion

        #region Rowversion

        [DataMember]
        public byte[] Rowversion {
            get { return this._rowversion; }
            set {
                if(value != this._rowversion) {
                    _rowversion = value;
                    OnPropertyChanged("Rowversion");
                }
            }
        }
        private byte[] _rowversion;
        #endregion

        #region CreatedDateTime

        [DataMember]
        public System.DateTime CreatedDateTime {
            get { return this._createdDateTime; }
            set {
                if(value != this._createdDateTime) {
                    _createdDateTime = value;
                    OnPropertyChanged("CreatedDateTime");
                }
            }
        }
        private System.DateTime _createdDateTime;
        #endregion

        #region Complex Types

        [DataMember]
        public virtual CompressionTypeCode CompressionTypeCode1 {
            get { return this._compressionTypeCode1; }
            set {
                if(value != this._compressionTypeCode1) {
                    _compressionTypeCode1 = value;
                    OnPropertyChanged("CompressionTypeCode1");
                }
            }
        }
        private CompressionTypeCode _compressionTypeCode1;
        #endregion
        #endregion
        #region Navigation Properties

        #region Devices

        /// <summary>
        /// Adding or removing items raises the collection's own CollectionChanged, not this
        /// object's PropertyChanged. PropertyChanged fires here only when the whole collection is
        /// replaced.
        /// </summary>
        [DataMember]
        public virtual ObservableCollection<Device> Devices {
            get { return this._devices; }
            set {
                if(value != this._devices) {
                    _devices = value;
                    OnPropertyChanged("Devices");
                }
            }
        }
        /// <summary>
        /// Instances built with new start with empty navigation collections rather than null.
        /// </summary>
        private ObservableCollection<Device> _devices = new ObservableCollection<Device>();

        #region Plugins

        [DataMember]
        public virtual ObservableCollection<Plugin> Plugins {
            get { return this._plugins; }
            set {
                if(value != this._plugins) {
                    _plugins = value;
                    OnPropertyChanged("Plugins");
                }
            }
        }
        private ObservableCollection<Plugin> _plugins = new ObservableCollection<Plugin>();
        #endregion
        #endregion
        #endregion
        #region Error

        /// <summary>
        /// Not marked as a data member, so data-contract serialization skips it, and its setter
        /// raises no PropertyChanged.
        /// </summary>
        public string Error { get; set; }
        #endregion
        /// <summary>
        /// The handler is attached here, so it runs for instances made with new, including object
        /// initializers, where assigning AssemblyNameString immediately rewrites Name and
        /// AssemblyVersion. DataContractSerializer runs neither constructors nor field
        /// initializers, so instances it creates lack this handler.
        /// </summary>
        public AssemblyFile() {
            PropertyChanged += (s, e) => {
                // Re-derives Name and AssemblyVersion whenever AssemblyNameString changes. The
                // cached m_AssemblyName is cleared first, so these values come from the new string.
                if (e.PropertyName == "AssemblyNameString") { 
                    m_AssemblyName = null;
                    // A null string leaves Name and AssemblyVersion at their previous values. An
                    // unparsable string makes the AssemblyName constructor throw out of the
                    // AssemblyNameString setter, after the new string has already been stored.
                    if (AssemblyName == null) return;
                    // The getter has just assigned these same values, so the repeated assignments
                    // raise no further notifications.
                    Name = AssemblyName.Name;
                    if (AssemblyName.Version != null) AssemblyVersion = AssemblyName.Version.ToString();
                }
            };
        }
        
        /// <summary>
        /// Name and AssemblyVersion come from the name string through the constructor's handler.
        /// The bytes passed in are uncompressed and go to SetFileBytes.
        /// </summary>
        public AssemblyFile(string assemblyNameString, byte[] uncompressedFileBytes)
            : this() {
            AssemblyNameString = assemblyNameString;
            SetFileBytes(uncompressedFileBytes);
        }

        #region AssemblyName

        public AssemblyName AssemblyName {
            get {
                if (m_AssemblyName == null)
                {
                    if (AssemblyNameString == null) return null;
                    m_AssemblyName = new AssemblyName(AssemblyNameString);
                    Name = m_AssemblyName.Name;
                    if (m_AssemblyName.Version != null) AssemblyVersion = m_AssemblyName.Version.ToString();
                }
                return m_AssemblyName;
            }
        }
        private AssemblyName m_AssemblyName;
        #endregion

        #region Methods

        /// <summary>
        /// AssemblyName.GetAssemblyName needs a valid managed image, so a file that is not an
        /// assembly makes this throw. In the initializer, assigning AssemblyNameString fires the
        /// handler, and the AssemblyVersion assignment that follows sets that property again, using
        /// an empty string when the name has no version. Path must come after AssemblyNameString,
        /// because its setter stores CodeBase on the parsed name and is ignored while that is null.
        /// Path also fills FileName.
        /// </summary>
        public static AssemblyFile CreateFrom(string pathToAssembly, bool includeFileBytes) {

            var pluginAssemblyName = AssemblyName.GetAssemblyName(pathToAssembly);
            var fvi = FileVersionInfo.GetVersionInfo(pathToAssembly);
            var result = new AssemblyFile
            {
                Name = pluginAssemblyName.Name,
                AssemblyFileKey = Guid.NewGuid(),
                AssemblyNameString = pluginAssemblyName.ToString(),
                AssemblyVersion = pluginAssemblyName.Version != null ? pluginAssemblyName.Version.ToString() : string.Empty,
                FileVersion = fvi.FileVersion ?? string.Empty,
                CompanyName = fvi.CompanyName,
                ProductName = fvi.ProductName,
                Comments = fvi.Comments,
                Path = pathToAssembly,
                CreatedDateTime = File.GetCreationTimeUtc(pathToAssembly)
            };

            // A failure here only loses the build time: it is logged as a warning and
            // BuildDateTime stays null.
            try
            {
                result.BuildDateTime = pathToAssembly.GetBuildDateTime();
            }
            catch (Exception ex)
            {
                Logger.WarnFormat("{0} when fetching BuildDateTime: {1}", result.Name, ex.GetExceptionChain());
            }

            // Reads the whole file into memory before handing it to SetFileBytes. When
            // includeFileBytes is false, no bytes are stored and the size fields keep their
            // default of zero.
            if (includeFileBytes) result.SetFileBytes(File.ReadAllBytes(pathToAssembly));
            return result;
        }

        /// <summary>
        /// Reports a collision when two entries differ in either version string or in build time
        /// beyond a whole-hour shift. Names are not compared, and rhs must not be null. Build times
        /// are compared only when both are present.
        /// </summary>
        public bool CollidesWith(AssemblyFile rhs) {
            if (this.AssemblyVersion != rhs.AssemblyVersion) return true;
            if (this.FileVersion != rhs.FileVersion) return true;
            if (BuildDateTime != null && rhs.BuildDateTime != null) {
                // Build times must agree in minute, second and millisecond, so they may differ
                // only by whole hours. Example: 10:15:30.250 and 13:15:30.250 pass this check,
                // while 10:15:30.250 against 10:16:30.250 collides.
                if (BuildDateTime.Value.Millisecond != rhs.BuildDateTime.Value.Millisecond
                    || BuildDateTime.Value.Second != rhs.BuildDateTime.Value.Second
                    || BuildDateTime.Value.Minute != rhs.BuildDateTime.Value.Minute)
                    return true;

                // A shift of more than 23 hours collides. A gap of exactly 24 hours gives
                // TotalHours 24, which is over 23, so it counts as a different build. A 3-hour
                // shift does not.
                var span = BuildDateTime.Value - rhs.BuildDateTime.Value;
                if (Math.Abs(span.TotalHours) > 23)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies only the persistent scalar values. Rowversion, Devices, Plugins, Path and the
        /// data members declared further down, such as FileName and PluginKey, are not copied. The
        /// clone also shares this instance's CompressedFileBytes array. Because AssemblyNameString
        /// is assigned after Name and AssemblyVersion, the handler may replace those two with
        /// values parsed from the name string.
        /// </summary>
        public AssemblyFile Clone() {
            var result = new AssemblyFile {
                AssemblyFileKey = this.AssemblyFileKey,
                Name = this.Name,
                AssemblyVersion = this.AssemblyVersion,
                FileVersion = this.FileVersion,
                AssemblyNameString = this.AssemblyNameString,
                BuildDateTime = this.BuildDateTime,
                IsDevice = this.IsDevice,
                ProductName = this.ProductName,
                CompanyName = this.CompanyName,
                Comments = this.Comments,
                CompressionTypeCode = this.CompressionTypeCode,
                CompressedFileBytes = this.CompressedFileBytes,
                CompressedSize = this.CompressedSize,
                UncompressedSize = this.UncompressedSize,
                CreatedDateTime = this.CreatedDateTime,
            };
            return result;
        }

        /// <summary>
        /// Stricter than CollidesWith: it requires equal full name strings, equal file versions and
        /// identical build times. Two missing build times count as equal, and a null rhs gives
        /// false.
        /// </summary>
        public bool Matches(AssemblyFile rhs) {
            if (rhs == null) return false;
            if (this.AssemblyNameString != rhs.AssemblyNameString) return false;
            if (this.FileVersion != rhs.FileVersion) return false;
            var thisBuildDateTime = this.BuildDateTime;
            var rhsBuildDateTime = rhs.BuildDateTime;
            if (thisBuildDateTime.HasValue != rhsBuildDateTime.HasValue) return false;
            if (thisBuildDateTime.HasValue == false) return true;
            return thisBuildDateTime.Value == rhsBuildDateTime.Value;
        }
        #endregion

        [DataMember]
        public string ServiceReferenceUrl { get; set; }

        [DataMember]
        public bool ReplaceOtherVersions { get; set; }

        public bool IsResource { get { return AssemblyNameString != null && AssemblyNameString.IndexOf(',') < 0; } }

        /// <summary>
        /// Only the full name of the given AssemblyName is kept, not the object, so the rebuilt
        /// cache has no CodeBase and Path then reads as null. assemblyName.Version must be
        /// non-null, or this throws.
        /// </summary>
        public void Update(AssemblyName assemblyName) {
			var assemblyNameString = assemblyName.FullName;
			AssemblyNameString = assemblyNameString;
			AssemblyVersion = assemblyName.Version.ToString();
			// The change handler above already reparsed the new string. Resetting the cache here
			// makes the next read of AssemblyName parse it again.
			m_AssemblyName = null;
			// Announces the change under AssemblyName, a property that otherwise raises no
			// notification of its own.
			OnPropertyChanged("AssemblyName");
        }

        /// <summary>
        /// Delegates to AttachmentHelpers, which works on this object through IAttachment.
        /// </summary>
        public byte[] GetFileBytes() {
            return AttachmentHelpers.GetFileBytes(this);
        }

        public void SetFileBytes(byte[] uncompressedData) {
            AttachmentHelpers.SetFileBytes(this, uncompressedData, false);
        }

        #region AssemblyName.CodeBase properties
        /// <summary>
        /// Null when there is no name string or when the parsed name has no version.
        /// </summary>
        public Version Version { get { return AssemblyName != null ? AssemblyName.Version : null; } }

        /// <summary>
        /// Unlike IsSelected and IsExpanded below, it raises PropertyChanged on change. None of the
        /// three is a data member.
        /// </summary>
        public bool Include {
            get { return m_Include; }
            set { 
                if (m_Include != value) {
                    m_Include = value;
                    OnPropertyChanged("Include");
                }
            }
        }
        private bool m_Include;

        public bool IsSelected { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Stored only as the CodeBase of the cached AssemblyName, not in a field of its own. It
        /// reads null without a name string and is lost when the cache is cleared.
        /// </summary>
        public string Path {
            get {
                return AssemblyName != null ? AssemblyName.CodeBase : null;
            }
            set {
                // Without a name string the assignment is silently ignored, and FileName is not
                // updated either.
                if (AssemblyName != null && AssemblyName.CodeBase != value) {
                    AssemblyName.CodeBase = value;
                    OnPropertyChanged("Path");
                    // System.IO.Path is written out in full because this property is also named
                    // Path. Example: a value ending in "\bin\Foo.dll" gives FileName "Foo.dll".
                    FileName = System.IO.Path.GetFileName(value);
                }
            }
        }

        #endregion
        
        [DataMember]
        public bool IsGac { get; set; }

        [DataMember]
        public bool IsTransient { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string PluginClassName { get; set; }

        [DataMember]
        public Guid? PluginKey { get; set; }

        /// <summary>
        /// Converts with DateTime.ToLocalTime, which treats an Unspecified kind as UTC and leaves a
        /// Local kind unchanged.
        /// </summary>
        public DateTime? LocalBuildDateTime {
            get {
                var x = BuildDateTime;
                if (x == null) return null;
                return x.Value.ToLocalTime();
            }
        }
        /// <summary>
        /// Returns the last segment of PluginClassName when it has dots, the whole name when it has
        /// no dot or ends with "DataMap", and AssemblyVersion when it is empty. Example:
        /// "A.B.Reader" gives "Reader", while "A.B.OrderDataMap" is returned whole.
        /// </summary>
        public string VersionOrSource {
            get {
                if (!string.IsNullOrEmpty(PluginClassName)) {
                    var index = PluginClassName.LastIndexOf('.');
                    if (index >= 0) {
                        return PluginClassName.EndsWith("DataMap")
                            ? PluginClassName
                            : PluginClassName.Substring(index + 1);
                    }
                    else return PluginClassName;
                }
                return AssemblyVersion;
            }
        }

        /// <summary>
        /// A null BuildDateTime formats as an empty string at the end.
        /// </summary>
        public override string ToString() {
            return string.Format("{0} version {1}, File version {2}, {3}", Name, AssemblyVersion, FileVersion, BuildDateTime);
        }

    }
}

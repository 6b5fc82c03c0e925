/*
 * Holds one NuGet package source with its connection settings and change notification, and loads
 * and categorizes that source's packages for display. Populate asks a NuGetHelper for the source's
 * packages and compares them with an already loaded local repository. It then swaps the results
 * into the Packages collection on the dispatcher thread and refreshes the four
 * NugetRepositoryCategory views. The IEditableObject members snapshot the editable settings so an
 * edit can be rolled back or flagged dirty. The collections and categories are created lazily and
 * cached, so Dispatcher and the static local key should be set before they are first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.License;
using NuGet;
using System.Windows.Threading;
using System.Collections.Specialized;


namespace Alrora.Share.Entity
{
	[Serializable]
	[DataContract(IsReference = true)]
	public class NugetRepository : INotifyPropertyChanged, IEditableObject
	{
		#region INotifyPropertyChanged event and handler

		/// <summary>
		/// Event triggers when Property has been changed in the entity
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Triggers the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">
		/// Name of a property that was changed.
		/// e.g. <code>"FirstName"</code>, <code>"LastName"</code> etc.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Current event handler.
			PropertyChangedEventHandler handler = PropertyChanged;

			// Check if there are any subscribers.
			if (handler != null)
			{
				// Trigger the PropertyChanged event.
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		/// <summary>
		/// Shared by every instance; IsLocal compares each repository's key against this field, so
		/// whatever value it holds decides which repository counts as local.
		/// </summary>
		public static Guid LocalRepoKey = Guid.Empty;

		#region Main Properties

		/// <summary>
		/// Each setter below raises PropertyChanged only when the new value differs, so assigning
		/// the same value again produces no notification.
		/// </summary>
		private Guid _nugetRepositoryKey;

		/// <summary>
		/// When <c>NugetRepositoryKey</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public Guid NugetRepositoryKey
		{
			get { return _nugetRepositoryKey; }
			set
			{
				if (value != _nugetRepositoryKey)
				{
					_nugetRepositoryKey = value;
					OnPropertyChanged("NugetRepositoryKey");
				}
			}
		}

		private string _name;

		/// <summary>
		/// When <c>Name</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public string Name
		{
			get { return _name; }
			set
			{
				if (value != _name)
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		private string _uri;

		/// <summary>
		/// When <c>Uri</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public string Uri
		{
			get { return _uri; }
			set
			{
				if (value != _uri)
				{
					_uri = value;
					OnPropertyChanged("Uri");
				}
			}
		}

		private string _user;

		/// <summary>
		/// When <c>User</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public string User
		{
			get { return _user; }
			set
			{
				if (value != _user)
				{
					_user = value;
					OnPropertyChanged("User");
				}
			}
		}

		private string _password;

		/// <summary>
		/// When <c>Password</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public string Password
		{
			get { return _password; }
			set
			{
				if (value != _password)
				{
					_password = value;
					OnPropertyChanged("Password");
				}
			}
		}

		private bool _useIntegratedSecurity;

		/// <summary>
		/// When <c>UseIntegratedSecurity</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public bool UseIntegratedSecurity
		{
			get { return _useIntegratedSecurity; }
			set
			{
				if (value != _useIntegratedSecurity)
				{
					_useIntegratedSecurity = value;
					OnPropertyChanged("UseIntegratedSecurity");
				}
			}
		}

		private bool _isDisabled;

		/// <summary>
		/// When <c>IsDisabled</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public bool IsDisabled
		{
			get { return _isDisabled; }
			set
			{
				if (value != _isDisabled)
				{
					_isDisabled = value;
					OnPropertyChanged("IsDisabled");
				}
			}
		}

		private DateTime _createdDateTime;

		/// <summary>
		/// When <c>CreatedDateTime</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public DateTime CreatedDateTime
		{
			get { return _createdDateTime; }
			set
			{
				if (value != _createdDateTime)
				{
					_createdDateTime = value;
					OnPropertyChanged("CreatedDateTime");
				}
			}
		}

		private DateTime _modifiedDateTime;

		/// <summary>
		/// When <c>ModifiedDateTime</c> changed it will trigger
		/// the <c>PropertyChanged</c> event.
		/// </summary>
		[DataMember]
		public DateTime ModifiedDateTime
		{
			get { return _modifiedDateTime; }
			set
			{
				if (value != _modifiedDateTime)
				{
					_modifiedDateTime = value;
					OnPropertyChanged("ModifiedDateTime");
				}
			}
		}

		#endregion

		/// <summary>
		/// Computed on every read and never raises PropertyChanged itself, so bindings are not told
		/// when the key or LocalRepoKey changes.
		/// </summary>
		public bool IsLocal
		{
			get { return NugetRepositoryKey == LocalRepoKey; }
		}

		#region Enitity Cloning Methods (IEditableObject)

		/// <summary>
		/// Snapshot taken by BeginEdit; null when no edit is in progress.
		/// </summary>
		private NugetRepository m_OriginalRepository;


		/// <summary>
		/// Copies only the five user-editable settings; the key, IsDisabled and both timestamps
		/// stay untouched. Because it goes through the setters, each changed field raises
		/// PropertyChanged.
		/// </summary>
		public void UpdateFrom(NugetRepository nugetRepository)
		{
			Name = nugetRepository.Name;
			Uri = nugetRepository.Uri;
			User = nugetRepository.User;
			Password = nugetRepository.Password;
			UseIntegratedSecurity = nugetRepository.UseIntegratedSecurity;
		}


		public void BeginEdit()
		{
			// The snapshot is a fresh instance, so later edits to this object cannot alter it.
			m_OriginalRepository = new NugetRepository();
			m_OriginalRepository.UpdateFrom(this);
		}


		/// <summary>
		/// Reset the entity object to its original state.
		/// </summary>
		public void CancelEdit()
		{
			// Update the entity to the original state
			if (m_OriginalRepository != null)
				UpdateFrom(m_OriginalRepository);

			// Cleared even when nothing was restored, so a second CancelEdit does nothing.
			m_OriginalRepository = null;
		}


		/// <summary>
		/// Ends the edit and marks the entity as dirty
		/// when any of the edited values differ from the original state.
		/// </summary>
		public void EndEdit()
		{
			// Without a prior BeginEdit there is nothing to compare, and IsDirty is left as it
			// was.
			if (m_OriginalRepository != null)
			{
				if (m_OriginalRepository.Name != Name ||
				    m_OriginalRepository.Uri != Uri ||
				    m_OriginalRepository.User != User ||
				    m_OriginalRepository.Password != Password ||
				    m_OriginalRepository.UseIntegratedSecurity != UseIntegratedSecurity)
				{
					// Only ever set here, never cleared, so an edit that changes a field and a
					// later edit that reverts it both leave the entity dirty.
					IsDirty = true;
				}
			}

			m_OriginalRepository = null;
		}

		#endregion

		/// <summary>
		/// Plain flags with no change notification; callers set and reset them.
		/// </summary>
		public bool IsNew { get; set; }
		public bool IsDirty { get; set; }

		/// <summary>The plug-in list of the connection this repository belongs to.</summary>
		public SafeObservable<Plugin> Plugins { get; set; }

		public override string ToString()
		{
			return string.Format("{0} ({1})",Name,Uri);
		}

		#region Helper properties and functions

		/// <summary>
		/// Assigned from outside; Dispatcher is captured by the collections below when they are
		/// first created.
		/// </summary>
		public INugetOperations NugetOperations { get; set; }
		public Dispatcher Dispatcher { get; set; }

		private bool m_IsLoading;

		public bool IsLoading
		{
			get { return m_IsLoading; }
			set
			{
				if (m_IsLoading != value)
				{
					m_IsLoading = value;
					OnPropertyChanged("IsLoading");
				}
			}
		}

		private bool m_ShowAllVersions;

		public bool ShowAllVersions
		{
			get { return m_ShowAllVersions; }
			set
			{
				if (m_ShowAllVersions != value)
				{
					m_ShowAllVersions = value;
					OnPropertyChanged("ShowAllVersions");
					// Changing the flag re-runs every category's package filter, which also
					// creates any category not yet built.
					RefreshFilter();
				}
			}
		}

		public void RefreshFilter()
		{
			// Reading each property creates its category on first use.
			Devices.RefreshPackages();
			Channels.RefreshPackages();
			Viewers.RefreshPackages();
			Snippets.RefreshPackages();
		}

		private string m_LoadError;

		public string LoadError
		{
			get { return m_LoadError; }
			set
			{
				if (m_LoadError != value)
				{
					m_LoadError = value;
					OnPropertyChanged("LoadError");
				}
			}
		}

		private SafeObservable<RepoPackage> m_Packages;

		public SafeObservable<RepoPackage> Packages
		{
			get
			{
				if (m_Packages == null)
				{
					// The collection keeps the Dispatcher value present at first access; setting
					// Dispatcher later does not affect it.
					m_Packages = new SafeObservable<RepoPackage>(Dispatcher);
					m_Packages.CollectionChanged += PackagesCollectionChanged;
				}
				return m_Packages;
			}
		}

		void PackagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Recomputed on every collection change from a snapshot list of the current packages.
			var packages = Packages.ToList();
			// Keeps one entry per package Id, then counts them; in the local repository, entries
			// of type Local are excluded. For example, a remote repository listing A 1.0, A 2.0
			// and B 1.0 gives a count of 2.
			PackageCount = packages.Distinct(a=>a.Package.Id).Count(a => !IsLocal || (a.PackageType != RepoPackageTypes.Local)  );
		}

		private int m_PackageCount;

		public int PackageCount
		{
			get { return m_PackageCount; }
			set
			{
				if (m_PackageCount != value)
				{
					m_PackageCount = value;
					OnPropertyChanged("PackageCount");
				}
			}
		}

		private NugetRepositoryCategory m_Devices;

		public NugetRepositoryCategory Devices
		{
			// Each category receives this repository, its package type and the license info read
			// at the moment the category is first created.
			get { return m_Devices ?? (m_Devices = new NugetRepositoryCategory(this, RepoPackageTypes.Device,LicenseInfo)); }
		}

		private NugetRepositoryCategory m_Channels;

		public NugetRepositoryCategory Channels
		{
			get { return m_Channels ?? (m_Channels = new NugetRepositoryCategory(this, RepoPackageTypes.Channel, LicenseInfo)); }
		}

		private NugetRepositoryCategory m_Viewers;

		public NugetRepositoryCategory Viewers
		{
			get { return m_Viewers ?? (m_Viewers = new NugetRepositoryCategory(this, RepoPackageTypes.MessageViewer, LicenseInfo)); }
		}


		private NugetRepositoryCategory m_Snippets;

		public NugetRepositoryCategory Snippets
		{
			get { return m_Snippets ?? (m_Snippets = new NugetRepositoryCategory(this, RepoPackageTypes.CodeSnippet, LicenseInfo)); }
		}

		private LicenseInfo m_LicenseInfo;

		private LicenseInfo LicenseInfo
		{
			// Resolved through the service provider; if that yields null, nothing is cached and
			// the lookup is retried on the next read.
			get { return m_LicenseInfo ?? (m_LicenseInfo = ServiceProvider.GetInstance<ILicenseInfoProvider>()?.LicenseInfo); }
		}

		public List<RepoPackage> Populate(Dispatcher dispatcher, NugetRepository localRepository)
		{
			try
			{
				// Populate blocks on dispatcher calls, so it is meant to run off the dispatcher
				// thread while IsLoading tells the UI a load is underway.
				IsLoading = true;
				var helper = new NuGetHelper(this);

				var repoPackages = new List<RepoPackage>();

				foreach (var item in helper.ListAllPackages())
				{
					// Everything listed by the local repository is installed by definition.
					if (IsLocal)
					{
						repoPackages.Add(new RepoPackage(this)
						{
							Package = item,
							IsInstalled = true
						});
					}
					else
					{
						RepoPackage foundLocalPackage = null;
						// localRepository.Packages belongs to the dispatcher thread, so the lookup
						// is marshalled there, and Wait blocks until foundLocalPackage is filled.
						dispatcher.BeginInvoke(new Action(
							               () => { foundLocalPackage = localRepository.Packages.FirstOrDefault(a => a.Package.Id == item.Id); })
						               ).Wait();

						// An upgrade needs an installed copy with a lower version and a local type
						// other than Channel. For example, local 1.0 and remote 1.2 give IsUpgrade
						// true and IsInstalled false.
						bool isUpgrade = foundLocalPackage != null &&
						                 foundLocalPackage.Package.Version < item.Version &&
						                 foundLocalPackage.PackageType != RepoPackageTypes.Channel;


						repoPackages.Add(new RepoPackage(this)
						{
							Package = item,
							IsInstalled = foundLocalPackage != null && foundLocalPackage.Package.Version == item.Version,
							IsUpgrade = isUpgrade
						});
					}
				}

				foreach (var repoPackage in repoPackages)
				{
					// A package is an old version when a non-beta entry with the same Id has a
					// higher version and its IsVersionMatch is true. For example, with 1.0 and a
					// matching 2.0, only 1.0 is flagged.
					repoPackage.IsOldVersion = repoPackages.Any(a => a.IsBeta == false
					                                                 && a.Package.Id == repoPackage.Package.Id
					                                                 && a.Package.Version > repoPackage.Package.Version
					                                                 && a.IsVersionMatch != null && a.IsVersionMatch.Value);
				}

				// Replacing the contents and refreshing the filters happen together on the
				// dispatcher thread, so the categories never filter a half-filled list.
				dispatcher.BeginInvoke(new Action(() =>
				{
					Packages.Clear();
					Packages.AddRange(repoPackages);
					RefreshFilter();
				})).Wait();

				// An empty LoadError signals the last load succeeded.
				IsLoading = false;
				LoadError = string.Empty;
				return repoPackages;
			}
			catch (Exception ex)
			{
				IsLoading = false;
				// On failure the old list is cleared rather than kept, the exception message is
				// exposed through LoadError, and the caller gets null instead of a list.
				dispatcher.BeginInvoke(new Action(() => Packages.Clear())).Wait();
				LoadError = ex.Message;
				return null;
			}
		}

		private SafeObservable<NugetRepositoryCategory> m_Categories;

		public SafeObservable<NugetRepositoryCategory> Categories
		{
			get
			{
				if (m_Categories == null)
				{
					// Decided once at first access and cached: the local repository gets no
					// Channels category, while remote ones list Channels first.
					if (IsLocal)
						m_Categories = new SafeObservable<NugetRepositoryCategory>(Dispatcher)
						               	{ 
						               		Devices,
                                            Viewers,
						               		Snippets
						               	};
					else
						m_Categories = new SafeObservable<NugetRepositoryCategory>(Dispatcher)
						               	{
											Channels,
						               		Devices,
											Viewers,
											Snippets
						               	};
				}

				return m_Categories;
			}
		}

		private NugetRepositoryCategory m_SelectedCategory;

		public NugetRepositoryCategory SelectedCategory
		{
			get { return m_SelectedCategory; }
			set
			{
				// Compared by reference; reselecting the same category raises nothing.
				if (m_SelectedCategory != value)
				{
				    m_SelectedCategory = value;
					OnPropertyChanged("SelectedCategory");
				}
			}
		}

		#endregion
	}
}

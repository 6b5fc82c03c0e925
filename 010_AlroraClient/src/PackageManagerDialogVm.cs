/*
 * Backs the package manager dialog with NuGet repositories taken from the server view model's
 * shared collection, including one local "Installed" repository. Installing goes through
 * InstallPackage: the NuGet helper puts the package into the local repository folder, then
 * InstallNugetDownload picks a type-specific step (channel import, plugin import, message viewer
 * copy, code snippet copy), and a false result rolls the NuGet install back. Uninstalling runs the
 * type-specific step first and removes the NuGet package only when that step returns true. After
 * either, the IsInstalled flags on matching packages in every repository are updated and every
 * repository filter is refreshed.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Microsoft.Win32;
using NuGet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Alrora.Client
{
	public class PackageManagerDialogVm : ViewModelBase, INugetOperations
	{
		/// <summary>
		/// The local repository, either found in Repos by IsLocal or created by the constructor. It
		/// receives cloned packages after installs and is passed to every Populate call so remote
		/// repositories can compare their packages against it.
		/// </summary>
		private NugetRepository m_LocalRepository;
		private NugetRepository m_SelectedRepo;
		/// <summary>
		/// Flipped between the two constants below by ShowAllVersions, so the text only matches the
		/// repository flags if every flip goes through that method.
		/// </summary>
		private string m_PackageVersionButtonText = DefaultPackageButtonText;
		private const string DefaultPackageButtonText = "Show All Package Versions";
		private const string HideVersionsPackageText = "Show Only Current Packages";
		private ICollectionView m_ReposView;
		/// <summary>
		/// Starts empty rather than null; the setter refreshes every repository filter whenever the
		/// value changes.
		/// </summary>
		private string m_SearchFilter = "";
		private RelayCommand m_InstallPackageFile;
		private RelayCommand m_ManageReposCommand;
		private RelayCommand m_ShowAllVersionsCommand;
		private readonly ServerVm m_ServerVm;
		/// <summary>
		/// True only during the bulk removal in VerifyLocalPackages, so UninstallDevice skips its
		/// per-package confirmation; the finally block there resets it.
		/// </summary>
		private bool m_SkipWarningDialogs;

		public static readonly string AlroraDefaultRepoUrl = "https://nuget1.vendor.example/nuget/";
		private static readonly Alrora.Core.ILogger Logger = LogManager.GetLogger("PackageManagerDialogVm");

		/// <summary>
		/// Steps run in this order: find or create the local repository, add a default remote one
		/// if no remote exists, select the first remote, wire every repository to this object,
		/// subscribe for later additions, then start population.
		/// </summary>
		public PackageManagerDialogVm(ServerVm serverVm)
		{
			m_ServerVm = serverVm;
			m_LocalRepository = Repos.FirstOrDefault(r => r.IsLocal);
			if (m_LocalRepository == null)
			{
				m_LocalRepository = new NugetRepository
				{
					Name = "Installed",
					Uri = "http://localhost",
					NugetRepositoryKey = NugetRepository.LocalRepoKey
				};
				Repos.Add(m_LocalRepository);
			}

			// Also true right after the local repository was just added to an empty collection.
			// Example: an empty Repos gets "Installed", All(IsLocal) is true, so the default
			// remote is added as well.
			if (Repos.All(r => r.IsLocal))
			{
				Repos.Add(new NugetRepository
				{
					Name = "Alrora",
					Uri = AlroraDefaultRepoUrl,
					NugetRepositoryKey = Guid.NewGuid(),
					IsNew = true
				});
				// The returned task is not awaited, so the constructor carries on while the save
				// runs.
				serverVm.SaveNugetReposAsync();
			}

			// Because the block above adds a remote repository whenever none exists, this always
			// finds one.
			SelectedRepo = Repos.FirstOrDefault(r => !r.IsLocal);
			Repos.ForEach(r =>
			{
				r.NugetOperations = this;
				r.Dispatcher = Dispatcher;

				// Both comparisons ignore case; either of these two fixed addresses is replaced by
				// AlroraDefaultRepoUrl.
				if (String.Compare(r.Uri, "http://alrora.vendor.example/Alrora/AlroraNuget/nuget/",
					StringComparison.OrdinalIgnoreCase) == 0 ||
					String.Compare(r.Uri, "http://nuget1.vendor.example/nuget/", StringComparison.OrdinalIgnoreCase) == 0)
				{
					r.Uri = AlroraDefaultRepoUrl;
				}
			});

			// Repositories added later, for example through the manage dialog, get the same
			// callbacks and dispatcher as the existing ones; removals need no handling.
			Repos.CollectionChanged += (o, e) =>
			{
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
				{
					foreach (NugetRepository rep in e.NewItems.Cast<NugetRepository>())
					{
						rep.NugetOperations = this;
						rep.Dispatcher = Dispatcher;
					}
				}
			};
			// Passing true fills the local repository before any remote one.
			PopulateRepos(true);
			// Runs right after population starts on a background task, so the category is selected
			// while packages may still be loading.
			Repos.ForEach(r => r.SelectedCategory = r.Channels);
		}

		/// <summary>
		/// Takes a snapshot of the remote repositories on the calling thread, then, in a background
		/// task, fills the local repository first (when asked) and the remotes in parallel, so each
		/// remote sees a filled local repository. An exception from any Populate call ends the task
		/// as faulted and is shown through the continuation.
		/// </summary>
		private void PopulateRepos(bool popLocal)
		{
			List<NugetRepository> remoteRepos = Repos.Where(r => !r.IsLocal).ToList();
			Task task = new Task(() =>
			{
				if (popLocal)
					LocalRepository.Populate(Dispatcher, LocalRepository);

				Parallel.ForEach(remoteRepos, r =>
				{
					// The flag goes through Dispatch so it changes on the UI thread, since the
					// populate itself runs on a worker thread.
					Dispatch(() => r.ShowAllVersions = false);
					r.Populate(Dispatcher, LocalRepository);
				});
			});

			// OnlyOnFaulted means this runs only on failure, when Exception is set; Flatten joins
			// the nested AggregateExceptions produced by Parallel.ForEach.
			task.ContinueWith(r =>
			{
				if (r.Exception != null)
				{
					DisplayErrorDialog(r.Exception.Flatten());
				}
			}, TaskContinuationOptions.OnlyOnFaulted);
			// The task was built cold with new Task, so it only runs once Start is called; the
			// continuation is attached before that.
			task.Start();
		}

		/// <summary>
		/// Collects device packages whose Id matches no loaded plugin assembly name, ignoring case.
		/// Example: local device packages "Foo" and "Bar" with one plugin assembly "foo" leaves
		/// only "Bar" missing. The prompt and removal run through Dispatch, so their exceptions are
		/// shown by the inner catch, not logged by the outer one.
		/// </summary>
		private void VerifyLocalPackages(List<RepoPackage> localPackages)
		{
			try
			{
				List<RepoPackage> missing = new List<RepoPackage>();
				foreach (RepoPackage localPkg in localPackages.Where(r => r.PackageType == RepoPackageTypes.Device).ToList())
				{
					// The negated All over "not equal" is true when any plugin matches, in which
					// case the package is kept.
					if (!m_ServerVm.Plugins.All(d => String.Compare(d.AssemblyName.Name, localPkg.Package.Id, StringComparison.OrdinalIgnoreCase) != 0))
						continue;

					missing.Add(localPkg);
				}

				// With at most one channel in the main window, every local channel package is
				// uninstalled without asking.
				if (m_ServerVm.MainWindowVm.Channels.Count() <= 1)
				{
					//clean up any stray channel installations
					localPackages.Where(r => r.PackageType == RepoPackageTypes.Channel)
							.ForEach(UninstallPackage);
				}

				if (missing.Count > 0)
				{
					Dispatch(() =>
						   {
							   bool? pkgRemove = Core.MessageDialog.ShowFormat("Package/Database Sync", false, MessageDialogStyle.YesNo,
								   "The following packages were not found in the database:\n\n{0}\n\nWould you like to remove these packages from the local nuget repository?",
								   missing.Select(m => m.Package.Id).ToList().Stringify("\n"));
							   if (pkgRemove != true)
								   return;

							   try
							   {
								   // Suppresses the per-device confirmation while several packages
								   // are removed in one pass.
								   m_SkipWarningDialogs = true;
								   Mouse.OverrideCursor = Cursors.Wait;
								   //uninstall channels first (no dependencies)
								   foreach (RepoPackage rp in missing.Where(m => m.PackageType == RepoPackageTypes.Channel))
									   UninstallPackage(rp);
								   //uninstall everything else
								   foreach (RepoPackage rp in missing.Where(m => m.PackageType != RepoPackageTypes.Channel))
									   UninstallPackage(rp);
							   }
							   catch (Exception ex)
							   {
								   DisplayErrorDialog(ex);
							   }
							   finally
							   {
								   m_SkipWarningDialogs = false;
								   Mouse.OverrideCursor = null;
							   }
						   });
				}
			}
			catch (Exception ex)
			{
				Logger.WarnFormat(5384, "Repository verification against the Alrora database failed: {0}",
					ex.GetExceptionChain());
			}
		}

		#region ViewModel

		/// <summary>
		/// Raises a change only when a different repository is assigned.
		/// </summary>
		public NugetRepository SelectedRepo
		{
			get { return m_SelectedRepo; }
			set
			{
				if (m_SelectedRepo != value)
				{
					m_SelectedRepo = value;
					RaisePropertyChanged("SelectedRepo");
				}
			}
		}

		public string PackageVersionButtonText
		{
			get { return m_PackageVersionButtonText; }
			set
			{
				if (m_PackageVersionButtonText != value)
				{
					m_PackageVersionButtonText = value;
					RaisePropertyChanged("PackageVersionButtonText");
				}
			}
		}
		#endregion

		#region Data

		/// <summary>
		/// The same collection the server view model owns, so entries added here are the ones
		/// SaveNugetReposAsync writes.
		/// </summary>
		public SafeObservable<NugetRepository> Repos
		{
			get { return m_ServerVm.NugetRepos; }
		}

		public ICollectionView ReposView
		{
			get
			{
				if (m_ReposView == null)
				{
					m_ReposView = new ListCollectionView(Repos);
					// Hides the local repository from the repository list; the view wraps the live
					// collection, so later additions appear too.
					m_ReposView.Filter = r => !((NugetRepository)r).IsLocal;
				}
				return m_ReposView;
			}
		}

		public NugetRepository LocalRepository
		{
			get { return m_LocalRepository; }
		}

		public string SearchFilter
		{
			get { return m_SearchFilter; }
			set
			{
				if (m_SearchFilter != value)
				{
					m_SearchFilter = value;
					RaisePropertyChanged("SearchFilter");
					Repos.ForEach(r => r.RefreshFilter());
				}
			}
		}

		#endregion

		#region Commands

		public ICommand InstallPackageFile
		{
			// Created once on first access; it can always execute.
			get { return m_InstallPackageFile ?? (m_InstallPackageFile = new RelayCommand(p => InstallLocalPackageFile(), p => true)); }
		}

		/// <summary>
		/// Opens the chosen file once to show a summary and work out its type; device packages
		/// install without the confirmation that other types need. InstallLocalPackageFromFile then
		/// reopens the same file. Read errors go to the generic exception dialog.
		/// </summary>
		private void InstallLocalPackageFile()
		{
			try
			{
				OpenFileDialog openFile = new OpenFileDialog
				{
					Filter = "Nuget Package File (*.nupkg)|*.nupkg",
					Multiselect = false
				};

				bool? result = openFile.ShowDialog();
				if (result != true)
					return;

				ZipPackage z = new ZipPackage(openFile.FileName);
				string pkgContent = String.Format("Id:\t\t{0}\nVersion:\t\t{1}\nTitle:\t\t{2}\nSummary:\t{3}", z.Id, z.Version, z.Title, z.Description);
				RepoPackage rp = new RepoPackage(m_LocalRepository) { Package = z };
				if (rp.PackageType != RepoPackageTypes.Device)
				{
					result = Core.MessageDialog.ShowFormat("Install Nuget Package", false, MessageDialogStyle.YesNo,
					 "Install package?\n\n{0}", pkgContent);
					if (result != true)
						return;
				}

				InstallLocalPackageFromFile(openFile.FileName, false);
			}
			catch (Exception ex)
			{
				Core.MessageDialog.ShowGenericExceptionDialog(ex);
			}
		}

		/// <summary>
		/// Replaces any installed package with the same Id, so the local repository keeps one
		/// version per Id. InstallPackage is async void, so this call returns at its first await
		/// and only exceptions raised before it reach the catch below.
		/// </summary>
		public void InstallLocalPackageFromFile(string file, bool deviceOnly = false)
		{
			try
			{
				ZipPackage zp = new ZipPackage(file);
				RepoPackage rp = new RepoPackage(m_LocalRepository) { Package = zp };
				if (deviceOnly && rp.PackageType != RepoPackageTypes.Device)
				{
					throw new Exception("Cannot load a non-device nuget package using this dialog. Please use the Nuget Dialog.");
				}
				NuGetHelper nh = new NuGetHelper(m_LocalRepository);
				// This Id comparison is case-sensitive, unlike the one InstallPackage uses.
				IPackage toRemove = nh.ListAllPackages().FirstOrDefault(p => p.Id == zp.Id);
				if (toRemove != null)
					nh.UnInstallPackage(toRemove);
				InstallPackage(rp);
			}
			catch (Exception ex)
			{
				Core.MessageDialog.ShowGenericExceptionDialog(ex);
			}
		}

		public ICommand ManageReposCommand
		{
			get { return m_ManageReposCommand ?? (m_ManageReposCommand = new RelayCommand(p => ShowManageRepoDialog(), p => true)); }
		}

		/// <summary>
		/// The repository dialog is modal and owned by the main window; only a true result
		/// repopulates, and only the remote repositories.
		/// </summary>
		private void ShowManageRepoDialog()
		{
			NugetRepoDialog wnd = new NugetRepoDialog(m_ServerVm)
			{
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};

			if (wnd.ShowDialog() == true)
			{
				PopulateRepos(false);
			}
		}

		public ICommand ShowAllVersionsCommand
		{
			get { return m_ShowAllVersionsCommand ?? (m_ShowAllVersionsCommand = new RelayCommand(p => ShowAllVersions(), p => true)); }
		}

		/// <summary>
		/// Each repository's flag is inverted on its own before the button text flips. Example:
		/// after population all flags are false and the text is the default, so one call sets them
		/// true and shows HideVersionsPackageText.
		/// </summary>
		private void ShowAllVersions()
		{
			foreach (NugetRepository r in Repos)
			{
				r.ShowAllVersions = !r.ShowAllVersions;
				r.RefreshFilter();
			}
			PackageVersionButtonText = (PackageVersionButtonText == DefaultPackageButtonText)
											? HideVersionsPackageText
											: DefaultPackageButtonText;
		}

		#endregion

		#region Private

		#region Install/Uninstall Packages

		/// <summary>
		/// The helper is built on the package's own repository as its source. Upgrades go through
		/// UpdatePackage; otherwise same-Id local packages are collected before install and removed
		/// afterwards. If the type-specific step returns false, the NuGet package is uninstalled
		/// and nothing else changes.
		/// </summary>
		public async void InstallPackage(RepoPackage rp)
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				NuGetHelper nh = new NuGetHelper(rp.ParentRepository);
				if (!Directory.Exists(NuGetHelper.LocalRepoPath))
				{
					Directory.CreateDirectory(NuGetHelper.LocalRepoPath);
					// The marker is written only when the folder is newly created.
					File.WriteAllText(Path.Combine(NuGetHelper.LocalRepoPath, "skipDelete.txt"),
						"This file prevents nuget from deleting this directory.");
				}

				List<RepoPackage> packagesToRemove = new List<RepoPackage>();
				if (rp.IsUpgrade)
				{
					nh.UpdatePackage(rp.Package);
				}
				else
				{
					//if there is another nupkg for this channel, get rid of it
					packagesToRemove.AddRange(LocalRepository.Packages.Where(p => String.Compare(p.Package.Id, rp.Package.Id, StringComparison.OrdinalIgnoreCase) == 0));
					nh.InstallPackage(rp.Package);
				}
				// Cleared before the type-specific step because that step can show modal dialogs.
				Mouse.OverrideCursor = null;
				bool result = await InstallNugetDownload(rp);
				if (!result)
				{
					nh.UnInstallPackage(rp.Package);
					return;
				}

				foreach (RepoPackage pkg in packagesToRemove)
				{
					// Errors from removing older copies are ignored so the repository and UI
					// updates below still run.
					try { nh.UnInstallPackage(pkg.Package); }
					catch { }
				}

				//update local nuget repository
				RepoPackage clonedPkg = new RepoPackage(LocalRepository) { Package = rp.Package };
				// Duplicates are judged by Title, not by Id or version.
				if (!LocalRepository.Packages.Any(p => p.Package.Title == clonedPkg.Package.Title))
					LocalRepository.Packages.Add(clonedPkg);

				//update repository rows in the ui
				rp.IsInstalled = true;
				foreach (NugetRepository rep in m_ServerVm.NugetRepos)
				{
					// GetFullName includes the version, so only rows for the same version in each
					// repository are marked installed.
					foreach (RepoPackage p in rep.Packages.Where(p => p.Package.GetFullName() == rp.Package.GetFullName()))
					{
						p.IsInstalled = true;
					}
				}
				Repos.ForEach(r => r.RefreshFilter());
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Unknown package types return false, which makes InstallPackage roll back the NuGet
		/// install; exceptions are shown and also give false.
		/// </summary>
		private async Task<bool> InstallNugetDownload(RepoPackage rp)
		{
			try
			{
				switch (rp.PackageType)
				{
					case RepoPackageTypes.Channel:
						return InstallChannel(rp);

					case RepoPackageTypes.Device:
						return await InstallDeviceAsync(rp);

					case RepoPackageTypes.MessageViewer:
						return InstallMessageViewer(rp);
					case RepoPackageTypes.CodeSnippet:
						return InstallCodeSnippet(rp);
				}
				return false;
			}
			catch (Exception ex)
			{
				Core.MessageDialog.Show($"Package install failed: {ex.Message}",
					"Install Failed", true, MessageDialogStyle.Ok, false);
				return false;
			}
		}

		/// <summary>
		/// Stops with the NuGet package in place when the type-specific step returns false. If the
		/// NuGet removal throws, the dialog is shown and the package stays in its repository list
		/// and UI flags.
		/// </summary>
		public void UninstallPackage(RepoPackage rp)
		{
			NuGetHelper nh = new NuGetHelper(rp.ParentRepository);
			bool result = UninstallNugetDownload(rp);
			if (!result)
				return;

			try
			{
				nh.UnInstallPackage(rp.Package);
			}
			catch (Exception ex)
			{
				Core.MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok,
					"Package uninstall failed: {0}.\n\nEnsure that all other packages dependent on this one are removed before removing this package.", ex.GetExceptionChain());
				return;
			}
			// Only the package's own repository list loses the entry; rows in other repositories
			// are updated through IsInstalled below.
			rp.ParentRepository.Packages.Remove(rp);

			//update repository rows in the ui
			rp.IsInstalled = false;
			foreach (NugetRepository rep in m_ServerVm.NugetRepos)
			{
				foreach (RepoPackage p in rep.Packages.Where(p => p.Package.GetFullName() == rp.Package.GetFullName()))
				{
					p.IsInstalled = false;
				}
			}
			Repos.ForEach(r => r.RefreshFilter());
		}

		/// <summary>
		/// Same dispatch as install; an unknown type or an exception returns false, which stops
		/// UninstallPackage before the NuGet removal.
		/// </summary>
		private bool UninstallNugetDownload(RepoPackage rp)
		{
			try
			{
				switch (rp.PackageType)
				{
					case RepoPackageTypes.Channel:
						return UninstallChannel();

					case RepoPackageTypes.Device:
						return UninstallDevice(rp);

					case RepoPackageTypes.MessageViewer:
						return UninstallMessageViewer(rp);
					case RepoPackageTypes.CodeSnippet:
						return UninstallCodeSnippet(rp);
				}
				return false;
			}
			catch (Exception ex)
			{
				Core.MessageDialog.Show($"Package uninstall failed: {ex.Message}",
					"Uninstall Failed", true, MessageDialogStyle.Ok, false);
				return false;
			}
		}

		/// <summary>
		/// The import folder is the extracted "Id.Version" folder plus the path of the package's
		/// first file; an empty package makes First throw, which InstallNugetDownload turns into
		/// false. When parsing fails the dialog is never shown, DialogResult stays null and the
		/// result is false.
		/// </summary>
		private bool InstallChannel(RepoPackage rp)
		{
			string releaseFolder = Path.Combine(NuGetHelper.LocalRepoPath, $"{rp.Package.Id}.{rp.Package.Version}", rp.Package.GetFiles().First().Path);
			ImportDialog importWnd = new ImportDialog(releaseFolder, m_ServerVm, ImportTargetTypes.Tab, true)
			{
				Owner = GetOwner<PackageManagerDialog>()
			};

			if (importWnd.ParseSuccess)
				importWnd.ShowDialog();

			if (importWnd.DialogResult != true)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Channels need no extra step, so the NuGet removal always goes ahead.
		/// </summary>
		private bool UninstallChannel()
		{
			return true;
		}

		/// <summary>
		/// Maps every package file to its path in the extracted folder; success means at least one
		/// new plugin was imported.
		/// </summary>
		private async Task<bool> InstallDeviceAsync(RepoPackage rp)
		{
			string deviceDir = Path.Combine(NuGetHelper.LocalRepoPath, $"{rp.Package.Id}.{rp.Package.Version}");
			List<string> files = rp.Package.GetFiles().Select(fn => Path.Combine(deviceDir, fn.Path)).ToList();
			var newPlugins = await m_ServerVm.ImportPluginsAsync(files);
			return newPlugins.Any();
		}

		/// <summary>
		/// Plugins are not deleted: each loaded plugin whose assembly name string matches a
		/// definition found by scanning the package files is hidden through the server proxy and
		/// marked disabled. Returns true even when nothing matched.
		/// </summary>
		private bool UninstallDevice(RepoPackage rp)
		{
			PluginScannerResult scan;
			if (!m_SkipWarningDialogs)
			{
				bool? answer = Core.MessageDialog.ShowFormat("Remove Device?", false, MessageDialogStyle.YesNo,
			"Uninstalling {0} will cause any channels using this device to stop functioning. The Client and server will need to be restarted for changes to take effect. Continue?", rp.Package.Title);
				if (answer != true)
					return false;
			}
			IEnumerable<IPackageFile> files = rp.Package.GetFiles();
			string nugetDir = Path.Combine(NuGetHelper.LocalRepoPath, $"{rp.Package.Id}.{rp.Package.Version}");
			scan = PluginScanner.GetPlugins(files.Select(name => Path.Combine(nugetDir, name.Path)).ToList(), false, true, false, false);

			foreach (var dd in m_ServerVm.Plugins.ToList())
			{
				if (scan.Definitions.Any(d => d.AssemblyNameString == dd.AssemblyNameString))
				{
					m_ServerVm.Proxy.ChangePluginVisibility(dd.PluginKey, false);
					dd.IsDisabled = true;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies each package file into MessageViewers under the root directory, keeping its
		/// relative path and creating subfolders. An existing target is renamed rather than
		/// overwritten, then a restart prompt is shown.
		/// </summary>
		private bool InstallMessageViewer(RepoPackage rp)
		{
			string nugetDir = Path.Combine(NuGetHelper.LocalRepoPath,
					$"{rp.Package.Id}.{rp.Package.Version}");

			string viewerDir = Path.Combine(AssemblyResolver.RootDirectory, "MessageViewers");
			if (!Directory.Exists(viewerDir))
			{
				Directory.CreateDirectory(viewerDir);
			}

			foreach (IPackageFile file in rp.Package.GetFiles())
			{
				string src = Path.Combine(nugetDir, file.Path);
				string dst = Path.Combine(viewerDir, file.Path);
				Directory.CreateDirectory(Path.GetDirectoryName(dst));
				if (File.Exists(dst))
				{
					// A random name keeps repeated installs from colliding with an earlier .old
					// file.
					string oldFile = Path.Combine(viewerDir, $"{Path.GetRandomFileName()}.old");
					File.Move(dst, oldFile);
				}
				File.Copy(src, dst);
			}
			Core.MessageDialog.Show("Please restart the client application to pickup new message viewers.",
				"Restart", false, MessageDialogStyle.Ok, true);
			return true;
		}

		/// <summary>
		/// Files are renamed to random .old names rather than deleted; creating a missing folder
		/// only means the loop finds nothing to rename.
		/// </summary>
		private bool UninstallMessageViewer(RepoPackage rp)
		{
			string viewerDir = Path.Combine(AssemblyResolver.RootDirectory, "MessageViewers");
			if (!Directory.Exists(viewerDir))
			{
				Directory.CreateDirectory(viewerDir);
			}

			foreach (IPackageFile file in rp.Package.GetFiles())
			{
				string dst = Path.Combine(viewerDir, file.Path);
				if (File.Exists(dst))
				{
					string oldFile = Path.Combine(viewerDir, $"{Path.GetRandomFileName()}.old");
					File.Move(dst, oldFile);
				}
			}
			Core.MessageDialog.Show("Please restart the client application to refresh the message viewers.",
				"Restart", false, MessageDialogStyle.Ok, true);
			return true;
		}

		/// <summary>
		/// Chooses the CSharp folder when the tags contain "[csharp]" in any case, otherwise VB;
		/// for example tags "Snippet [CSharp]" go to CSharp. Null tags throw, which
		/// InstallNugetDownload reports as a failure. Files are copied with overwrite on.
		/// </summary>
		private bool InstallCodeSnippet(RepoPackage rp)
		{
			string nugetDir = Path.Combine(NuGetHelper.LocalRepoPath, $"{rp.Package.Id}.{rp.Package.Version}");

			string snippetDir = Path.Combine(AssemblyResolver.RootDirectory, "CodeSnippets");
			if (!Directory.Exists(snippetDir))
			{
				Directory.CreateDirectory(snippetDir);
			}

			string lanugageDir = Path.Combine(snippetDir, "CSharp");
			if (!rp.Package.Tags.ToLowerInvariant().Contains("[csharp]"))
			{
				lanugageDir = Path.Combine(snippetDir, "VB");
			}

			if (!Directory.Exists(lanugageDir))
			{
				Directory.CreateDirectory(lanugageDir);
			}

			foreach (IPackageFile file in rp.Package.GetFiles())
			{
				string src = Path.Combine(nugetDir, file.Path);
				string dst = Path.Combine(lanugageDir, file.Path);
				File.Copy(src, dst, true);
			}
			return true;
		}

		/// <summary>
		/// Picks the language folder from the tags, lowercased and searched for "csharp", then
		/// deletes each package file from it; File.Delete does nothing for a file that is already
		/// gone.
		/// </summary>
		private bool UninstallCodeSnippet(RepoPackage rp)
		{
			string snippetDir = Path.Combine(AssemblyResolver.RootDirectory, "CodeSnippets");
			if (!Directory.Exists(snippetDir))
			{
				Directory.CreateDirectory(snippetDir);
			}

			string languageDir = Path.Combine(snippetDir, "CSharp");
			if (!rp.Package.Tags.ToLowerInvariant().Contains("csharp"))
			{
				languageDir = Path.Combine(snippetDir, "VB");
			}

			if (!Directory.Exists(languageDir))
			{
				Directory.CreateDirectory(languageDir);
			}

			foreach (IPackageFile file in rp.Package.GetFiles())
			{
				File.Delete(Path.Combine(languageDir, file.Path));
			}
			return true;
		}

		#endregion

		#endregion
	}
}

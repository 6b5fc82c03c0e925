using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Client
{
	/// <summary>
	/// The channel load after connecting, the plug-in import, the credentials command of the
	/// credentials panel and the trial flags.
	/// </summary>
	public partial class ServerVm : ViewModelBase
	{
		/// <summary>
		/// Loads what the screens show once connected: the licence (which drives the trial and
		/// edition checks), the device plug-ins, NuGet repositories, repositories and application
		/// servers, then the groups with their statistics and the channels of the selected group.
		/// </summary>
		private async Task LoadChannelsInternalAsync()
		{
			LoadingText = $"Loading licence of {ServerEntity.Name}...";
			LicenseInfo = await Proxy.GetLicenseInfoAsync();

			LoadingText = "Loading devices...";
			await SyncPluginsAsync();
			await SyncNugetReposAsync();

			LoadingText = "Loading repositories and application servers...";
			await SyncRepositoriesAsync();
			await SyncApplicationServersAsync();

			LoadingText = "Loading groups...";
			await LoadStatsForStartup();

			if (SelectedGroup != null)
				await LoadGroupChannelsAsync(SelectedGroup);
		}

		/// <summary>
		/// Imports the device plug-ins of the given assembly files into the server: the files are
		/// scanned, their assemblies sent, and the server's plug-in list is synchronised. Returns
		/// the plug-ins the server imported.
		/// </summary>
		public async Task<IList<Plugin>> ImportPluginsAsync(List<string> files)
		{
			var scan = PluginScanner.GetPlugins(files, true);
			foreach (var error in scan.Errors)
				Logger.WarnFormat("Plug-in import: {0}", error);
			if (!scan.AssemblyFiles.Any())
				return new List<Plugin>();

			var plugins = await Proxy.ImportPluginsAsync(scan.AssemblyFiles);
			await SyncPluginsAsync();
			return plugins;
		}

		/// <summary>
		/// Connects again with the user and password entered in the credentials panel.
		/// </summary>
		public ICommand SubmitCredentialsCommand
		{
			get
			{
				return m_SubmitCredentialsCommand ?? (m_SubmitCredentialsCommand = new RelayCommand(async p =>
					{
						WaitOnSecurityCredentials = false;
						await LoadChannelsAsync();
					}, p => WaitOnSecurityCredentials));
			}
		}

		/// <summary>
		/// Whether the server runs on a trial licence.
		/// </summary>
		public bool IsTrial
		{
			get { return LicenseInfo != null && LicenseInfo.IsTrial(); }
		}

		/// <summary>
		/// The trial bar (days remaining, upgrade) is shown for a trial licence.
		/// </summary>
		public bool IsTrialBarVisible
		{
			get { return IsTrial; }
		}
	}
}

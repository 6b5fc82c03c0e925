namespace Alrora.Client
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using Alrora.Core;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using Alrora.Share.Logger;

    /// <summary>
    /// View model of the import dialogs. For a channel import it reads the channels of an exported
    /// file into a group / tab / channel tree the user checks, and imports the checked channels
    /// into the target tab on the server. For a device import it shows the channels (of a file, or
    /// the server's own) holding a device of the plug-in being imported, and copies the
    /// configuration of the device the user marks into the importing device.
    /// </summary>
    public class ImportDialogVm : ViewModelBase
    {
        private static readonly ILogger Logger = LogManager.GetLogger("ImportDialogVm");

        private readonly string m_FileName;
        private readonly ImportType m_ImportType;
        private readonly ImportTargetTypes m_TargetType;
        private readonly bool m_ImportAllAsNew;
        private readonly bool m_IsFromFile;
        private string m_Password = string.Empty;
        private bool m_ShowAllNoneLinks;
        private ChannelVm m_SelectedChannel;
        private ICollectionView m_GroupsView;

        public ImportDialogVm(string filename, ServerVm serverVm, ImportType importType, ImportTargetTypes targetType, bool importAllAsNew = false)
        {
            Server = serverVm;
            m_FileName = filename;
            m_ImportType = importType;
            m_TargetType = targetType;
            m_ImportAllAsNew = importAllAsNew;
            m_IsFromFile = true;
            Groups = new List<GroupVm>();
            CustomDevices = new List<Plugin>();
            try
            {
                if (ImportFile.IsEncrypted(filename))
                {
                    var passwordDialog = new InputPasswordDialog { Owner = Application.Current.MainWindow };
                    if (passwordDialog.ShowDialog() != true)
                        return;
                    m_Password = passwordDialog.Password;
                }

                string errors;
                var channels = ImportFile.ReadChannels(filename, m_Password, Server.Plugins.ToList(), out errors);
                if (!string.IsNullOrWhiteSpace(errors))
                    MessageDialog.ShowFormat("Import Warnings", false, MessageDialogStyle.Ok, "{0}", errors);
                if (!channels.Any())
                    throw new Exception(string.Format("No channels were found in {0}.", filename));

                BuildTree(channels);
                ParseSuccess = true;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(0, "Failed to read {0}: {1}", filename, ex.GetExceptionChain());
                DisplayErrorDialog(ex);
            }
        }

        public ImportDialogVm(ServerVm serverVm, ImportType importType, ImportTargetTypes targetType)
        {
            Server = serverVm;
            m_ImportType = importType;
            m_TargetType = targetType;
            Groups = Server.Groups.Where(g => !g.GroupEntity.IsAllGroup).ToList();
            CustomDevices = new List<Plugin>();
            ParseSuccess = true;
        }

        #region Properties

        public ServerVm Server { get; private set; }

        public List<GroupVm> Groups { get; private set; }

        public ICollectionView GroupsView
        {
            get { return m_GroupsView ?? (m_GroupsView = CollectionViewSource.GetDefaultView(Groups)); }
        }

        /// <summary>
        /// The user plug-ins the checked channels need; they are imported with the channels.
        /// </summary>
        public List<Plugin> CustomDevices { get; private set; }

        public bool ParseSuccess { get; private set; }

        public bool IsSettingDependencies { get; private set; }

        public bool ShowAllNoneLinks
        {
            get { return m_ShowAllNoneLinks; }
            set { if (m_ShowAllNoneLinks != value) { m_ShowAllNoneLinks = value; RaisePropertyChanged("ShowAllNoneLinks"); } }
        }

        public ChannelVm SelectedChannel
        {
            get { return m_SelectedChannel; }
            set { if (m_SelectedChannel != value) { m_SelectedChannel = value; RaisePropertyChanged("SelectedChannel"); } }
        }

        #endregion

        /// <summary>
        /// The channels the dialog shows: those of the file, or (device import without a file)
        /// those of the server holding a device of the importing plug-in.
        /// </summary>
        public IEnumerable<ChannelVm> GetChannels()
        {
            if (m_IsFromFile)
                return Groups.SelectMany(g => g.Tabs).SelectMany(t => t.Channels);
            return Groups.SelectMany(g => g.Tabs).SelectMany(t => t.ImportableChannels);
        }

        /// <summary>
        /// Checks the user plug-ins the checked channels use.
        /// </summary>
        public void AutoSetDependencies()
        {
            try
            {
                IsSettingDependencies = true;
                var needed = GetChannels().Where(c => c.IsChecked)
                    .SelectMany(c => c.ChannelEntity.Devices)
                    .Where(d => d.Plugin != null && d.Plugin.IsUserPlugin)
                    .Select(d => d.Plugin.AssemblyNameString)
                    .ToList();
                CustomDevices.ForEach(p => p.IsChecked = needed.Contains(p.AssemblyNameString));
            }
            finally
            {
                IsSettingDependencies = false;
            }
        }

        /// <summary>
        /// Called when the dialog closes: a confirmed channel import imports the checked channels
        /// into the selected tab; a confirmed device import copies the marked configuration.
        /// </summary>
        public async void Closing(bool? dialogResult)
        {
            if (dialogResult != true || !ParseSuccess)
                return;
            try
            {
                if (m_ImportType == ImportType.Device)
                    ImportDeviceConfiguration();
                else
                    await ImportChannels(Server.SelectedGroup == null ? null : Server.SelectedGroup.SelectedTab);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Imports the checked channels (with their devices' plug-ins, attachments and assemblies)
        /// through the server and shows them on the target tab. With the System target each
        /// channel goes to the tab it was exported from when the server has it.
        /// </summary>
        public async Task ImportChannels(TabVm targetTab, bool minimizeProgress = false)
        {
            var checkedChannels = GetChannels().Where(c => c.IsChecked).ToList();
            if (!checkedChannels.Any())
                return;

            var progressBar = Server.MainWindowVm.ProgressBars.AddWithReturn(WPFHelpers.CreateIndeterminateProgressBar());
            try
            {
                var tabsByChannel = new Dictionary<Guid, TabVm>();
                foreach (var channelVm in checkedChannels)
                {
                    var tab = targetTab;
                    if (m_TargetType == ImportTargetTypes.System)
                    {
                        tab = Server.Groups.Where(g => g.GroupEntity.Name == channelVm.ChannelEntity.GroupName)
                                  .SelectMany(g => g.Tabs).FirstOrDefault(t => t.TabEntity.Name == channelVm.ChannelEntity.TabName) ?? targetTab;
                    }
                    if (tab == null)
                        throw new Exception("There is no tab to import the channels into.");

                    channelVm.ChannelEntity.ChannelGroupKey = tab.TabEntity.ChannelGroupKey;
                    tabsByChannel[channelVm.ChannelEntity.ChannelKey] = tab;
                }

                var imported = await ImportExport.ImportChannels(m_FileName, m_Password, checkedChannels.Select(c => c.ChannelEntity).ToList(),
                    Server.Plugins.ToList(), Server.Proxy, true, !m_ImportAllAsNew, m_ImportAllAsNew);

                foreach (var channel in imported)
                {
                    TabVm tab;
                    if (!tabsByChannel.TryGetValue(channel.ChannelKey, out tab))
                        tab = Server.Groups.SelectMany(g => g.Tabs).FirstOrDefault(t => t.TabEntity.ChannelGroupKey == channel.ChannelGroupKey) ?? targetTab;
                    if (tab == null || tab.Channels.Any(c => c.ChannelEntity.ChannelKey == channel.ChannelKey))
                        continue;
                    tab.Channels.Add(Server.WrapChannel(channel, tab));
                }
            }
            finally
            {
                Server.MainWindowVm.ProgressBars.Remove(progressBar);
            }
        }

        private void ImportDeviceConfiguration()
        {
            var target = Server.ImportingDevice;
            if (target == null)
                return;
            var source = GetChannels().SelectMany(c => c.Devices).FirstOrDefault(d => d.IsSelectedForImport && d != target);
            if (source == null)
                return;

            target.DeviceEntity.Configuration = source.DeviceEntity.Configuration;
            target.ResetDevice();
            // Re-selecting the device reloads its screen from the imported configuration.
            target.Channel.SelectedDevice = target;
        }

        /// <summary>
        /// Wraps the file's channels in group and tab view models named after the group and tab
        /// each channel was exported from; every channel starts checked.
        /// </summary>
        private void BuildTree(List<Channel> channels)
        {
            foreach (var byGroup in channels.GroupBy(c => string.IsNullOrWhiteSpace(c.GroupName) ? "Imported" : c.GroupName))
            {
                var groupEntity = new ChannelGroup { ChannelGroupKey = Guid.NewGuid(), Name = byGroup.Key, IsNew = true };
                var groupVm = new GroupVm(groupEntity, Server) { IsChecked = true };
                foreach (var byTab in byGroup.GroupBy(c => string.IsNullOrWhiteSpace(c.TabName) ? "Imported" : c.TabName))
                {
                    var tabVm = groupVm.WrapAndAddTab(new ChannelGroup
                    {
                        ChannelGroupKey = Guid.NewGuid(),
                        Name = byTab.Key,
                        ParentKey = groupEntity.ChannelGroupKey,
                        IsNew = true
                    });
                    tabVm.IsChecked = true;
                    foreach (var channel in byTab)
                    {
                        var channelVm = Server.WrapChannel(channel, tabVm);
                        channelVm.IsChecked = true;
                        tabVm.Channels.Add(channelVm);
                    }
                }
                Groups.Add(groupVm);
            }

            foreach (var plugin in channels.SelectMany(c => c.Devices).Where(d => d.Plugin != null && d.Plugin.IsUserPlugin)
                                           .Select(d => d.Plugin).GroupBy(p => p.AssemblyNameString).Select(g => g.First()))
            {
                plugin.IsChecked = true;
                CustomDevices.Add(plugin);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Ionic.Zip;
using NLog;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Timer = System.Timers.Timer;
using System.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using Alrora.Share.Statistics;
using Alrora.Client.Properties;

namespace Alrora.Client
{
    public partial class ServerVm : ViewModelBase
    {
        public async Task MergeNugetRepositoriesAsync(List<NugetRepository> repos)
        {
            DispatchAsync(() =>
            {
                foreach (var repo in repos)
                {
                    var match = NugetRepos.FirstOrDefault(r => r.NugetRepositoryKey == repo.NugetRepositoryKey);
                    if (match != null)
                    {
                        match.UpdateFrom(repo);
                    }
                    else
                    {
                        NugetRepos.Add(repo);
                    }
                }

                // Drops every local feed whose key is missing from the incoming list, so after the
                // merge the collection mirrors the server by NugetRepositoryKey.
                NugetRepos.Remove(NugetRepos.Except(repos, (n1, n2) => n1.NugetRepositoryKey == n2.NugetRepositoryKey).ToList());
            });
        }

        public async Task MergeRepositoriesAsync(List<Repository> repositories)
        {
            DispatchAsync(() =>
            {
                foreach (var qDb in repositories)
                {
                    var qCache = Repositories.FirstOrDefault(q => q.RepositoryKey == qDb.RepositoryKey);
                    if (qCache != null)
                    {
                        if (qCache.IsDirty)
                        {
                            qCache.UpdateFromReadOnly(qDb);
                            continue;
                        }

                        qCache.UpdateFrom(qDb);
                        qCache.IsDirty = false;
                    }
                    else
                    {
                        Repositories.Add(qDb);
                    }
                }

                // Repositories the server no longer reports are removed, except ones still marked
                // new (not yet saved) and file repositories, which are kept even when absent from
                // the incoming list.
                Repositories.Remove(Repositories.Except(repositories, (q1, q2) => q1.RepositoryKey == q2.RepositoryKey).Where(q => !q.IsNew && q.RepositoryType != RepositoryType.External).ToList());
            });
        }

        public async Task MergeAppServersAsync(EnterpriseOperationalStatus opStatus)
        {
            DispatchAsync(() =>
            {
                var addedNewCluster = false;
                foreach (var appServer in opStatus.ApplicationServers)
                {
                    var existing = ApplicationServers.FirstOrDefault(a => a.ApplicationServerKey == appServer.ApplicationServerKey);
                    if (existing == null)
                    {
                        ApplicationServers.Add(appServer);
                        addedNewCluster = true;
                    }
                    else
                    {
                        // UpdateFrom may clear the dirty flag, so the user's unsaved state is
                        // captured first and restored below.
                        var isDirty = existing.IsDirty;

                        if (existing.ClusterKey != appServer.ClusterKey)
                        {
                            // The old cluster is found by membership rather than by the server's
                            // previous ClusterKey, so a server listed under a stale cluster is
                            // still moved.
                            var oldCluster = Clusters.FirstOrDefault(c => c.ApplicationServers.Any(a => a.ApplicationServerKey == existing.ApplicationServerKey));
                            var cluster = Clusters.FirstOrDefault(c => c.ClusterKey == appServer.ClusterKey);
                            if (cluster == null)
                            {
                                // A cluster key not yet known locally gets an empty Cluster
                                // created on the fly.
                                cluster = Clusters.AddWithReturn(new Cluster { ClusterKey = appServer.ClusterKey });
                            }

                            if (oldCluster != null)
                            {
                                oldCluster.ApplicationServers.Remove(existing);
                            }

                            cluster.ApplicationServers.Add(existing);
                            // A move between clusters also requires a view refresh, so it sets the
                            // same flag as a new server.
                            addedNewCluster = true;
                        }

                        // A changed heartbeat means the server reported in again, so any offline
                        // counter and stalled state are reset.
                        var hb = existing.LastHeartBeatDateTime;
                        existing.UpdateFrom(appServer, isDirty);
                        if (hb != existing.LastHeartBeatDateTime)
                        {
                            existing.OfflineDurationInSeconds = 0;
                            existing.IsStalled = false;
                        }
                        existing.IsDirty = isDirty;
                        existing.SetMachineStats();
                    }
                }

                if (addedNewCluster)
                {
                    // The grouping view is refreshed once after the whole batch, not per server.
                    ClustersView.Refresh();
                }
            });
        }

        public async Task AddDummyGroupsAsync(string channelFile, Repository repository, ApplicationServer applicationServer, int maxNumToCreate)
        {
            // Prevents a second concurrent run; the flag is cleared in finally, so a failure does
            // not block later runs.
            if (m_IsGroupCreationRunning)
            {
                return;
            }

            var progress = (SimpleProgressBar)MainWindowVm.ProgressBars.AddWithReturn(new SimpleProgressBar { CanCancel = true });
            try
            {
                m_IsGroupCreationRunning = true;
                // A fresh random temp folder per run keeps downloaded or copied packages from
                // different runs apart.
                var tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
                Directory.CreateDirectory(tempPath);

                if (string.IsNullOrWhiteSpace(channelFile))
                {
                    var filePath = Path.Combine(tempPath, "branch_nuget.zip");
                    var downloader = new WebClient();
                    await downloader.DownloadFileTaskAsync(new Uri("http://packages.example/api/v2/package/alrora.branchsample/2012.08.24.1"), filePath);
                    ZipFile.Read(filePath).ExtractAll(tempPath);
                    // From here channelFile holds only a file name relative to tempPath.
                    channelFile = "branch.eldetor";
                    filePath = null;
                }
                else
                {
                    var sFile = Path.GetFileName(channelFile);
                    File.Copy(channelFile, Path.Combine(tempPath, sFile), true);
                    channelFile = sFile;
                }

                var errorMessage = new StringBuilder();
                // The channel package is parsed once; each group below works on clones of these
                // channels.
                var channels = ImportExport.ParseZipFile(ref errorMessage, Path.Combine(tempPath, channelFile), "", Plugins.ToList()).ToList();

                // One group is attempted per non-empty line of the resource, so the line count
                // caps how many groups can be made.
                var hospitals = Resources.hospital_names.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                Console.WriteLine("Creating {0} groups (testing) if they're missing...", Math.Min(hospitals.Count, maxNumToCreate));

                var repo = repository;
                if (repo == null)
                {
                    throw new Exception("No default queue database found.");
                }

                var appServ = applicationServer;
                if (appServ == null)
                {
                    throw new Exception("No active application server found.");
                }

                var existingGroups = Groups.ToList();

                int count = 0;
                var inboundPort = 11000;

                foreach (var hospital in hospitals)
                {
                    try
                    {
                        if (progress.CancellationTokenSource.IsCancellationRequested || MainWindowVm.IsAppClosing)
                        {
                            break;
                        }

                        var group = new ChannelGroup
                        {
                            ChannelGroupKey = Guid.NewGuid(),
                            IsNew = true,
                            Name = hospital.Truncate(50).Trim(),
                            RepositoryKey = repo.RepositoryKey,
                            ApplicationServerKey = appServ.ApplicationServerKey,
                        };

                        // A name that already exists is skipped before counting, so skipped
                        // hospitals do not use up maxNumToCreate.
                        if (existingGroups.Any(g => g.GroupEntity.Name == group.Name))
                        {
                            continue;
                        }

                        // With maxNumToCreate = 10 the eleventh new name stops the loop; progress
                        // then runs 0.1, 0.2 … 1.0.
                        if (++count > maxNumToCreate)
                        {
                            break;
                        }

                        progress.Progress = (double)count / maxNumToCreate;

                        await Proxy.AddChannelGroupAsync(group);
                        // Flags are cleared only after the server has accepted the group.
                        group.IsNew = group.IsDirty = false;
                        group.Repository = repo;
                        group.ApplicationServer = appServ;

                        var groupVm = new GroupVm(group, this);
                        DispatchAsync(() => Groups.Add(groupVm));

                        // Each group gets a child "Default" group that holds all the cloned
                        // channels.
                        var rootGroup = new ChannelGroup
                        {
                            ChannelGroupKey = Guid.NewGuid(),
                            ParentKey = group.ChannelGroupKey,
                            Name = "Default",
                            Sequence = 0,
                            IsNew = true,
                            RepositoryKey = group.RepositoryKey,
                            ApplicationServerKey = group.ApplicationServerKey,
                        };

                        await Proxy.AddChannelGroupAsync(rootGroup);

                        // Maps each original channel and device key to its new key, so AfterImport
                        // can repoint references between the cloned devices. A duplicate original
                        // key makes Add throw, which abandons this hospital through the catch
                        // below.
                        var keys = new Dictionary<Guid, Guid>();
                        var vms = new List<ChannelVm>();
                        var tasks = new List<Task>();
                        foreach (var c in channels)
                        {
                            var channel = c.Clone<Channel>();
                            var newChannelKey = Guid.NewGuid();
                            keys.Add(c.ChannelKey, newChannelKey);
                            channel.ChannelKey = newChannelKey;
                            channel.ChannelGroupKey = rootGroup.ChannelGroupKey;
                            foreach (var d in channel.Devices)
                            {
                                var newDeviceKey = Guid.NewGuid();
                                keys.Add(d.DeviceKey, newDeviceKey);
                                d.DeviceKey = newDeviceKey;
                                d.ChannelKey = newChannelKey;
                                if (d.Plugin.PluginClassName == "Alrora.Device.InboundHL7Device.InboundHL7Device")
                                {
                                    var configSb = new StringBuilder(d.Configuration);
                                    // The sample's first listening port sits 24 characters after
                                    // the match start: the 18-character key, the CRLF and 4 spaces
                                    // of indentation. The next 5 characters, a five-digit port
                                    // starting with 11, are replaced with the running port, so the
                                    // first device gets 11000, the next 11001, and so on.
                                    var startPos = configSb.IndexOf("ListeningPorts\": [\r\n    11", 0, true) + 24;
                                    configSb.Remove(startPos, 5);
                                    // Port numbering is shared across all groups of this run, so
                                    // it keeps increasing from one hospital to the next.
                                    lock (m_DummyLock)
                                    {
                                        configSb.Insert(startPos, inboundPort);
                                        Interlocked.Increment(ref inboundPort);
                                    }
                                    d.Configuration = configSb.ToString();
                                }
                            }

                            var tabVm = new TabVm(rootGroup, groupVm);
                            var vm = new ChannelVm(channel, tabVm);
                            vms.Add(vm);
                            // All channel saves of a group start together and are awaited as one
                            // batch.
                            tasks.Add(vm.SaveChannelAsync(true));

                            // The vm is taken back out of the throwaway tab after being
                            // constructed in it.
                            tabVm.Channels.Remove(vm);
                        }

                        // Keys can only be remapped once every channel exists, since a device may
                        // refer to another cloned channel.
                        await Task.WhenAll(tasks).ContinueWith(r =>
                        {
                            foreach (var channel in vms.ToList())
                            {
                                var isDirty = false;
                                foreach (var device in channel.Devices)
                                {
                                    if (device.AfterImport(keys))
                                    {
                                        isDirty = true;
                                    }
                                }

                                if (isDirty)
                                {
                                    // A channel whose devices changed is saved again before it is
                                    // locked, so the lock follows the final save.
                                    channel.SaveChannelAsync(true).ContinueWith(r2 => Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.Lock, channel.ChannelKey, UserKey)));
                                }
                                else
                                {
                                    Proxy.UpdateChannelLockAsync(new ChannelLockRequest(LockState.Lock, channel.ChannelKey, UserKey));
                                }
                            }
                        });

                        if (MainWindowVm.IsAppClosing)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e);
                    }
                }
            }
            finally
            {
                MainWindowVm.ProgressBars.Remove(progress);
                m_IsGroupCreationRunning = false;
                // Runs in finally, so the completion message also appears after a cancel or an
                // error.
                DispatchAsync(() => MessageDialog.Show("Finished adding dummy groups. Client restart recommended to refresh stats.", "Done", false, default(MessageDialogStyle), true));
            }
        }

#if OTHER_VERSION_STATE_LOOKUP
        // Lookups of another version (a proxy state cache and channel groups this version does not have); nothing calls them.
        public bool IsRabbitMqPluginCompatible(Guid pluginKey)
        {
            var plugin = Plugins.FirstOrDefault(p => p.PluginKey == pluginKey);
            var statePlugin = m_Proxy.CurrentStateInformation.PluginDevicesQuickLookup.FirstOrDefault(d => d.PluginKey == pluginKey);

            if (plugin != null && statePlugin != null && (plugin.Version != statePlugin.Version))
            {
                if (string.Compare(plugin.Version, "1.0.1.0", StringComparison.InvariantCultureIgnoreCase) < 0)
                {
                    return true;
                }
            }
            return false;
        }

        public string GetDeviceDisplayInfo(Guid pluginKey)
        {
            var plugin = m_Proxy.CurrentStateInformation.PluginDevicesQuickLookup.FirstOrDefault(d => d.PluginKey == pluginKey);
            if (plugin != null)
            {
                var devices = ChannelGroups.Where(c => !c.ChannelEntity.IsDeleted && c.ChannelStatistic != null && !c.ChannelStatistic.ChannelStatistic.IsDeleted && c.Devices.Any(d => d.DeviceEntity.PluginKey == pluginKey)).ToList();
                // One matching channel gives "on channel X"; three give "on 3 channels"; zero
                // gives "on 0 channels".
                return devices.Count == 1 ? "on channel " + devices[0].ChannelName : "on " + devices.Count + " channels";
            }

            // An unknown plugin key yields an empty string rather than a count.
            return "";
        }

        public TabVm DetermineTabByChannelKey(Guid channelKey)
        {
            // Deleted channels, and channels without live statistics, are never resolved to a tab.
            var tab = ChannelGroups.FirstOrDefault(c => !c.ChannelEntity.IsDeleted && c.ChannelStatistic != null && !c.ChannelStatistic.ChannelStatistic.IsDeleted && c.ChannelKey == channelKey);
            return tab != null ? DetermineTabForChannel(tab) : null;
        }

        public GroupVm DetermineGroupByChannelKey(Guid channelKey)
        {
            var tab = ChannelGroups.FirstOrDefault(c => c.ChannelKey == channelKey);
            var group = GetSafeGroup(tab.ChannelEntity.ChannelGroup);
            return group;
        }

        public TabVm DetermineTabForChannel(ChannelVm channel)
        {
            // Only subgroups are searched, so the result is the tab (subgroup) holding the
            // channel, or null.
            return Groups.SelectMany(g => g.SubGroups).FirstOrDefault(g => g.Channels.Any(c => c.ChannelKey == channel.ChannelKey));
        }
#endif
    }

    public class ChannelSelectionChangedEventArgs : EventArgs
    {
        public ChannelSelectionChangedEventArgs(ChannelVm channel)
        {
            Channel = channel;
        }

        public ChannelVm Channel { get; private set; }
    }
}

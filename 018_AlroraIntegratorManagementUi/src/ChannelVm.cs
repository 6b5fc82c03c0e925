/*
 * Keeps one remote-agent channel editable in the management window: its zipped configuration, the
 * devices unpacked from it, the two routes that link it to data-center channels, and the commands
 * that save, start, stop, delete, replace, copy and export it. Assigning Channel unpacks the zip
 * into DeviceVm items in Devices, which two sorted views and the connector flags read. SaveChannel
 * writes the device configurations back into a new zip before sending the whole channel to the
 * hub. Choosing SourceChannel or TargetChannel after construction creates or updates a route,
 * persists it and reloads the shared route and channel lists. The IClientChannel members at the
 * end mostly return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Integrator.Entity;
using Alrora.Share;
using SaveChannelRequest = Alrora.Integrator.Common.SaveChannelRequest;
using Ionic.Zip;
using Microsoft.Win32;

namespace Alrora.Integrator.ManagementUi
{
    /// <summary>
    /// View model for one channel of a remote agent; it also serves as the IClientChannel handed to
    /// each DeviceVm it creates.
    /// </summary>
    public class ChannelVm : ViewModelBase, IClientChannel
    {
        /// <summary>
        /// Owning agent view model; its MainWindowVm supplies the hub connection and the shared
        /// Routes, AlroraChannels and RemoteAgents lists.
        /// </summary>
        private readonly RemoteAgentVm m_RemoteAgentVm;
        private bool m_IsDirty;
        private RelayCommand m_SaveChannelCommand;
        /// <summary>
        /// True while SaveChannel is running, so a second save started meanwhile returns at once.
        /// </summary>
        private bool m_IsSaving;
        /// <summary>
        /// Stays true until the constructor ends, so the route setters only record the channels
        /// found in existing routes and do not create or persist routes.
        /// </summary>
        private readonly bool m_IsLoading = true;
        /// <summary>
        /// Guards the check-and-set of m_IsSaving so two callers cannot both pass the busy test.
        /// </summary>
        private readonly object m_SaveLock = new object();

        /// <summary>
        /// Order matters here: assigning Channel runs the setter, which unpacks the devices while
        /// m_AllDevice is still null, so the "All" entry is skipped there and added last by the
        /// next statement.
        /// </summary>
        public ChannelVm(RemoteAgentVm remoteAgentVm, Channel channel)
        {
            m_RemoteAgentVm = remoteAgentVm;
            Channel = channel;
            // The "All" pseudo-device gets an empty tag and IsAllDevice set, which the views use
            // to hide it or sort it first.
            m_AllDevice = Devices.AddWithReturn(new DeviceVm(this, new ExportedDevice {DeviceDisplayName = "All"},
                string.Empty) {IsAllDevice = true});
            // Each route's direction picks which selector it fills; a key missing from
            // AlroraChannels leaves that selector null, and with several routes of one direction
            // the last one wins.
            foreach (var route in channel.Routes)
            {
                if (route.RouteDirectionType == RouteDirection.RemoteAgentToDataCenter)
                    TargetChannel =
                        remoteAgentVm.MainWindowVm.AlroraChannels.FirstOrDefault(
                            c => c.ChannelKey == route.AlroraChannelKey);
                else
                    SourceChannel =
                        remoteAgentVm.MainWindowVm.AlroraChannels.FirstOrDefault(
                            c => c.ChannelKey == route.AlroraChannelKey);
            }

            //We aren't loading any longer.
            m_IsLoading = false;
        }

        /// <summary>
        /// Event handler for device configuration changes; any property change marks the channel as
        /// needing a save, which enables SaveChannelCommand.
        /// </summary>
        public void DeviceConfigChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Drives SaveChannelCommand's CanExecute; SaveChannel sets it back to false only after the
        /// hub call succeeds.
        /// </summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty == value)
                    return;
                m_IsDirty = value;
                RaisePropertyChanged("IsDirty");
            }
        }

        public ICommand SaveChannelCommand
        {
            get
            {
                // The command starts SaveChannel without awaiting it, so any failure surfaces
                // through SaveChannel's own error dialog rather than the command.
                return m_SaveChannelCommand ?? (m_SaveChannelCommand = new RelayCommand(
                           p => { SaveChannel(); },
                           p => IsDirty
                           ));
            }
        }

        /// <summary>
        /// Pushes edited device settings into the channel zip and sends the full channel,
        /// configuration bytes included, to the remote agent. Steps: claim the busy flag, let each
        /// device prepare, rewrite the matching .device entries, wrap the new bytes in a fresh
        /// ChannelConfiguration, then call the hub.
        /// </summary>
        public async Task SaveChannel()
        {
            try
            {
                lock (m_SaveLock)
                {
                    // A save already in progress makes this call a no-op; the finally block still
                    // clears the override cursor.
                    if (m_IsSaving)
                        return;
                    m_IsSaving = true;
                }
                //Sometimes its slow to save, although we have async code
                //so show busy mouse the entire time
                //WPF cursor does not seem to want to change without actual activity,
                //but set it to busy and when done, set back to null
                DispatchBackground(() => Mouse.OverrideCursor = Cursors.AppStarting);
                // Each device handler runs inside its own empty catch, so one failing device
                // cannot stop the others or the save.
                Devices.ForEach(d =>
                {
                    try
                    {
                        d.RaiseOnBeforeChannelSaved();
                    }
                    catch
                    {

                    }
                });
                // The zip is read from the current configuration bytes and re-saved to a new
                // stream; the original byte array is not written to.
                using (var bytesStream = new MemoryStream(Channel.ChannelConfiguration.ChannelBytes))
                using (var zip = ZipFile.Read(bytesStream))
                {
                    // The list is taken before UpdateEntry changes the zip, so the loop does not
                    // enumerate entries it is modifying.
                    foreach (var deviceEntry in zip.Entries.Where(e => e.FileName.EndsWith(".device", StringComparison.InvariantCultureIgnoreCase))
                        .ToList())
                    {
                        var filename = Path.GetFileName(deviceEntry.FileName);
                        // The file name's first three characters are the device sequence, e.g.
                        // "012Reader.device" gives 12; a shorter or non-numeric name throws and
                        // ends up in the error dialog.
                        var seq = int.Parse(filename.Substring(0, 3));
                        var device = Devices.FirstOrDefault(d => d.Sequence == seq);
                        // Devices not found by sequence, or whose DeviceUi is null, keep the
                        // configuration already stored in the zip.
                        if (device == null || device.DeviceUi == null)
                            continue;
                        var deviceFileTxt = device.Factory.GetConfiguration();
                        zip.UpdateEntry(deviceEntry.FileName, deviceFileTxt);
                    }

                    var zipMemoryStream = new MemoryStream();
                    zip.Save(zipMemoryStream);
                    // A new configuration with a new key and a UTC timestamp replaces the old
                    // object instead of editing it in place.
                    Channel.ChannelConfiguration = new ChannelConfiguration
                    {
                        ChannelConfigurationKey = Guid.NewGuid(),
                        ExportedModifiedDateTime = DateTime.UtcNow,
                        ChannelBytes = zipMemoryStream.ToArray(),
                        ChannelKey = ChannelKey
                    };
                    // The active key is set to the new configuration's key so both refer to the
                    // same configuration.
                    Channel.ActiveChannelConfigurationKey = Channel.ChannelConfiguration.ChannelConfigurationKey;
                }
                await RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.SaveChannelToRemoteAsync(new SaveChannelRequest(m_RemoteAgentVm.RemoteAgent.RemoteAgentKey, Channel));
                IsDirty = false;
                m_IsSaving = false;
            }
            catch (Exception ex)
            {
                // On failure the dirty flag stays set, so the user can try saving again.
                m_IsSaving = false;
                DisplayErrorDialog(ex);
            }
            finally
            {
                DispatchBackground(() => Mouse.OverrideCursor = null);
            }
        }

        public RemoteAgentVm RemoteAgentVm
        {
            get { return m_RemoteAgentVm; }
        }

        private Channel m_Channel;

        /// <summary>
        /// Setting a different non-null Channel immediately rebuilds Devices from its
        /// configuration; assigning the same instance does nothing.
        /// </summary>
        public Channel Channel
        {
            get { return m_Channel; }
            set
            {
                if (m_Channel == value)
                    return;
                m_Channel = value;
                RaisePropertyChanged("Channel");
                if (Channel != null)
                    UnpackDevices(false);
            }
        }

        /// <summary>
        /// Rebuilds Devices from the current Channel. The existing devices' entities are handed to
        /// the unpacker so that devices of the same plugin class keep their keys; replaceKeys
        /// instead issues new channel and device keys.
        /// </summary>
        public void UnpackDevices(bool replaceKeys)
        {
            // Captured before Clear, as afterwards the old device keys would be gone; when called
            // from the setter with "All" present, that device is part of this list too.
            var oldDevices = Devices.Select(d => d.ExportedDeviceEntity).ToList();
            Devices.Clear();
            var newDevices = UnpackDevices(Channel, oldDevices, replaceKeys);
            foreach (var newDevice in newDevices)
                Devices.Add(new DeviceVm(this, newDevice, newDevice.Tag));
            // Links each device to its neighbours in unpack order, e.g. three devices get
            // prev/next of (null,1), (0,2), (1,null); this runs before "All" is added so that
            // entry stays out of the chain.
            for (var seq = 0; seq < Devices.Count; seq++)
            {
                Devices[seq].PrevDevice = seq == 0 ? null : Devices[seq - 1];
                Devices[seq].NextDevice = seq == Devices.Count - 1 ? null : Devices[seq + 1];
            }
            if (m_AllDevice != null)
                Devices.Add(m_AllDevice);
        }

        /// <summary>
        /// Opens the configuration zip, extracts plugin assemblies, reads the .channel entry, and
        /// returns the devices whose configuration entry exists, each with its configuration text
        /// in Tag. When keys are remapped or replaced, the channel entry is rewritten and the
        /// channel's bytes replaced. Any error is shown in a dialog and the devices gathered so far
        /// are returned.
        /// </summary>
        private List<ExportedDevice> UnpackDevices(Channel channel, IList<ExportedDevice> oldDevices, bool replaceKeys)
        {
            var result = new List<ExportedDevice>();
            try
            {
                if (channel == null || channel.ChannelConfiguration == null)
                    return result;
                //Load the channel bytes into the zip file and read contents
                using (var inStream = new MemoryStream(channel.ChannelConfiguration.ChannelBytes))
                using (var zipFile = ZipFile.Read(inStream))
                {
                    // Files under "Assemblies" go to the plugin directory by file name only; an
                    // existing file of that name is kept and never overwritten.
                    foreach (var assemblyEntry in zipFile.Entries.Where(e => e.FileName.StartsWith("Assemblies")))
                    {
                        if (assemblyEntry.IsDirectory)
                            continue;
                        var newAssemblyFullName = Path.Combine(AssemblyResolver.PluginDirectory,
                            Path.GetFileName(assemblyEntry.FileName));
                        if (File.Exists(newAssemblyFullName))
                            continue;
                        using (
                            var dllOutStream = new FileStream(newAssemblyFullName, FileMode.Create, FileAccess.Write)
                            )
                            assemblyEntry.Extract(dllOutStream);
                    }

                    //Load the channel XML
                    var channelEntry = zipFile.Entries.FirstOrDefault(
                        e => e.FileName.EndsWith(".channel", StringComparison.InvariantCultureIgnoreCase));
                    // A zip without a .channel entry is rejected with an error, which the outer
                    // catch shows to the user.
                    if (channelEntry == null)
                        throw new Exception("Couldn't find channel file in the channel configuration bytes.");
                    var channelStream = new MemoryStream();
                    channelEntry.Extract(channelStream);
                    var exportedChannel = Serialization.Deserialize<ExportedChannel>(channelStream.ToArray());
                    if (exportedChannel == null)
                        throw new Exception("No channel data could be loaded from the current channel configuration bytes.");

                    //load the zip entries for each module so we know where our in-memory XMLs were stored
                    foreach (var device in exportedChannel.Devices)
                    {
                        // Matching by suffix means the first entry whose name ends with the
                        // device's file name is used; a device with no such entry is left out of
                        // the result.
                        var zipEntry =
                            zipFile.Entries.FirstOrDefault(
                                e => e.FileName.EndsWith(device.FileName));
                        if (zipEntry == null)
                            continue;
                        var configStream = new MemoryStream();
                        zipEntry.Extract(configStream);
                        // The configuration text is decoded as UTF-8 and carried in Tag, which
                        // UnpackDevices(bool) passes to the DeviceVm constructor.
                        device.Tag = Encoding.UTF8.GetString(configStream.ToArray());
                        result.Add(device);
                    }
                    //If we have old modules, then map them appropriately to the new Module UI because of the way
                    //the channel is designed, they would be out of sync
                    if (oldDevices != null && oldDevices.Count > 0)
                    {
                        foreach (var device in exportedChannel.Devices)
                        {
                            // Old devices are matched by plugin class name and removed once used,
                            // so repeats pair up in order: old [A k1, B k2, A k3] and new [A, A,
                            // B] get k1, k3, k2; new devices with no match keep their unpacked
                            // key.
                            var oldDevice =
                                oldDevices.FirstOrDefault(d => d.PluginClassName == device.PluginClassName);
                            if (oldDevice != null)
                            {
                                device.DeviceKey = oldDevice.DeviceKey;
                                oldDevices.Remove(oldDevice);
                            }
                        }
                        // The remapped keys are written back into the .channel entry and the
                        // channel's bytes are replaced, so later saves carry the remapped keys.
                        zipFile.UpdateEntry(channelEntry.FileName, Serialization.Serialize(exportedChannel, true));
                        using (var outStream = new MemoryStream())
                        {
                            zipFile.Save(outStream);
                            channel.ChannelConfiguration.ChannelBytes = outStream.ToArray();
                        }
                    }
                    else if (replaceKeys)
                    {
                        // Fresh GUIDs for the channel and every device make the imported
                        // configuration distinct from the one it came from.
                        exportedChannel.ChannelKey = Guid.NewGuid();
                        foreach (var device in exportedChannel.Devices)
                            device.DeviceKey = Guid.NewGuid();
                        zipFile.UpdateEntry(channelEntry.FileName, Serialization.Serialize(exportedChannel, true));
                        using (var outStream = new MemoryStream())
                        {
                            zipFile.Save(outStream);
                            channel.ChannelConfiguration.ChannelBytes = outStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            return result;
        }

        private RemoteAgentChannelWrapper m_SourceChannel;

        /// <summary>
        /// Data-center channel that feeds this remote-agent channel. A non-null value set after
        /// construction finds or creates the DataCenterToRemoteAgent route for this channel, points
        /// it at the chosen channel and this channel's first queue device, persists it and reloads
        /// routes.
        /// </summary>
        public RemoteAgentChannelWrapper SourceChannel
        {
            get { return m_SourceChannel; }
            set
            {
                if (m_SourceChannel == value)
                    return;
                m_SourceChannel = value;
                RaisePropertyChanged("SourceChannel");
                // Null is only recorded: clearing the route on the hub is ClearRoute's job.
                if (m_SourceChannel == null || m_IsLoading)
                    return;

                try
                {
                    var sourceRoute = RemoteAgentVm.MainWindowVm.Routes.FirstOrDefault(
                        r => r.RouteDirectionType == RouteDirection.DataCenterToRemoteAgent &&
                             r.RemoteAgentChannelKey == ChannelKey);
                    if (sourceRoute == null)
                    {
                        // A new route is added both to this channel's Routes and to the shared
                        // list, stamped with the current Windows user as domain\name.
                        sourceRoute = Channel.Routes.AddWithReturn(new Route
                        {
                            RemoteAgentChannelKey = ChannelKey,
                            RouteDirectionType = RouteDirection.DataCenterToRemoteAgent,
                            RouteKey = Guid.NewGuid(),
                            CreatedDateTime = DateTime.UtcNow,
                            CreatedByUser =
                                $"{Environment.UserDomainName}\\{Environment.UserName}"
                        });
                        RemoteAgentVm.MainWindowVm.Routes.Add(sourceRoute);
                    }

                    // The destination is the non-deleted queue device with the lowest Sequence,
                    // e.g. queues at sequences 4 and 2 give the one at 2.
                    var defaultQueue =
                    Devices.OrderBy(d => d.Sequence).FirstOrDefault(d => d.IsQueueDevice && !d.IsDeleted);
                    if (defaultQueue == null)
                        throw new Exception("No queue device found as a target for remote messages.");

                    sourceRoute.AlroraChannelKey = m_SourceChannel.ChannelKey;
                    sourceRoute.AlroraChannelName = m_SourceChannel.ChannelName;
                    sourceRoute.DestinationQueueKey = defaultQueue.DeviceKey;

                    //Send the routes to the service to persist
                    RemoteAgentVm.MainWindowVm.ConnectionManager.Hub
                        .SaveRouteAsync(new SaveRouteRequest(sourceRoute))
                        .ContinueWith(r =>
                                        {
                                            if (r.Exception != null)
                                                DisplayErrorDialog(r.Exception);
                                        });

                    RefreshRoutes();
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog(ex);
                }
            }
        }

        private RemoteAgentChannelWrapper m_TargetChannel;

        /// <summary>
        /// Data-center channel that receives messages from this remote-agent channel; it mirrors
        /// SourceChannel but uses the RemoteAgentToDataCenter route and the target channel's first
        /// queue device as the destination.
        /// </summary>
        public RemoteAgentChannelWrapper TargetChannel
        {
            get { return m_TargetChannel; }
            set
            {
                if (m_TargetChannel == value)
                    return;
                m_TargetChannel = value;
                RaisePropertyChanged("TargetChannel");
                try
                {
                    if (m_TargetChannel == null || m_IsLoading)
                        return;
                    var targetRoute = RemoteAgentVm.MainWindowVm.Routes.FirstOrDefault(
                        r => r.RouteDirectionType == RouteDirection.RemoteAgentToDataCenter &&
                             r.RemoteAgentChannelKey == ChannelKey);
                    if (targetRoute == null)
                    {
                        targetRoute = Channel.Routes.AddWithReturn(new Route
                        {
                            RemoteAgentChannelKey = ChannelKey,
                            RouteDirectionType = RouteDirection.RemoteAgentToDataCenter,
                            RouteKey = Guid.NewGuid(),
                            CreatedDateTime = DateTime.UtcNow,
                            CreatedByUser =
                                $"{Environment.UserDomainName}\\{Environment.UserName}"
                        });
                        RemoteAgentVm.MainWindowVm.Routes.Add(targetRoute);
                    }

                    // Without a queue device in the target channel there is nowhere to deliver, so
                    // the route is not updated or saved and an error is shown.
                    if (!m_TargetChannel.FirstQueueDevice.HasValue)
                        throw new Exception("No queue device found in the target channel.");

                    targetRoute.DestinationQueueKey = m_TargetChannel.FirstQueueDevice.Value;
                    targetRoute.AlroraChannelKey = m_TargetChannel.ChannelKey;
                    targetRoute.AlroraChannelName = m_TargetChannel.ChannelName;

                    //Send the routes to the service to persist
                    RemoteAgentVm.MainWindowVm.ConnectionManager.Hub
                        .SaveRouteAsync(new SaveRouteRequest(targetRoute))
                        .ContinueWith(r =>
                        {
                            if (r.Exception != null)
                                DisplayErrorDialog(r.Exception);
                        });

                    RefreshRoutes();
                }
                catch (Exception ex)
                {
                    DisplayErrorDialog(ex);
                }
            }
        }

        /// <summary>
        /// Reloads routes, then in a continuation reloads the data-center channels and the routes
        /// again before refreshing the route views. Nothing waits on the returned work, so callers
        /// continue right away.
        /// </summary>
        private void RefreshRoutes()
        {
            m_RemoteAgentVm.MainWindowVm.LoadRoutesAsync()
                .ContinueWith<Task>(async r =>
                {
                    await m_RemoteAgentVm.MainWindowVm.LoadAlroraChannels();
                    await m_RemoteAgentVm.MainWindowVm.LoadRoutesAsync();
                    m_RemoteAgentVm.MainWindowVm.RefreshRouteViews();
                });
        }

        private RelayCommand m_ClearRouteCommand;

        public ICommand ClearRouteCommand
        {
            get
            {
                return m_ClearRouteCommand
                       ?? (m_ClearRouteCommand =
                           new RelayCommand(ClearRoute, p => true));
            }
        }

        /// <summary>
        /// The parameter "From" clears the source route and any other value the target route; null
        /// does nothing.
        /// </summary>
        private void ClearRoute(object p)
        {
            try
            {
                if (p == null)
                    return;
                Route route;
                if (p.ToString() == "From")
                {
                    // Setting the selector to null only records it, since the setter returns early
                    // for null before touching routes.
                    SourceChannel = null;
                    route =
                        RemoteAgentVm.MainWindowVm.Routes.FirstOrDefault(
                            r => r.RouteDirectionType == RouteDirection.DataCenterToRemoteAgent && r.RemoteAgentChannelKey == ChannelKey);
                }
                else
                {
                    TargetChannel = null;
                    route =
                        RemoteAgentVm.MainWindowVm.Routes.FirstOrDefault(
                            r => r.RouteDirectionType == RouteDirection.RemoteAgentToDataCenter && r.RemoteAgentChannelKey == ChannelKey);
                }
                if (route == null)
                    return;
                // Deletes by route key on the hub, then refreshes routes even when the delete
                // failed, after showing the error.
                RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.DeleteRouteAsync(new DeleteRouteRequest(route.RouteKey))
                    .ContinueWith(r =>
                    {
                        if (r.Exception != null)
                            DisplayErrorDialog(r.Exception);
                        RefreshRoutes();
                    });
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private SafeObservable<DeviceVm> m_Devices;

        /// <summary>
        /// Created lazily on the view model's dispatcher; every collection change rescans all
        /// devices to set the two connector flags from plugin class names.
        /// </summary>
        public SafeObservable<DeviceVm> Devices
        {
            get
            {
                if (m_Devices == null)
                {
                    m_Devices = new SafeObservable<DeviceVm>(Dispatcher, null);
                    m_Devices.CollectionChanged += (o, e) =>
                    {
                        //Figure out if we have some kind of transfer/receipt devices.
                        HasOutboundConnectorDevice =
                            m_Devices.Any(
                                d => d.PluginClassName == "Alrora.Device.RemoteAgentConnector.RemoteAgentOutboundConnectorDevice");
                        HasInboundConnectorDevice =
                            m_Devices.Any(
                                d => d.PluginClassName == "Alrora.Device.RemoteAgentConnector.RemoteAgentInboundConnectorDevice");
                    };
                }
                return m_Devices;
            }
        }

        private bool m_HasOutboundConnectorDevice;

        /// <summary>
        /// True when any device is the outbound remote-agent connector; recomputed on each change
        /// to Devices.
        /// </summary>
        public bool HasOutboundConnectorDevice
        {
            get { return m_HasOutboundConnectorDevice; }
            set
            {
                if (m_HasOutboundConnectorDevice != value)
                {
                    m_HasOutboundConnectorDevice = value;
                    RaisePropertyChanged("HasOutboundConnectorDevice");
                }
            }
        }

        private bool m_HasInboundConnectorDevice;

        /// <summary>
        /// True when any device is the inbound remote-agent connector; recomputed on each change to
        /// Devices.
        /// </summary>
        public bool HasInboundConnectorDevice
        {
            get { return m_HasInboundConnectorDevice; }
            set
            {
                if (m_HasInboundConnectorDevice != value)
                {
                    m_HasInboundConnectorDevice = value;
                    RaisePropertyChanged("HasInboundConnectorDevice");
                }
            }
        }

        /// <summary>
        /// Pseudo-device labelled "All", created once in the constructor and re-added after every
        /// unpack.
        /// </summary>
        private readonly DeviceVm m_AllDevice;
        public DeviceVm AllDevice { get { return m_AllDevice; } }

        private ICollectionView m_DevicesView;
        private ICollectionView m_DevicesWithAllView;

        /// <summary>
        /// Devices sorted by Sequence with the "All" entry filtered out.
        /// </summary>
        public ICollectionView DevicesView
        {
            get
            {
                if (m_DevicesView == null)
                {
                    m_DevicesView = new ListCollectionView(Devices);
                    m_DevicesView.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
                    m_DevicesView.Filter = d => !((DeviceVm) d).IsAllDevice;
                }
                return m_DevicesView;
            }
        }

        /// <summary>
        /// Includes "All"; sorting IsAllDevice descending puts it first because true sorts after
        /// false, then the real devices follow by Sequence.
        /// </summary>
        public ICollectionView DevicesWithAllView
        {
            get
            {
                if (m_DevicesWithAllView == null)
                {
                    m_DevicesWithAllView = new ListCollectionView(Devices);
                    m_DevicesWithAllView.SortDescriptions.Add(new SortDescription("IsAllDevice",ListSortDirection.Descending));
                    m_DevicesWithAllView.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
                }
                return m_DevicesWithAllView;
            }
        }

        private DeviceVm m_SelectedDevice;

        /// <summary>
        /// Selecting a device loads its UI; SaveChannel only rewrites the configuration of devices
        /// whose DeviceUi is set.
        /// </summary>
        public DeviceVm SelectedDevice
        {
            get { return m_SelectedDevice; }
            set
            {
                if (m_SelectedDevice == value)
                    return;
                m_SelectedDevice = value;
                RaisePropertyChanged("SelectedDevice");
                if (SelectedDevice == null)
                    return;
                SelectedDevice.LoadDeviceUi();
            }
        }

        private int m_EventsToday;

        public int EventsToday
        {
            get
            {
                return m_EventsToday;
            }
            set
            {
                if (m_EventsToday != value)
                {
                    m_EventsToday = value;
                    RaisePropertyChanged("EventsToday");
                }
            }
        }

        public bool IsAllChannel { get; set; }

        private RelayCommand m_DeleteChannelCommand;

        public ICommand DeleteChannelCommand
        {
            get
            {
                return m_DeleteChannelCommand
                    ??
                    (m_DeleteChannelCommand =
                        new RelayCommand(
                            p =>
                            {
                                DeleteChannel();
                            },
                            p => true));
            }
        }

        /// <summary>
        /// Asks for confirmation, stops the channel if it is running, then marks it deleted and
        /// sends the channel without its configuration bytes. Only after the hub call succeeds is
        /// this view model removed from the agent's Channels.
        /// </summary>
        private async void DeleteChannel()
        {
            try
            {
                var yesDialog = new YesDialog
                {
                    MessageText = string.Format("Delete '{0}'?", Channel.ChannelName)
                };
                var dr = yesDialog.ShowDialog();
                // A cancelled or closed dialog (false or null) leaves the channel untouched.
                if (!dr.HasValue || !dr.Value) return;

                if (Channel.ActualState == ChannelState.Running)
                {
                    await StopChannel(false);
                }
                // Deletion is a flag sent to the hub; the local channel object is not destroyed.
                Channel.IsDeleted = true;
                await
                    m_RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.SaveChannelToRemoteAsync(
                        new SaveChannelRequest(m_RemoteAgentVm.RemoteAgent.RemoteAgentKey,
                            Channel.GetChannelWithoutConfig()));

                m_RemoteAgentVm.Channels.Remove(this);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private RelayCommand m_StartChannelCommand;

        public ICommand StartChannelCommand
        {
            get
            {
                return m_StartChannelCommand
                    ??
                    (m_StartChannelCommand =
                        new RelayCommand(
                            p =>
                            {
                                StartChannel();
                            },
                            p => true));
            }
        }

        /// <summary>
        /// Lets each device prepare, sets the requested state to Running and the shown state to
        /// Starting, and sends the channel without configuration bytes. A non-empty Exception text
        /// in the reply sets ChannelHasPendingChanges, and the shown state becomes Running either
        /// way.
        /// </summary>
        private async void StartChannel()
        {
            try
            {
                Devices.ForEach(d =>
                {
                    try
                    {
                        // Each device handler failure is swallowed so the remaining devices still
                        // get the call.
                        d.RaiseOnBeforeChannelStarted();
                    }
                    catch
                    {

                    }
                });
                Channel.RequestedState = ChannelState.Running;
                Channel.ActualState = ChannelState.Starting;
                var saved =
                    await
                        m_RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.SaveChannelToRemoteAsync(
                            new SaveChannelRequest(m_RemoteAgentVm.RemoteAgent.RemoteAgentKey,
                                Channel.GetChannelWithoutConfig()));
                if (!String.IsNullOrEmpty(saved.Exception))
                {
                    ChannelHasPendingChanges = true;
                }

                Channel.ActualState = ChannelState.Running;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Set when the hub reports an Exception string for a start, stop or replace save; nothing
        /// in this class clears it.
        /// </summary>
        public bool ChannelHasPendingChanges
        {
            get { return m_ChannelHasPendingChanges; }
            set
            {
                if (m_ChannelHasPendingChanges != value)
                {
                    m_ChannelHasPendingChanges = value;
                    RaisePropertyChanged("ChannelHasPendingChanges");
                }
            }
        }

        private bool m_ChannelHasPendingChanges;

        private RelayCommand m_StopChannelCommand;

        public ICommand StopChannelCommand
        {
            get
            {
                return m_StopChannelCommand
                    ??
                    (m_StopChannelCommand =
                        new RelayCommand(
                            p =>
                            {
                                StopChannel();
                            },
                            p => true));
            }
        }

        /// <summary>
        /// Same flow as StartChannel with Stopped in place of Running and Stopping as the interim
        /// state; DeleteChannel awaits it before marking the channel deleted.
        /// </summary>
        public async Task StopChannel(bool displayError = true)
        {
            try
            {
                Devices.ForEach(d =>
                {
                    try
                    {
                        d.RaiseOnBeforeChannelStopped();
                    }
                    catch
                    {

                    }
                });
                Channel.RequestedState = ChannelState.Stopped;
                Channel.ActualState = ChannelState.Stopping;
                var saved =
                    await
                        m_RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.SaveChannelToRemoteAsync(
                            new SaveChannelRequest(m_RemoteAgentVm.RemoteAgent.RemoteAgentKey,
                                Channel.GetChannelWithoutConfig()));
                if (!String.IsNullOrEmpty(saved.Exception))
                {
                    ChannelHasPendingChanges = true;
                }
                Channel.ActualState = ChannelState.Stopped;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private RelayCommand m_ReplaceChannelCommand;

        public ICommand ReplaceChannelCommand
        {
            get
            {
                return m_ReplaceChannelCommand
                    ??
                    (m_ReplaceChannelCommand =
                        new RelayCommand(
                            p =>
                            {
                                ReplaceChannel();
                            },
                            p => true));
            }
        }

        /// <summary>
        /// Loads a channel configuration chosen through MainWindowVm.OpenChannel and puts it in
        /// place of this channel's configuration, keeping this channel's key. The devices are then
        /// re-unpacked and the full channel sent to the hub while a progress bar and busy cursor
        /// are shown.
        /// </summary>
        private async void ReplaceChannel()
        {
            try
            {
                FrameworkElement progressBar = null;
                try
                {
                    try
                    {
                        //Instead of reloading the entire config from scratch, do just the config bytes
                        var mainWindowVm = m_RemoteAgentVm.MainWindowVm;
                        var originalChannel = mainWindowVm.OpenChannel(null, null);
                        // A null result ends the command with nothing changed.
                        if (originalChannel == null)
                            return;

                        // Different names need the user's confirmation; declining leaves the
                        // current configuration in place.
                        if (originalChannel.ChannelName != Channel.ChannelName)
                        {
                            var dr = MessageDialog.ShowFormat("Channel Mismatch", false, MessageDialogStyle.YesNo,
                                "The existing channel name ({0}) does not match the importing channel name ({1}). Continue import?",
                                new object[] {Channel.ChannelName, originalChannel.ChannelName});
                            if (!dr.HasValue || !dr.Value)
                                return;
                        }
                        // The imported configuration takes this channel's key so it is stored
                        // under the existing channel, not the one it was exported from.
                        originalChannel.ChannelConfiguration.ChannelKey = ChannelKey;
                        Channel.ChannelConfiguration = originalChannel.ChannelConfiguration;
                        Channel.ActiveChannelConfigurationKey = originalChannel.ChannelConfiguration.ChannelConfigurationKey;
                        // Unpacking with the current devices present remaps the imported device
                        // keys onto the existing ones by plugin class name.
                        UnpackDevices(false);
                        progressBar = m_RemoteAgentVm.ProgressBars.AddWithReturn<FrameworkElement>(MainWindowVm.CreateIndeterminateProgressBar());
                        Mouse.OverrideCursor = Cursors.AppStarting;
                        var saved =
                            await
                                m_RemoteAgentVm.MainWindowVm.ConnectionManager.Hub.SaveChannelToRemoteAsync(
                                    new SaveChannelRequest(
                                        m_RemoteAgentVm.RemoteAgent.RemoteAgentKey, Channel));
                        if (!String.IsNullOrEmpty(saved.Exception))
                        {
                            ChannelHasPendingChanges = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        DisplayErrorDialog(ex);
                    }
                }
                finally
                {
                    // Runs for every exit, including the early returns, so the progress bar is
                    // removed if added and the cursor is always cleared.
                    if (progressBar != null)
                        m_RemoteAgentVm.ProgressBars.Remove(progressBar);
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private RelayCommand m_CopyChannelToClipboardCommand;

        public ICommand CopyChannelToClipboardCommand
        {
            get
            {
                return m_CopyChannelToClipboardCommand
                    ??
                    (m_CopyChannelToClipboardCommand =
                        new RelayCommand(
                            p =>
                            {
                                CopyToClipboard();
                            },
                            p => true));
            }
        }

        /// <summary>
        /// Writes the configuration bytes to a temp file and puts that file on the clipboard as a
        /// file drop, so it can be pasted as a file.
        /// </summary>
        private void CopyToClipboard()
        {
            try
            {
                // GetTempFileName creates an empty file; the extension is added to that name, so
                // the bytes go to a second file beside it.
                var tempFileName = Path.GetTempFileName() + ".eldetor";
                File.WriteAllBytes(tempFileName, Channel.ChannelConfiguration.ChannelBytes);
                Clipboard.SetFileDropList(new StringCollection { tempFileName });
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private RelayCommand m_ExportChannelCommand;

        public ICommand ExportChannelCommand
        {
            get
            {
                return m_ExportChannelCommand
                       ??
                       (m_ExportChannelCommand =
                           new RelayCommand(
                               p =>
                               {
                                   ExportChannel();
                               },
                               p => true));
            }
        }


        /// <summary>
        /// Suggests a file name built from the cleaned channel name, "_v14-" and the local date as
        /// yyyy-MM-dd, then writes the raw configuration bytes to the chosen path.
        /// </summary>
        private void ExportChannel()
        {
            try
            {
                var defaultFilename = string.Format("{0}_v14-{1}.eldetor", FileUtility.CleanFileName(ChannelName,""), DateTime.Now.Date.ToString("yyyy-MM-dd"));
                var sfd = new SaveFileDialog
                {
                    AddExtension = true,
                    DefaultExt = "eldetor",
                    Filter = "Alrora Channel File (*.eldetor)|*.eldetor",
                    FileName = defaultFilename
                };
                var dr = sfd.ShowDialog();
                // Cancelling the save dialog writes nothing.
                if (!dr.HasValue || !dr.Value) return;
                File.WriteAllBytes(sfd.FileName,Channel.ChannelConfiguration.ChannelBytes);
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        private RelayCommand m_RefreshAlroraChannelsCommand;

        public ICommand RefreshAlroraChannelsCommand
        {
            get
            {
                return m_RefreshAlroraChannelsCommand
                       ??
                       (m_RefreshAlroraChannelsCommand =
                           new RelayCommand(
                               async p =>
                               {
                                   // Reloads the data-center channels and routes, then refreshes
                                   // both channel views so their filters are evaluated again
                                   // against the new routes.
                                   try
                                   {
                                       DispatchBackground(() => Mouse.OverrideCursor = Cursors.AppStarting);
                                       await m_RemoteAgentVm.MainWindowVm.LoadAlroraChannels();
                                       await m_RemoteAgentVm.MainWindowVm.LoadRoutesAsync();
                                       ReceiverAlroraChannels.Refresh();
                                       SenderAlroraChannels.Refresh();
                                   }
                                   catch (Exception ex)
                                   {
                                       DisplayErrorDialog(ex);
                                   }
                                   finally
                                   {
                                       DispatchBackground(() => Mouse.OverrideCursor = null);
                                   }
                               },
                               p => true));
            }
        }

        private ICollectionView m_ReceiverAlroraChannels;
        private ICollectionView m_SenderAlroraChannels;

        /// <summary>
        /// Data-center channels with an inbound connector device, sorted by name. A channel already
        /// used by a route of another remote-agent channel is hidden unless that route's agent is
        /// missing or deleted.
        /// </summary>
        public ICollectionView ReceiverAlroraChannels
        {
            get
            {
                if (m_ReceiverAlroraChannels == null)
                {
                    m_ReceiverAlroraChannels = new ListCollectionView(this.m_RemoteAgentVm.MainWindowVm.AlroraChannels);
                    m_ReceiverAlroraChannels.SortDescriptions.Add(new SortDescription("ChannelName",ListSortDirection.Ascending));
                    m_ReceiverAlroraChannels.Filter = delegate(object f)
                    {
                        var c = (RemoteAgentChannelWrapper)f;
                        if (!c.HasInboundConnectorDevice)
                            return false;
                        // Any route, in either direction, counts; routes of this same channel are
                        // excluded so its own current choice stays listed.
                        var existing = this.m_RemoteAgentVm.MainWindowVm.Routes.FirstOrDefault(r => r.AlroraChannelKey == c.ChannelKey && r.RemoteAgentChannelKey != this.ChannelKey);
                        if (existing == null)
                            return true;
                        var ra = this.m_RemoteAgentVm.MainWindowVm.RemoteAgents.FirstOrDefault(r => r.RemoteAgent.RemoteAgentKey == existing.RemoteAgentKey);
                        // E.g. a channel routed from an agent that was deleted is offered again,
                        // while one routed from a live agent stays hidden.
                        return ra == null || ra.RemoteAgent.IsDeleted;
                    };
                }
                return m_ReceiverAlroraChannels;
            }
        }

        /// <summary>
        /// Same rules as ReceiverAlroraChannels, but for data-center channels with an outbound
        /// connector device.
        /// </summary>
        public ICollectionView SenderAlroraChannels
        {
            get
            {
                if (m_SenderAlroraChannels == null)
                {
                    m_SenderAlroraChannels = new ListCollectionView(this.m_RemoteAgentVm.MainWindowVm.AlroraChannels);
                    m_SenderAlroraChannels.SortDescriptions.Add(new SortDescription("ChannelName", ListSortDirection.Ascending));
                    m_SenderAlroraChannels.Filter = delegate(object f)
                    {
                        var c = (RemoteAgentChannelWrapper)f;
                        if (!c.HasOutboundConnectorDevice)
                            return false;
                        var existing = this.m_RemoteAgentVm.MainWindowVm.Routes.FirstOrDefault(r => r.AlroraChannelKey == c.ChannelKey && r.RemoteAgentChannelKey != this.ChannelKey);
                        if (existing == null)
                            return true;
                        var ra = this.m_RemoteAgentVm.MainWindowVm.RemoteAgents.FirstOrDefault(r => r.RemoteAgent.RemoteAgentKey == existing.RemoteAgentKey);
                        return ra == null || ra.RemoteAgent.IsDeleted;
                    };
                }
                return m_SenderAlroraChannels;
            }
        }

        private RelayCommand m_ShowChannelEventsDialogCommand;

        public ICommand ShowChannelEventsDialogCommand
        {
            get
            {
                return m_ShowChannelEventsDialogCommand
                       ??
                       (m_ShowChannelEventsDialogCommand =
                           new RelayCommand(
                               p =>
                               {
                                   ShowChannelEvents();
                               },
                               p => true));
            }
        }

        /// <summary>
        /// Opens the events dialog without blocking, owned by the main window, with this agent and
        /// channel preselected.
        /// </summary>
        private void ShowChannelEvents()
        {
            try
            {
                var dialog = new EventsDialog(m_RemoteAgentVm.MainWindowVm) {Owner = GetOwner<MainWindow>(), SelectedRemoteAgent = m_RemoteAgentVm, SelectedChannel = this};
                dialog.Show();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        #region IClientChannel

        public bool IsSaving
        {
            get
            {
                return false;
            }
        }

        public bool IsImport
        {
            get
            {
                return false;
            }
        }

        public IQueueDeviceUI GetUpstreamQueueDevice(IDeviceUIParams deviceUIParams)
        {
            return null;
        }

        public Task<IQueueDeviceUI> GetUpstreamQueueDeviceAsync(IDeviceUIParams deviceUIParams)
        {
            return Task.FromResult<IQueueDeviceUI>(null);
        }

        public List<IDeviceUIParams> GetServerQueues()
        {
            return new List<IDeviceUIParams>();
        }

        public List<IDeviceUIParams> GetGroupQueues()
        {
            return new List<IDeviceUIParams>();
        }

        public Task SendEmailAsync(string fromAddress, string toAddresses, string username, string password, string smtpServerAddress, int port, bool enableSsl)
        {
            return Task.Run(() => { });
        }

        public void TestConnection(DatabaseConnectionParameters connectionParams, OperationCompleted testCompleted, object userState)
        {

        }

        public Task TestConnectionAsync(DatabaseConnectionParameters connectionParams)
        {
            return Task.Run(() => { });
        }

        public void TestDatabaseConnectionWithAdminRole(DatabaseConnectionParameters connectionParams, OperationCompleted testCompleted,
            object userState)
        {

        }

        public Task TestDatabaseConnectionWithAdminRoleAsync(DatabaseConnectionParameters connectionParams)
        {
            return Task.Run(() => { });
        }

        public System.Data.DataSet ExecuteQuerySQL(string sql, DatabaseConnectionParameters connectionParams)
        {
            return new System.Data.DataSet();
        }

        public Task<System.Data.DataSet> ExecuteQuerySqlAsync(string sql, DatabaseConnectionParameters connectionParams)
        {
            return Task.Run(() => new System.Data.DataSet());
        }

        public int ExecuteNonQuerySQL(string sql, DatabaseConnectionParameters connectionParams)
        {
            return 0;
        }

        public Task<int> ExecuteNonQuerySqlAsync(string sql, DatabaseConnectionParameters connectionParams)
        {
            return Task.Run(() => 0);
        }

        /// <summary>
        /// Starting counts as running, so a channel mid-start already reports true.
        /// </summary>
        public bool IsChannelRunning
        {
            get
            {
                return Channel.ActualState == ChannelState.Running ||
                       Channel.ActualState == ChannelState.Starting;
            }
        }

        /// <summary>
        /// Read straight from Channel, so it throws if Channel is null.
        /// </summary>
        public Guid ChannelKey
        {
            get
            {
                return Channel.ChannelKey;
            }
        }

        public Guid ChannelGroupKey
        {
            get
            {
                return Guid.Empty;
            }
        }

        public Uri ServerUri
        {
            get
            {
                return new Uri("http://noUriForRemoteAgents");
            }
        }

        public DeviceState GetDeviceState(Guid queueDeviceKey)
        {
            return DeviceState.Paused;
        }

        public void SetDeviceState(Guid queueDeviceKey, DeviceState queueState)
        {
        }

        public Task SetDeviceStateAsync(Guid queueDeviceKey, DeviceState queueState)
        {
            return Task.Run(() => { });
        }

        /// <summary>
        /// Read straight from Channel, so it throws if Channel is null.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return Channel.ChannelName;
            }
        }

        public string TabName
        {
            get { return string.Empty; }
        }

        public string GroupName
        {
            get
            {
                return string.Empty;
            }
        }

        public Guid RepositoryKey
        {
            get
            {
                return Guid.Empty;
            }
        }

        public void SaveChannel(bool aSync, bool skipChannelChangeDialog = false)
        {
        }

        public Task SaveChannelAsync(bool skipChannelChangeDialog = false)
        {
            return Task.Run(() => { });
        }

        public void RevertChannel(Guid channelKey, string toChannelConfig)
        {
        }

        public void SendFile(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting, EventHandler<AsyncCompletedEventArgs> uploadCompleted,
            object userState)
        {
        }

        public Task SendFileAsync(Guid deviceKey, string fileName, byte[] fileBytes, bool overwriteExisting)
        {
            return Task.Run(() => { });
        }

        public void QueueMessage(Guid queueDeviceKey, ISerializableMessage message)
        {
        }

        public Task QueueMessageAsync(Guid queueDeviceKey, ISerializableMessage message)
        {
            return Task.Run(() => { });
        }

        public NugetSettings GetNugetSettings()
        {
            return new NugetSettings();
        }

        public void SetNugetSettings(NugetSettings settings)
        {
        }

        /// <summary>
        /// The Windows user name of the current process, without the domain.
        /// </summary>
        public string CurrentUser
        {
            get { return Environment.UserName; }
        }

        public bool IsNew
        {
            get { return false; }
        }

        #endregion
    }
}

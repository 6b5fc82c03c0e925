using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;

namespace Alrora.Core
{
  /// <summary>
  /// Base Class for new device factories
  /// </summary>
  public abstract class BaseDeviceFactory : IConfigurationFactory
  {
    /// <summary>
    /// Contains the status of the last device configuration load. Set to null when there was no load attempt or
    /// when the load was successfull. 
    /// The UI can then check if the load configuration worked on not. 
    /// </summary>
    public abstract string LoadConfigurationStatus { get; }

    /// <summary>
    /// Loads the generic device configuration settings
    /// </summary>
    /// <param name="configuration">Xml configuration</param>
    /// <returns>The load status</returns>
    public abstract string Load(string configuration);

    /// <summary>
    ///  Loads the device dependent device configuration
    /// </summary>
    /// <param name="configurationData">Device specific Xml data</param>
    /// <returns>The DeviceConfigurationBase derived class object that was created or null when it failed.</returns>
    public abstract INotifyPropertyChanged LoadConfiguration(string configurationData);

    /// <summary>
    /// Device specific configuration object
    /// </summary>
    public abstract object ConfigurationObject { get; set; }

    /// <summary>
    /// Returns the generic device configuration
    /// </summary>
    /// <returns>Device configuration as string. </returns>
    public abstract string GetConfiguration();

    /// <summary>
    /// Collection of add-on device controls.
    /// These will be placed on the mini UI and the main UI both.
    /// </summary>
    public abstract ObservableCollection<FrameworkElement> DeviceOverlays { get; }

    /// <summary>
    /// Device specific user interface. All device must specify this user interface!
    /// </summary>
    /// <param name="deviceUI">Device User Interface Parameters</param>
    /// <returns></returns>
    public abstract FrameworkElement GetUserInterface(IDeviceUIParams deviceUI);

    /// <summary>
    /// Device icon. All device must specify this user interface!
    /// </summary>
    public abstract BitmapImage DeviceImage { get; }

    /// <summary>
    /// Device icon. All device must specify this user interface!
    /// </summary>
    public abstract BitmapImage DeviceImageSmall { get; }

    /// <summary>
    /// Device category (may be used for search purpose)
    /// </summary>
    public abstract string[] Categories { get; }

    /// <summary>
    /// Device search keywords (may be used for search purpose)
    /// </summary>
    public abstract List<string> Keywords { get; }

    /// <summary>
    /// Returns true when the driver was started when clicked on the load device option in the devices tab.
    /// When this property is false the device needs to be loaded via simulate load device.
    /// </summary>
    public abstract bool LoadDeviceOnChannelLoad { get; }

    /// <summary>
    /// Is called after a device configuration is imported.
    /// </summary>
    /// <param name="keys">All keys that were renamed as part of the import. May be used to fix records in databases.</param>
    /// <returns></returns>
    public abstract bool OnAfterImport(Dictionary<Guid, Guid> keys);

    /// <summary>
    /// Is called to give the device a chance to warn about sensative data before exporting the data.
    /// </summary>
    /// <param name="configuration">Organizer config exported excluding devices. </param>
    /// <param name="warnings">Helper buffer to store the warnings</param>
    /// <returns>When nonempty string is returned the device is excluded from export. The returned string becomes part of the warning section.</returns>
    public abstract string OnBeforeExport(string configuration, StringBuilder warnings);
  };



}

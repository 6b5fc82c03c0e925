/*
 * Defines a device plugin with a diagnostics method, plus its configuration, its configuration
 * editor and the factory that ties them together. The factory builds the editor from its own
 * Configuration. The editor wraps that configuration and the UI parameters in a view model and
 * uses it as its DataContext. The configuration raises change notifications and reports validation
 * errors through IDataErrorInfo.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Alrora.Core;

namespace ProxySample1
{
 public interface IDiagnostics
 {
  string GetDiagnostics();
 }

 /// <summary>
 /// Registers the device under this name and description, with ProxySample1Factory supplying its UI
 /// and icon.
 /// </summary>
 [DevicePlugin("ProxySample1","Example of device proxying", DeviceDefinitionFlags.None, typeof(object), typeof(object), typeof(ProxySample1Factory))]
 public class ProxySample1 : BaseDevice<ProxySample1Configuration>, IDiagnostics
 {
  #region overrides

  public override void Start()
  {
  }


  public override void Stop()
  {
  }


  public override async Task ProcessMessageAsync(IMessageContext context, CancellationToken token)
  {
  }

  #endregion


  /// <summary>
  /// Environment.MachineName gives the name of the machine running this method, which is the text
  /// the view model shows after calling it through its proxy.
  /// </summary>
  [AllowInvocation]
  public string GetDiagnostics()
  {
   return Environment.MachineName;
  }
 }

 #region Device configuration UI

 public partial class ProxySample1UI 
 {
  #region constructors

  public ProxySample1UI()
  {
   XamlInitializer.Initialize(this);
  }


  /// <summary>
  /// Chains to the parameterless constructor so the XAML is initialized before the view model is
  /// assigned.
  /// </summary>
  public ProxySample1UI(ProxySample1Configuration config, IDeviceUIParams deviceUIParams) : this()
  {
   ProxySample1UIViewModel vm = new ProxySample1UIViewModel(config, deviceUIParams);
   DataContext = vm;
  }

  #endregion
 }

 public partial class ProxySample1UI : System.Windows.Controls.UserControl, IEmbeddedHelpFile
 {
  #region IEmbeddedHelpFile

  public string FileName => "http://xxx";

  public System.IO.Stream GetHelpFile()
  {
   return null;
  }

  public string Keyword => string.Empty;

  public string CachePath { get; set; }
  #endregion
 }

 #endregion


 [System.Runtime.Serialization.DataContract(IsReference = true)]
 public class ProxySample1Configuration : NotifyBase, System.ComponentModel.IDataErrorInfo
 {
  [System.Runtime.Serialization.DataMember]
  public string AConfigurationProperty
  {
   get
   {
    return m_AConfigurationProperty;
   }
   set
   {
    // Raises PropertyChanged only when the value actually changes.
    if (m_AConfigurationProperty != value)
    {
     m_AConfigurationProperty = value;
     RaisePropertyChanged("AConfigurationProperty");
    }
   }
  }

  public string Error
  {
   get
   {
    return null;
   }
  }

  /// <summary>
  /// Only AConfigurationProperty is validated. A 21-character value returns the message, while 20
  /// or fewer, or any other column name, returns null, which means valid.
  /// </summary>
  public string this[string columnName]
  {
   get
   {
    string result = null;
    switch (columnName)
    {
     case nameof(AConfigurationProperty):
      if (AConfigurationProperty.Length > 20)
       result = "AConfigurationProperty must be 20 characters or less.";
      break;
    }
    return result;
   }
  }

  /// <summary>
  /// Starts empty so the length check has a value before anything is set.
  /// </summary>
  string m_AConfigurationProperty = string.Empty;
 }

 public class ProxySample1Factory : BaseDeviceFactory<ProxySample1Configuration>
 {
  public override System.Windows.FrameworkElement GetUserInterface(IDeviceUIParams deviceUIParams)
  {
   return new ProxySample1UI(
    Configuration,
    deviceUIParams
   );
  }


  public override BitmapImage DeviceImage
  {
   get
   {
    BitmapImage img = new BitmapImage();
    img.BeginInit();
    // The resource name must match the embedded icon's name, and a new image is built on every
    // get.
    img.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(@"ProxySample1.DeviceIcon.png");
    img.EndInit();
    return img;
   }
  }


  public override string[] Categories => null;
 }
}

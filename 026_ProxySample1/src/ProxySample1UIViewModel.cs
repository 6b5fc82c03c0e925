/*
 * Backs the configuration UI and obtains a proxy for the device's IDiagnostics when it is
 * constructed. Running GetDiagnosticsCommand calls the proxy on a thread-pool thread and stores
 * the returned text in DiagnosticResult for binding.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alrora.Core;

namespace ProxySample1
{
 public class ProxySample1UIViewModel : ViewModelBase
 {
  public ProxySample1UIViewModel(ProxySample1Configuration config, IDeviceUIParams deviceUIParams)
  {
   m_Config = config;
   m_DeviceUIParams = deviceUIParams;

   m_Proxy = deviceUIParams.GetServerDeviceProxy<IDiagnostics>();
  }

  public ProxySample1Configuration Configuration => m_Config;

  /// <summary>
  /// Created on first access and reused afterwards.
  /// </summary>
  public System.Windows.Input.ICommand GetDiagnosticsCommand => m_GetDiagnosticsCommand ?? (m_GetDiagnosticsCommand = new RelayCommand(async (p) => { await GetDiagnostics(); }));

  async Task GetDiagnostics()
  {
   // Task.Run keeps the proxy call off the UI thread, so the setter raises PropertyChanged from a
   // pool thread.
   await Task.Run(() =>
   {
    DiagnosticResult = m_Proxy.GetDiagnostics();
   });
  }


  public string DiagnosticResult
  {
   get { return m_DiagnosticResult; }
   set
   {
    if (m_DiagnosticResult != value)
    {
     m_DiagnosticResult = value;
     RaisePropertyChanged();
    }
   }
  }

  #region private fields
  ProxySample1Configuration m_Config;
  IDeviceUIParams m_DeviceUIParams;
  IDiagnostics m_Proxy;
  RelayCommand m_GetDiagnosticsCommand;
  /// <summary>
  /// Shown until the first diagnostics call completes.
  /// </summary>
  private string m_DiagnosticResult = "Click to run the diagnostics";
  #endregion
 }
}

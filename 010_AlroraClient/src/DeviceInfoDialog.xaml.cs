using System.Windows;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Device;

namespace Alrora.Client
{
   /// <summary>
   /// Interaction logic for DeviceInfoDialog.xaml
   /// </summary>
   public partial class DeviceInfoDialog : Window
   {
      /// <summary>
      /// Binds the view directly to the given device view model, which supplies all the displayed
      /// details.
      /// </summary>
      public DeviceInfoDialog(DeviceVm deviceVm)
      {
         // Required to initialize variables
         InitializeComponent();
         DataContext = deviceVm;
      }

      private void Close_Click(object sender, RoutedEventArgs e)
      {
         Close();
      }
   }
}

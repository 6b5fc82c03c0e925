/*
 * Creates floating rafting windows through the base docking site and makes the application's main
 * window their owner.
 */
namespace Alrora.Device
{
   using System.Windows;
   using System.Windows.Controls;
   using ActiproSoftware.Windows.Controls.Docking;
   using ActiproSoftware.Windows.Controls.Docking.Primitives;

   public class EldetorDockSite : DockSite
   {
      protected override IRaftingWindow CreateRaftingWindow(RaftingHost raftingHost)
      {
         RaftingWindow window = base.CreateRaftingWindow(raftingHost) as RaftingWindow;
         if (window != null)
         {
            // A WPF owned window stays above its owner and is minimized and closed along with it.
            window.Owner = Application.Current.MainWindow;
         }
         return window;
      }
   }
}

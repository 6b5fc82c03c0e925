/*
 * Builds a WPF control that hands each tunnelling mouse wheel event to a shared helper.
 */
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Integrator.ManagementUi
{
  /// <summary>
  /// Interaction logic for ChannelControl.xaml
  /// </summary>
  public partial class ChannelControl
  {
    public ChannelControl()
    {
      InitializeComponent();
      // Replaces the event's sender with this control before forwarding.
      PreviewMouseWheel += (o, e) => PropagateMouseWheel(this, e);
    }

    private void PropagateMouseWheel(object o, System.Windows.Input.MouseWheelEventArgs e)
    {
      WPFHelpers.PropogateMouseWheel(o, e, this);
    }
  }
}

/*
 * A WPF user control for a template device builds a view model from the device configuration and
 * UI parameters and makes it the binding source. The info bar control and context menu items are
 * passed straight through from that view model's base device UI. The help members give no embedded
 * stream, a fixed web address, an empty keyword and a settable cache path.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Alrora.Device.CustomCodeDeviceV2;
using Alrora.Core;
using System.Windows;
using System.IO;

namespace Alrora.Device
{
    /// <summary>
    /// Interaction logic for TemplateDeviceUi.xaml
    /// </summary>
    public partial class TemplateDeviceUi : UserControl, IDeviceInfoControls, IDeviceContextMenuItems, IEmbeddedHelpFile
    {
        /// <summary>
        /// Only the two-argument constructor sets this, so after the parameterless constructor the
        /// two forwarding properties below would throw on access.
        /// </summary>
        private readonly TemplateDeviceViewModel _vm;

        private string _cachePath;

        public TemplateDeviceUi()
        {
            this.InitializeComponent();
        }

        public TemplateDeviceUi(WPFCustomCodeConfiguration config, IDeviceUIParams deviceUIParams) : this()
        {
            // Runs after InitializeComponent through this(), so the XAML bindings resolve against
            // this view model.
            DataContext = _vm = new TemplateDeviceViewModel(config, deviceUIParams);
        }

        public FrameworkElement DeviceInfobarControl
        {
            get { return _vm.BaseDeviceUi.DeviceInfobarControl; }
        }

        public List<MenuItem> DeviceContextMenuItems
        {
            get { return _vm.BaseDeviceUi.DeviceContextMenuItems; }
        }

        public virtual Stream GetHelpFile()
        {
            // Returns no embedded stream.
            return null;
        }

        public virtual string FileName
        {
            get
            {
                return "http://help.docs.example/devices/template/";
            }
        }

        public string Keyword
        {
            get { return string.Empty; }
        }

        public string CachePath
        {
            // Plain storage with no validation.
            get { return _cachePath; }
            set { _cachePath = value; }
        }
    }
}

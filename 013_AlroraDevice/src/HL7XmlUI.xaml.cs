/*
 * A WPF user control for HL7-to-XML device settings. Its constructor binds a view model built from
 * the configuration and UI parameters. It also hands out a button bar resource bound to that same
 * data context.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// Interaction logic for HL7XmlUI.xaml
    /// </summary>
    public partial class HL7XmlUI : UserControl, IDeviceInfoControls, IEmbeddedHelpFile
    {
        public HL7XmlUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to the parameterless constructor loads the XAML before the view model becomes
        /// the DataContext.
        /// </summary>
        public HL7XmlUI(HL7XmlConfiguration config, IDeviceUIParams deviceUIParams)
            : this()
        {
            DataContext = new HL7XmlViewModel(config, deviceUIParams);
        }

        #region IDevice Members

        public FrameworkElement DeviceInfobarControl
        {
            get
            {
                // The bar lives in Resources, outside the visual tree, so it cannot inherit
                // DataContext and gets it copied here on each read. A missing key or a
                // non-FrameworkElement value yields null.
                var buttonBar = Resources["ButtonBar"] as FrameworkElement;
                if (buttonBar != null)
                    buttonBar.DataContext = DataContext;
                return buttonBar;
            }
        }

        #endregion

        #region IEmbeddedHelpFile Members

        public virtual Stream GetHelpFile()
        {
            return null;
        }

        public virtual string FileName
        {
            get { return @"http://help.vendor.example/devices/hl7toxml/"; }
        }

        public string Keyword
        {
            get { return string.Empty; }
        }

        private string _cachePath;
        public string CachePath
        {
            get { return _cachePath; }
            set { _cachePath = value; }
        }
        #endregion

    }
}

/*
 * Code-behind for the XSL Transform device editor. It sets an XSLTransformDeviceViewModel as the
 * data context and exposes the button bar, the syntax editor and fixed help-file values through
 * the device interfaces.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core;

namespace Alrora.Device.XSLTransformDevice
{
    /// <summary>
    /// Interaction logic for XSLTransformUI.xaml
    /// </summary>
    public partial class XSLTransformDeviceUI :  UserControl, IDeviceInfoControls, IEmbeddedHelpFile
    {
        private string cachePath;

        public XSLTransformDeviceUI(XSLTransformDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            InitializeComponent();

            DataContext = new XSLTransformDeviceViewModel(config, deviceUIParams);
        }


        #region IDeviceControls Members

        public FrameworkElement DeviceInfobarControl
        {
            get
            {
                // Looked up on every read; the resource gets this control as its data context, and
                // a missing or non-FrameworkElement resource yields null.
                var control = Resources["ButtonBar"] as FrameworkElement;
                if (control != null)
                    control.DataContext = this;
                return control;
            }
        }

        #endregion

        public ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor XSLTEditor
        {
            get
            {
                return syntaxEditor;
            }
        }

        #region IEmbeddedHelpFile Members

        public virtual Stream GetHelpFile()
        {
            // No embedded help stream is supplied; the member is virtual, so a subclass can return
            // one.
            return null;
        }

        public virtual string FileName
        {
            get
            {
                return "http://help.example/devices/xslt/";
            }
        }

        public string Keyword
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only stores the path; nothing in this control reads it.
        /// </summary>
        public string CachePath
        {
            get
            {
                return cachePath;
            }
            set
            {
                cachePath = value;
            }
        }

        #endregion
    }
}

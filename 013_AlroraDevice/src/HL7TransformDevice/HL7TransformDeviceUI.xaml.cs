/*
 * A WPF control for an HL7 transform device. The constructor builds a view model from the
 * configuration, the root message viewer and the device UI parameters, and makes it the
 * DataContext. When the control loads, it pulls in the processed message as the inbound message
 * and turns single-stepping off. F10 advances one transform. The control also supplies a help
 * address, a button bar and the active path for condition completion.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.MessageViewers;
using Alrora.Share;
using Microsoft.Win32;

namespace Alrora.Device.HL7TransformDevice
{
    /// <summary>
    /// Interaction logic for HL7TransformDeviceUI.xaml
    /// </summary>
    public partial class HL7TransformDeviceUI : UserControl, IEmbeddedHelpFile, IDeviceInfoControls
	{
		#region [ Variable declarations]
		
		/// <summary>
		/// Only the parameterized constructor sets this, so handlers that use it depend on that
		/// constructor having run.
		/// </summary>
		private HL7TransformDeviceViewModel viewModel    = null;
        #endregion [ Variable declarations]

		#region [ Constructors ]
		
		public HL7TransformDeviceUI()
		{
			this.InitializeComponent();
		}
		
		/// <summary>	
		/// Initializes a new instance of the <see cref="HL7TransformDeviceUI" /> class.
		/// </summary>	
		public HL7TransformDeviceUI(HL7TransformDeviceConfiguration config, IDeviceUIParams deviceUIParams)
		: this()
		{
		    // RootMessageViewer exists here because this() has already called InitializeComponent;
		    // the same view model instance also backs the bindings.
		    this.DataContext = viewModel = new HL7TransformDeviceViewModel(config, this.RootMessageViewer, deviceUIParams);
            deviceUIParams.OnGlobalKeyDown += new EventHandler<KeyEventArgs>(deviceUIParams_OnGlobalKeyDown);
		
            this.Loaded += (s,e) =>
                {
                    IMessageContext mc = null;

                    // When ProcessMessageAsAck is true, no message is requested and InboundMessage
                    // keeps its previous value.
                    if (!viewModel.ProcessMessageAsAck)
                    {
                        mc = deviceUIParams.GetProcessedMessage(false);
                    }

                    if (mc != null)
                        this.viewModel.InboundMessage = mc.Message as HL7Message;

                    // Single-stepping is reset on every load, whichever branch ran above.
                    this.viewModel.IsSingleStepping = false;
                    
                };
		}

        private void deviceUIParams_OnGlobalKeyDown(object sender, RoutedEventArgs e)
        {
        }
		#endregion [ Constructors ]
		#region [ Methods ]
        #region [ Event Handlers ]
        private void TransformGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection is null, so scrolling is skipped.
            if (this.viewModel.SelectedTransformer != null)
            {
                this.TransformGrid.ScrollIntoView(this.viewModel.SelectedTransformer);
            }
        }
        #endregion [ Event Handlers ]

        #region IEmbeddedHelpFile Members

        /// <summary>
        /// No embedded stream is returned; FileName carries the help address instead.
        /// </summary>
        public virtual Stream GetHelpFile()
        {
            return null;
        }

        public virtual string FileName
        {
            get { return @"http://help.example/devices/hl7transformv1/"; }
        }

        public string Keyword
        {
            get { return string.Empty; }
        }

        public string CachePath
        {
            get;
            set;
        }

        #endregion

		#region [ Event Handlers ]
        private void ConditionCompletionListOpened(object sender, CompletionListEventArg e)
        {
            try
            {
                // The current node in the root viewer takes priority; the selected transformer's
                // path is the fallback.
                var x = this.viewModel.RootViewer.CurrentNode;
                if (x != null)
                {
                    e.ActivePath = this.viewModel.RootViewer.CurrentNode.Path;

                }
                else
                {
                    e.ActivePath = this.viewModel.SelectedTransformer.Path;
                }
            }
            catch { }
        }
        #endregion [ Event Handlers ]

        #region IDeviceInfoControls Members

        public System.Windows.FrameworkElement DeviceInfobarControl
        {
            get { 
                // A missing resource, or one that is not a FrameworkElement, yields null;
                // otherwise the same resource instance gets the view model as its DataContext on
                // each read.
                var control = this.Resources["ButtonBar"] as FrameworkElement;
                if (control == null)
                    return null;
                control.DataContext= this.viewModel;
                return control;
            }
        }

        #endregion

        private void hl7TransformDevice_KeyDown(object sender, KeyEventArgs e)
        {
            // SystemKey is checked as well since F10 is reported as a system key.

            switch (e.Key)
            {
                case Key.F10:
                    break;
                default:
                    {
                        // When Key is not F10, the key still counts if SystemKey is F10; any other
                        // key returns unhandled and keeps routing.
                        switch(e.SystemKey)
                        {
                            case Key.F10:break;
                            default: return;
                        }
                        break;
                    }
            }


            this.viewModel.StepNextTransform();
            // Marking the event handled stops further routing of the F10 press.
            e.Handled = true;


        }
        #endregion [ Methods ]
    }
}

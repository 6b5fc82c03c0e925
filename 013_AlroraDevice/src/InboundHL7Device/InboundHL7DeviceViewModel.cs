/*
 * A WPF view model for the inbound HL7 device's configuration editor. The constructor gets a
 * server-side device proxy and starts looking up the HL7 log location without waiting for it. It
 * then subscribes to the configuration's PropertyChanged event, so edits to string replacements
 * re-run duplicate checking. That check adds or removes one entry in the shared ValidationErrors
 * collection. The embedded transform editor, its toolbar and the two commands are each built on
 * first access and cached in fields.
 */
using System;

using System.ComponentModel;

using System.Linq;

using System.Windows.Controls;

using System.Windows.Input;

using Alrora.Core;

using Alrora.Device.HL7TransformDevice;




namespace Alrora.Device.InboundHL7Device
{
    public class InboundHL7DeviceViewModel : ViewModelBase
    {
        private readonly InboundHL7DeviceConfiguration _config;
        private readonly IDeviceUIParams _deviceUIParams;
        private readonly IInboundHL7Device _serverDevice;

        private HL7TransformDeviceUI _transformUI;
        private StackPanel _transformToolbar;

        private RelayCommand _generateCertCommand;
        private RelayCommand _openLogFolderCommand;
        private string _hl7LogLocation;


        public InboundHL7DeviceViewModel(InboundHL7DeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _config = config;
            _deviceUIParams = deviceUIParams;
            // The proxy is used here only for the log location lookup.
            _serverDevice = deviceUIParams.GetServerDeviceProxy<IInboundHL7Device>();

            SetHl7LogLocation();

            _config.PropertyChanged += _config_PropertyChanged;
        }


        /// <summary>
        /// This is async void, so the constructor returns before the location arrives, and an
        /// exception thrown by the server call is logged here.
        /// </summary>
        private async void SetHl7LogLocation()
        {
            try
            {
                // Assigning through the property raises PropertyChanged, so bindings update when
                // the value arrives. Until then it is null, and OpenLogFolderCommand does nothing.
                HL7LogLocation = await _serverDevice.GetHl7LogLocationAsync();
            }
            catch (Exception ex)
            {
                _deviceUIParams.Logger.Write(EventSeverity.Error, 0, "HL7 log location lookup failed: {0}", ex.GetExceptionChain(false));
            }
        }




        public InboundHL7DeviceConfiguration Config
        {
            get { return _config; }
        }


        private void ValidateInput()
        {
            try
            {
                // This removes only entries this method added earlier, which are marked by the
                // private ValidationException type, so errors from other sources stay. Without it,
                // each pass would add another entry.
                _deviceUIParams.ValidationErrors.Remove(e => e.Exception is ValidationException);

                string errors = string.Empty;

                // Clearing every row first means a row that is no longer a duplicate loses its
                // marker.
                _config.StringReplacements.ForEach(e => { e.ValidationError = null; });

                foreach (var item in _config.StringReplacements)
                {
                    if (string.IsNullOrWhiteSpace(item.StringToReplace))
                        continue;

                    // This counts rows with a non-empty StringToReplace whose RegexMatchString
                    // equals this row's, ignoring case. The row itself is included, so a count
                    // above 1 means another row matches. For example, rows "abc" and "ABC" each
                    // count 2, and both are marked. A row whose StringToReplace is only whitespace
                    // is skipped above but still counted here.
                    if (_config.StringReplacements.Where(e => !String.IsNullOrEmpty(e.StringToReplace)).Count(e => String.Compare(e.RegexMatchString, item.RegexMatchString, StringComparison.OrdinalIgnoreCase) == 0) > 1)
                    {
                        item.ValidationError = "Duplicate In Value";
                        // Every duplicate carries the same text, so one message is enough for the
                        // summary error.
                        if (String.IsNullOrEmpty(errors))
                            errors = item.ValidationError;
                    }
                }

                if (!String.IsNullOrEmpty(errors))
                    _deviceUIParams.ValidationErrors.Add(new ValidationError(new DataErrorValidationRule(), this, errors.Trim(), new ValidationException()));
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so nothing propagates back into the code
                // that raised PropertyChanged.
                _deviceUIParams.Logger.Write(EventSeverity.Error, 0, "String replacement validation routine failed: {0}", ex.GetExceptionChain(false));
            }
        }



        public HL7TransformDeviceUI TransformUI
        {
            get
            {
                if (_transformUI == null)
                {
                    // The editor wraps Config.TransformConfiguration, and its view model is
                    // switched to ProcessMessageAsAck. The cast assumes its DataContext is an
                    // HL7TransformDeviceViewModel.
                    _transformUI = new HL7TransformDeviceUI(Config.TransformConfiguration, _deviceUIParams);
                    ((HL7TransformDeviceViewModel)_transformUI.DataContext).ProcessMessageAsAck = true;
                }

                return _transformUI;
            }
        }


        public StackPanel TransformToolbar
        {
            get {
                if (_transformToolbar == null)
                {
                    // If the info bar control is not a StackPanel, the field stays null and this
                    // lookup runs again on every get.
                    IDeviceInfoControls infoBar = TransformUI;
                    if (infoBar != null)
                    {
                        _transformToolbar = infoBar.DeviceInfobarControl as System.Windows.Controls.StackPanel;

                        if (_transformToolbar != null)
                            _transformToolbar.Background = System.Windows.Media.Brushes.Transparent;
                    }
                }

                return _transformToolbar;
            }
        }


        public bool IsRunningOnServer
        {
            get { return _deviceUIParams.IsRunningOnServer; }
        }


        public ICommand GenerateSslCertificateCommand
        {
            get {
                // Both refusal branches show the same message and stop before the wait cursor is
                // set. The finally block still clears the cursor.
                return _generateCertCommand ?? (_generateCertCommand = new RelayCommand(p =>
                {
                    try
                    {
                        if (!IsRunningOnServer)
                        {
                            MessageDialog.Show("The client application must be running with elevated priviliges on the same machine as the Alrora service to be able to generate valid certificates.", "Elevated Privileges Required", false, MessageDialogStyle.Ok, true);
                            return;
                        }
                        else if (!_deviceUIParams.IsRunningWithElevatedPriviliges)
                        {
                            MessageDialog.Show("The client application must be running with elevated priviliges on the same machine as the Alrora service to be able to generate valid certificates.", "Elevated Privileges Required", false, MessageDialogStyle.Ok, true);
                            return;
                        }

                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                        // A fresh random password protects the new PFX, and both are stored in the
                        // configuration together. The certificate is valid from seven days ago to
                        // twenty years ahead.
                        Config.X509Password = Guid.NewGuid().ToString();
                        Config.SslCertificateBytes = Certificate.CreateSelfSignCertificatePfx("CN=Alrora_SslMllp", DateTime.Now.AddDays(-7), DateTime.Now.AddYears(20), Config.X509Password);
                    }
                    catch (Exception ex)
                    {
                        MessageDialog.Show(string.Format("Certificate generation failed: {0}", ex.Message), "Operation Failed", true, MessageDialogStyle.Ok, true);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }, c => true));
            }
        }


        public ICommand OpenLogFolderCommand
        {
            get {
                return _openLogFolderCommand ?? (_openLogFolderCommand = new RelayCommand(p =>
                {
                    try
                    {
                        // A blank location, for example while the async lookup is still pending,
                        // opens nothing.
                        if (!String.IsNullOrWhiteSpace(HL7LogLocation))
                            System.Diagnostics.Process.Start("explorer.exe", HL7LogLocation);
                    }
                    catch (Exception ex)
                    {
                        DisplayErrorDialog(ex);
                    }
                },
                    c => _deviceUIParams.IsRunningOnServer)); // Only enable when running in process internal to server, don't deal with remote cases.
            }
        }


        public string HL7LogLocation
        {
            get {
                return _hl7LogLocation;
            }
            set {
                // PropertyChanged is raised only when the value actually changes.
                if (_hl7LogLocation != value)
                {
                    _hl7LogLocation = value;
                    RaisePropertyChanged("HL7LogLocation");
                }
            }
        }


        private void _config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to UseRegex also re-runs validation, even though the duplicate check reads
            // only StringToReplace and RegexMatchString.
            if (e.PropertyName == "StringReplacements" || e.PropertyName == "StringToReplace" || e.PropertyName == "UseRegex")
            {
                ValidateInput();
            }
        }


        /// <summary>
        /// An empty marker type that lets ValidateInput find and remove its own entries in
        /// ValidationErrors.
        /// </summary>
        private class ValidationException : Exception { }
    }
}

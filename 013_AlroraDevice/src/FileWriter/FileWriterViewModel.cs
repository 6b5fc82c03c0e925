/*
 * Backs the file writer settings form by wrapping the FileWriterConfiguration and device UI
 * parameters passed in by the view, exposing layout state for bindings and turning commands into
 * edits of that configuration. Visibility, row height and selection properties notify bindings
 * only when a value changes. Condition commands add to or remove from the configuration's
 * HighLimitConditions list, with deletion acting on SelectedCondition. The certificate command
 * reads a user-chosen certificate file and stores its subject and exported bytes in the
 * configuration, reporting any failure through an error dialog.
 */
namespace Alrora.Device.FileWriter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows;
    using System.Windows.Input;

    using Alrora.Core;
    using Alrora.Share;

    using Microsoft.Win32;

    public class FileWriterViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared with the view, which writes encrypted passwords straight into it, so edits from
        /// both sides land in the same object.
        /// </summary>
        private readonly FileWriterConfiguration config;
        private readonly IDeviceUIParams        deviceUIParams;

        public FileWriterViewModel(FileWriterConfiguration config, IDeviceUIParams deviceUIParams)
        {
            this.config         = config;
            this.deviceUIParams = deviceUIParams;
        }

        #region Methods and Properties

        public Window MainWindow 
        { 
            get
            {
                // Read from the application each time rather than cached.
                return Application.Current.MainWindow;
            }
        }
        /// <summary>
        /// The UserData folder under the assembly root directory, rebuilt on every read.
        /// </summary>
        public string DefaultTempPath { get { return Path.Combine(AssemblyResolver.RootDirectory, "UserData"); } }

        public FileWriterConfiguration Config
        {
            get { return this.config; }
        }

        public IDeviceUIParams DeviceUIParams
        {
            get { return this.deviceUIParams; }
        }

        #region Visibilities

        /// <summary>
        /// Left at the enum default, Visible, so the options, conditions and purging sections start
        /// shown, while ContextVariableVisibility starts Collapsed.
        /// </summary>
        private Visibility optionsVisibility;

        public Visibility OptionsVisibility
        {
            get { return this.optionsVisibility; }
            set
            {
                // Equal values return early so bindings are not notified by a set that changes
                // nothing; each property in this region keeps the same guard.
                if (this.optionsVisibility == value)
                {
                    return;
                }

                this.optionsVisibility = value;
                // The string must match the property name exactly or bound controls will not
                // refresh.
                RaisePropertyChanged("OptionsVisibility");
            }
        }

        private Visibility conditionsVisibility;

        public Visibility ConditionsVisibility
        {
            get { return this.conditionsVisibility; }
            set
            {
                if (this.conditionsVisibility == value)
                {
                    return;
                }
                this.conditionsVisibility = value;
                RaisePropertyChanged("ConditionsVisibility");
            }
        }

        private Visibility purgingVisibility;

        public Visibility PurgingVisibility
        {
            get { return this.purgingVisibility; }
            set
            {
                if (this.purgingVisibility == value)
                {
                    return;
                }
                this.purgingVisibility = value;
                RaisePropertyChanged("PurgingVisibility");
            }
        }

        private GridLength fileNameRowHeight = GridLength.Auto;

        public GridLength FileNameRowHeight
        {
            get { return this.fileNameRowHeight; }
            set
            {
                if (this.fileNameRowHeight == value)
                {
                    return;
                }

                this.fileNameRowHeight = value;
                RaisePropertyChanged("FileNameRowHeight");
            }
        }

        private HighLimitCondition selectedCondition;

        public HighLimitCondition SelectedCondition
        {
            get { return this.selectedCondition; }
            set
            {
                if (this.selectedCondition == value)
                {
                    return;
                }
                this.selectedCondition = value;
                RaisePropertyChanged("SelectedCondition");
            }
        }

        private Visibility contextVariableVisibility = Visibility.Collapsed;

        public Visibility ContextVariableVisibility
        {
            get { return this.contextVariableVisibility; }
            set
            {
                if (this.contextVariableVisibility == value)
                {
                    return;
                }

                this.contextVariableVisibility = value;
                RaisePropertyChanged("ContextVariableVisibility");
            }
        }

        #endregion

        #region Commands

        private RelayCommand addConditionCommand;
        public ICommand AddConditionCommand
        {
            get
            {
                // Built on first read and reused afterwards; it can always execute, and its
                // parameter is turned into a string to choose the condition type.
                return this.addConditionCommand ?? (this.addConditionCommand = new RelayCommand(p => this.AddCondition(p.ToString()), k => true));
            }
        }

        void AddCondition(string conditionType)
        {
            // Only these four exact names add a condition, so "FileAgeCondition" appends a new
            // FileAgeCondition while "fileagecondition" or any other text adds nothing; a null
            // parameter throws in ToString before reaching here.
            switch (conditionType)
            {
                case "FileSizeCondition":
                    this.Config.HighLimitConditions.Add(new FileSizeCondition());
                    break;

                case "MessageCountCondition":
                    this.Config.HighLimitConditions.Add(new MessageCountCondition());
                    break;

                case "FileAgeCondition":
                    this.Config.HighLimitConditions.Add(new FileAgeCondition());
                    break;

                case "RolloverCondition":
                    this.Config.HighLimitConditions.Add(new RolloverCondition());
                    break;
            }
        }

        private RelayCommand deleteConditionCommand;
        public ICommand DeleteConditionCommand
        {
            // Executable only while a condition is selected, so the command never calls
            // DeleteCondition with a null selection.
            get { return this.deleteConditionCommand ?? (this.deleteConditionCommand = new RelayCommand(p => this.DeleteCondition(), p => this.SelectedCondition != null)); }
        }

        void DeleteCondition()
        {
            this.Config.HighLimitConditions.Remove(this.SelectedCondition);
        }

        private RelayCommand loadCertificateCommand;
        public ICommand LoadCertificateCommand
        {
            get { return this.loadCertificateCommand ?? (this.loadCertificateCommand = new RelayCommand(p => this.LoadCertificate(), p => true)); }
        }

        void LoadCertificate()
        {
            try
            {
                var openFileDialog = new OpenFileDialog { Filter = "Certificate|*.cer;*.crt;*.der", Multiselect = false, Title = "Choose the certificate file to use" };
                bool? selectedFileName = openFileDialog.ShowDialog();
                // Both Cancel (false) and a dialog closed with no result (null) return here and
                // leave the configuration untouched.
                if (selectedFileName != true)
                {
                    return;
                }
                // Loading from the chosen file throws on a missing or unreadable certificate, and
                // the catch below handles it before any configuration field changes.
                X509Certificate cert   = X509Certificate.CreateFromCertFile(openFileDialog.FileName);
                this.Config.CertificateName  = cert.Subject;
                // X509ContentType.Cert exports the certificate alone in DER form, and those bytes
                // are what the configuration keeps.
                this.Config.CertificateBytes = cert.Export(X509ContentType.Cert, "EXPORT_PASSWORD_PLACEHOLDER");
            }
            catch (Exception ex)
            {
                // Failures from the dialog, loading or export go to DisplayErrorDialog instead of
                // escaping the command.
                this.DisplayErrorDialog(ex);
            }
        }

        #endregion

        #endregion
    }
}

/*
 * Models one step of the installer's task list as an observable object. TaskMethod receives the
 * configuration and the task itself, so it can report progress through Status and Error. Their
 * setters raise change notifications for bound UI.
 */
using System;
using System.Windows.Media;
using Alrora.Core;
using Alrora.Share;


namespace InstallWizardControl
{
    public class InstallationTask : NotifyBase
    {
        private string m_Status;
        private string m_Error;

        public Action<InstallConfiguration, InstallationTask> TaskMethod { get; set; }

        public string Task { get; set; }

        public bool CanContinueIfErrored { get; set; }

        /// <summary>
        /// Notifies only on an actual change. "Complete" turns the brush green and "Failed" turns
        /// it red; any other text leaves the brush as it was, so going from "Failed" to another
        /// status stays red.
        /// </summary>
        public string Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    RaisePropertyChanged("Status");

                    if (m_Status == "Complete")
                    {
                        StatusBrush = Brushes.Green;
                    }
                    else if (m_Status =="Failed")
                    {
                        StatusBrush = Brushes.Red;
                    }
                }
            }
        }

        public string Error
        {
            get { return m_Error; }
            set
            {
                if (m_Error != value)
                {
                    m_Error = value;
                    RaisePropertyChanged("Error");
                }
            }
        }

        /// <summary>
        /// Starts black and changes through the Status setter or by direct assignment.
        /// </summary>
        private Brush m_StatusBrush = Brushes.Black;

        public Brush StatusBrush
        {
            get { return m_StatusBrush; }
            set
            {
                if (m_StatusBrush != value)
                {
                    m_StatusBrush = value;
                    RaisePropertyChanged("StatusBrush");
                }
            }
        }
    }
}

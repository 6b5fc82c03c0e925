using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.FileWriter
{
    [DataContract(IsReference = true)]
    public class FileAgeCondition : HighLimitCondition, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Starts at DateTime.MinValue and is replaced with the file's creation time the first time
        /// a new path is seen while that file exists.
        /// </summary>
        private DateTime fileCreated = DateTime.MinValue;
        private string currentFilePath;
        private object userControl; // object, so the condition loads on hosts without WPF

        public override string Name
        {
            get { return "File Age Condition"; }
        }

        /// <summary>
        /// The creation time is read from disk only when the path changes and is cached after that.
        /// The limit is reached only when the age is strictly greater than MaxFileAge minutes.
        /// </summary>
        public override bool IsAtHighLimit(FileContext context)
        {
            // If the current path doesn't match the last path...
            if (currentFilePath != context.CurrentFilePath)
            {
                // Store the new path.
                this.currentFilePath = context.CurrentFilePath;

                // Only attempt to derive a new stored creation time if the file exists;
                // otherwise, we might get a false positive for a retry that occurred
                // after a failed file close attempt.
                if (System.IO.File.Exists(this.currentFilePath))
                {
                    // Derive the stored creation time of the current file.
                    var info = new System.IO.FileInfo(this.currentFilePath);
                    this.fileCreated = info.CreationTimeUtc;
                }
                else
                {
                    // No file, don't check time.
                    return false;
                }
            }

            // Get the range between the stored file created and now.
            var range = DateTime.UtcNow.Subtract(this.fileCreated);

            // See whether we are over the max age condition value.
            return Math.Abs(range.TotalMinutes) > this.MaxFileAge;
        }

        /// <summary>
        /// Seconds left until the age limit. Example: MaxFileAge 60 and a file created 45 minutes
        /// ago give 3600 - 2700 = 900. The result is negative once the file is older than the
        /// limit.
        /// </summary>
        public override int ReevaluateInSeconds(FileContext context)
        {
            return (MaxFileAge * 60) - (int)DateTime.UtcNow.Subtract(context.FileInfo.CreationTimeUtc).TotalSeconds;
        }

        public override object TableCellControl
        {
            get
            {
                // Built on first access and then reused for this condition instance.
                if (this.userControl == null)
                    this.userControl = new FileAgeUI();
                return (FrameworkElement)userControl;
            }
        }

        [DataMember]
        public int MaxFileAge
        {
            get { return this.maxFileAge; }
            set
            {
                if (this.maxFileAge != value)
                {
                    this.maxFileAge = value;
                    base.RaisePropertyChanged("MaxFileAge");
                }
            }
        }
        /// <summary>
        /// Minutes; the default of 60 rolls the file over hourly.
        /// </summary>
        private int maxFileAge = 60;

        #region V2 IDataErrorInfo Validation

        public string Error { get { return "Validation Error"; } }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxFileAge":
                    {
                        // 60 * 24 = 1440, so the allowed range is one minute to one day.
                        if (MaxFileAge < 1 || MaxFileAge > (60 * 24))
                            return "Age must be between 1 and 1440 minutes (max 24 hours).";
                        break;
                    }
                }
                // A null result means the column is valid; other columns never report an error.
                return null;
            }
        }

        #endregion

    }
}

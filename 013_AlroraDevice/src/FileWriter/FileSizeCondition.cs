/*
 * Decides when the current file has grown past a configured size in kilobytes by comparing the
 * open stream's length in bytes with MaxFileSize times 1024. The limit is a serializable data
 * member. Changing it raises change notices for itself and for its MB display text. IDataErrorInfo
 * flags values outside 1 to 1024000.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.FileWriter
{
    [DataContract(IsReference = true)]
    public class FileSizeCondition : HighLimitCondition, System.ComponentModel.IDataErrorInfo
    {
        private object userControl; // object, so the condition loads on hosts without WPF

        public override string Name
        {
            get { return "File Size Condition"; }
        }

        public override bool IsAtHighLimit(FileContext context)
        {
            // With no open stream the limit is never reported as reached. For example, the default
            // 10240 gives a threshold of 10485760 bytes.
            return context.CurrentFileStream != null ? (context.CurrentFileStream.Length >= (this.MaxFileSize * 1024)) : false;
        }

        public override int ReevaluateInSeconds(FileContext context)
        {
            // Size does not change with elapsed time, so the largest int is returned as the
            // interval.
            return int.MaxValue;
        }

        public override object TableCellControl
        {
            get
            {
                // The control is built on the first read, and the same instance is returned
                // afterwards.
                if (this.userControl == null)
                    this.userControl = new FileSizeInline();
                return (FrameworkElement)userControl;
            }
        }

        [DataMember]
        public int MaxFileSize
        {
            get { return this.maxFileSize; }
            set
            {
                if (this.maxFileSize != value)
                {
                    this.maxFileSize = value;
                    base.RaisePropertyChanged("MaxFileSize");
                    // SizeInMB is derived from MaxFileSize, so bindings to it are told to refresh
                    // too. For example, the default 10240 displays as "(10.0 MB)".
                    base.RaisePropertyChanged("SizeInMB");
                }
            }
        }
        private int maxFileSize = 1024 * 10;

        /// <summary>
        /// Gets the size in MB.
        /// </summary>
        public string SizeInMB
        {
            get { return String.Format("({0} MB)", ((double)this.MaxFileSize / 1024).ToString("0.0")); }
        }

        #region V2 IDataErrorInfo Validation

        public string Error { get { return "Validation Error"; } }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxFileSize":
                        {
                            if (MaxFileSize < 1 || MaxFileSize > (1024 * 1000))
                                return "Size must be between 1 and 1024000 (1 gigabyte).";
                            break;
                        }
                }
                return null;
            }
        }

        #endregion

    }
}

using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Rolls the file over once a day at the configured time: a file started before the last
    /// rollover time is complete.
    /// </summary>
    [DataContract(IsReference = true)]
    public class RolloverCondition : HighLimitCondition, System.ComponentModel.IDataErrorInfo
    {
        private object userControl; // object, so the condition loads on hosts without WPF
        private TimeSpan rolloverTime = TimeSpan.Zero;

        public override string Name
        {
            get { return "Rollover Condition"; }
        }

        /// <summary>Time of day (local time) at which the file rolls over.</summary>
        [DataMember]
        public TimeSpan RolloverTime
        {
            get { return this.rolloverTime; }
            set
            {
                if (this.rolloverTime != value)
                {
                    this.rolloverTime = value;
                    base.RaisePropertyChanged("RolloverTime");
                }
            }
        }

        public override bool IsAtHighLimit(FileContext context)
        {
            if (context.FileInfo == null || !context.FileInfo.Exists) return false;
            return context.FileInfo.CreationTime < LastRollover(DateTime.Now);
        }

        public override int ReevaluateInSeconds(FileContext context)
        {
            return (int)Math.Ceiling((LastRollover(DateTime.Now).AddDays(1) - DateTime.Now).TotalSeconds);
        }

        private DateTime LastRollover(DateTime now)
        {
            var today = now.Date + RolloverTime;
            return today <= now ? today : today.AddDays(-1);
        }

        public override object TableCellControl
        {
            get
            {
                if (this.userControl == null)
                {
                    var box = new TextBox();
                    box.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("RolloverTime") { Source = this, ValidatesOnDataErrors = true });
                    this.userControl = box;
                }
                return (FrameworkElement)this.userControl;
            }
        }

        public string Error { get { return "Validation Error"; } }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "RolloverTime" && (RolloverTime < TimeSpan.Zero || RolloverTime >= TimeSpan.FromDays(1)))
                    return "The rollover time must be a time of day between 00:00 and 23:59.";
                return null;
            }
        }
    }
}

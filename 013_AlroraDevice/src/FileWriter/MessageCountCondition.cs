/*
 * Reports the high limit once the file context's message count reaches a configured maximum, which
 * defaults to 1000. The maximum is a serializable data member and raises a change notice only when
 * it actually changes. Through IDataErrorInfo, the editor is told about values outside 1 to
 * 1000000 for the MaxMessageCount column.
 */
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.FileWriter
{
    [DataContract]
    public class MessageCountCondition : HighLimitCondition, System.ComponentModel.IDataErrorInfo
    {
        private object userControl; // object, so the condition loads on hosts without WPF

        public override string Name
        {
            get { return "Message Count Condition"; }
        }

        [DataMember]
        public int MaxMessageCount
        {
            get { return this.maxMessageCount; }
            set
            {
                // Assigning the value it already holds raises no change notice.
                if (this.maxMessageCount != value)
                {
                    this.maxMessageCount = value;
                    base.RaisePropertyChanged("MaxMessageCount");
                }
            }
        }
        private int maxMessageCount = 1000;

        public override bool IsAtHighLimit(FileContext context)
        {
            // The comparison is inclusive, so with the default 1000 the limit is hit when the
            // thousandth message is counted.
            return context.MessageCount >= this.MaxMessageCount;
        }

        public override int ReevaluateInSeconds(FileContext context)
        {
            // The count does not advance with elapsed time, so the largest int is returned as the
            // interval.
            return int.MaxValue;
        }

        public override object TableCellControl
        {
            get
            {
                if (this.userControl == null)
                    this.userControl = new MessageCountUI();
                return (FrameworkElement)userControl;
            }
        }


        #region V2 IDataErrorInfo Validation

        public string Error { get { return "Validation Error"; } }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxMessageCount":
                        {
                            if (MaxMessageCount < 1 || MaxMessageCount > 1000000)
                                return "Size must be between 1 and 1000000.";
                            break;
                        }
                }
                // Any other column name, or an in-range value, returns null, which means no error.
                return null;
            }
        }

        #endregion

    }
}

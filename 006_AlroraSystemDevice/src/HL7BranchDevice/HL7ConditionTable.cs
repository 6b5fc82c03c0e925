#region Systemusing

using System;
using System.Text;
using System.Windows.Markup;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share.Entity;

#endregion

namespace Alrora.SystemDevice.HL7BranchDevice
{
    [DataContract]
    public class HL7ConditionTable : NotifyBase
    {
        private string _name = "New Table";
        private HL7Path _messagePath = new HL7Path("MSH-3");

        

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public HL7Path MessagePath
        {
            get { return _messagePath; }
            set
            {
                if (_messagePath != value)
                {
                    _messagePath = value;
                    RaisePropertyChanged("MessagePath");
                }
            }
        }

        private string _freeText = null;

        [DataMember]
        public string FreeText
        {
            get { return _freeText; }
            set
            {
                if (_freeText != value)
                {
                    _freeText = value;
                    RaisePropertyChanged("FreeText");
                }
            }
        }

        public string InExpression
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FreeText))
                    return "FALSE";

                var inExpression = new StringBuilder(MessagePath.ToString() + " IN (");
                foreach (var s in FreeText.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrWhiteSpace(s))
                        inExpression.Append(string.Format("'{0}',", s.Replace("\\", "\\\\").Replace("'", "\\'")));
                }
                if (inExpression[inExpression.Length - 1] == ',')
                    inExpression.Remove(inExpression.Length - 1, 1);
                return inExpression.Append(")").ToString();
            }
        }
    }
}

using System.Runtime.Serialization;
using System.Windows;
using Alrora.Core;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// A condition that decides when the file being written is complete and is handed on (closed,
    /// moved or uploaded) so the next message starts a new file.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class HighLimitCondition : NotifyBase
    {
        private int _rowIndex;

        public abstract string Name { get; }

        /// <summary>True when the current file is full.</summary>
        public abstract bool IsAtHighLimit(FileContext context);

        /// <summary>Seconds until the condition must be checked again without a new message.</summary>
        public abstract int ReevaluateInSeconds(FileContext context);

        /// <summary>The editor of the condition shown in the conditions table.</summary>
        /// <summary>The WPF FrameworkElement shown in the conditions table (object so the condition loads without WPF).</summary>
        public abstract object TableCellControl { get; }

        /// <summary>Position of the condition in the conditions table.</summary>
        public int RowIndex
        {
            get { return _rowIndex; }
            set { if (_rowIndex != value) { _rowIndex = value; RaisePropertyChanged("RowIndex", true, false); } }
        }

        /// <summary>Clears what the condition remembered of earlier files; called when the device starts.</summary>
        public virtual void Reset()
        {
        }
    }
}

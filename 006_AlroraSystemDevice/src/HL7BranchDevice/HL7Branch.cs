using System;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share.Expression;

namespace Alrora.SystemDevice.HL7BranchDevice
{
    /// <summary>
    /// One branch of the HL7 Branch device: when its condition holds for a message, the message is
    /// sent to DestinationQueue (a queue device of another channel, or pass-through).
    /// </summary>
    [DataContract]
    public class HL7Branch : NotifyBase
    {
        private bool _isEnabled;
        private Guid _destinationQueue;
        private bool _isValidDestination = true;
        private ExpressionEvaluator _conditionExpression;

        [DataMember]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        [DataMember]
        public Guid DestinationQueue
        {
            get { return _destinationQueue; }
            set
            {
                if (_destinationQueue != value)
                {
                    _destinationQueue = value;
                    RaisePropertyChanged(nameof(DestinationQueue));
                }
            }
        }

        /// <summary>
        /// The branch condition; an empty condition is "ALWAYS".
        /// </summary>
        [DataMember]
        public ExpressionEvaluator ConditionExpression
        {
            get { return _conditionExpression ?? (ConditionExpression = new ExpressionEvaluator { DefaultExpression = "ALWAYS", IsCondition = true }); }
            set
            {
                if (_conditionExpression != null)
                    _conditionExpression.PropertyChanged -= ConditionExpressionChanged;
                _conditionExpression = value;
                if (_conditionExpression != null)
                    _conditionExpression.PropertyChanged += ConditionExpressionChanged;
                RaisePropertyChanged(nameof(BindingExpression));
            }
        }

        /// <summary>
        /// The condition text the editor binds to.
        /// </summary>
        public string BindingExpression
        {
            get { return ConditionExpression.Expression; }
            set
            {
                if (ConditionExpression.Expression != value)
                {
                    ConditionExpression.Expression = value;
                    RaisePropertyChanged(nameof(BindingExpression));
                }
            }
        }

        /// <summary>
        /// False when the destination is not one of the known queues (set by the editor's validation).
        /// </summary>
        public bool IsValidDestination
        {
            get { return _isValidDestination; }
            set
            {
                if (_isValidDestination != value)
                {
                    _isValidDestination = value;
                    RaisePropertyChanged(false, nameof(IsValidDestination));
                }
            }
        }

        private void ConditionExpressionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Validate")
                RaisePropertyChanged(false, "Validate");
        }
    }
}

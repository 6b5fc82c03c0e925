using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Error count of a channel or device over the last 30 minutes (view ErrorsLast30Minutes).
    /// </summary>
    [DataContract(IsReference = true)]
    [Serializable]
    public partial class ErrorsLast30Minutes : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private Guid _channelKey;
        private Guid? _deviceKey;
        private int _errorCountLast30Min;
        private long _inputValidationErrors;
        private long _inputRunTimeErrors;
        private long _outputValidationErrors;
        private long _outputRunTimeErrors;

        [DataMember]
        public Guid ChannelKey
        {
            get { return _channelKey; }
            set
            {
                if (value == _channelKey) return;
                _channelKey = value;
                OnPropertyChanged("ChannelKey");
            }
        }

        [DataMember]
        public Guid? DeviceKey
        {
            get { return _deviceKey; }
            set
            {
                if (value == _deviceKey) return;
                _deviceKey = value;
                OnPropertyChanged("DeviceKey");
            }
        }

        [DataMember]
        public int ErrorCountLast30Min
        {
            get { return _errorCountLast30Min; }
            set
            {
                if (value == _errorCountLast30Min) return;
                _errorCountLast30Min = value;
                OnPropertyChanged("ErrorCountLast30Min");
            }
        }

        [DataMember]
        public long InputValidationErrors
        {
            get { return _inputValidationErrors; }
            set
            {
                if (value == _inputValidationErrors) return;
                _inputValidationErrors = value;
                OnPropertyChanged("InputValidationErrors");
            }
        }

        [DataMember]
        public long InputRunTimeErrors
        {
            get { return _inputRunTimeErrors; }
            set
            {
                if (value == _inputRunTimeErrors) return;
                _inputRunTimeErrors = value;
                OnPropertyChanged("InputRunTimeErrors");
            }
        }

        [DataMember]
        public long OutputValidationErrors
        {
            get { return _outputValidationErrors; }
            set
            {
                if (value == _outputValidationErrors) return;
                _outputValidationErrors = value;
                OnPropertyChanged("OutputValidationErrors");
            }
        }

        [DataMember]
        public long OutputRunTimeErrors
        {
            get { return _outputRunTimeErrors; }
            set
            {
                if (value == _outputRunTimeErrors) return;
                _outputRunTimeErrors = value;
                OnPropertyChanged("OutputRunTimeErrors");
            }
        }
    }
}

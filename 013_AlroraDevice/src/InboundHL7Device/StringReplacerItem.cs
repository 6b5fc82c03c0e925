using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Alrora.Core;

namespace Alrora.Device.InboundHL7Device
{
    /// <summary>
    /// One text replacement applied to each received message before it is parsed. The text is
    /// matched literally unless UseRegex is set.
    /// </summary>
    [DataContract(IsReference = true)]
    public class StringReplacerItem : NotifyBase
    {
        private string _stringToReplace;
        private string _replaceWith;
        private bool _useRegex;
        private string _validationError;

        [DataMember]
        public string StringToReplace
        {
            get { return _stringToReplace; }
            set { if (_stringToReplace != value) { _stringToReplace = value; RaisePropertyChanged("StringToReplace"); } }
        }

        [DataMember]
        public string ReplaceWith
        {
            get { return _replaceWith; }
            set { if (_replaceWith != value) { _replaceWith = value; RaisePropertyChanged("ReplaceWith"); } }
        }

        [DataMember]
        public bool UseRegex
        {
            get { return _useRegex; }
            set { if (_useRegex != value) { _useRegex = value; RaisePropertyChanged("UseRegex"); } }
        }

        /// <summary>The pattern used for matching: the text itself as a regex, or escaped.</summary>
        public string RegexMatchString
        {
            get { return UseRegex ? StringToReplace : Regex.Escape(StringToReplace ?? string.Empty); }
        }

        public string ValidationError
        {
            get { return _validationError; }
            set { if (_validationError != value) { _validationError = value; RaisePropertyChanged("ValidationError"); } }
        }

        public string Apply(string message)
        {
            if (string.IsNullOrEmpty(StringToReplace)) return message;
            return Regex.Replace(message, RegexMatchString, ReplaceWith ?? string.Empty);
        }
    }
}

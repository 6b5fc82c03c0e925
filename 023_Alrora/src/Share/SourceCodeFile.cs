/*
 * Pairs a file path with its source text and notifies bound listeners when either one changes to a
 * different value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Alrora.Share
{
    /// <summary>
    /// SourceCodeFile
    /// </summary>
    public class SourceCodeFile : INotifyPropertyChanged
    {
        private string _path;

        /// <summary>
        /// Path
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    _path = value;
                    // CallerMemberName supplies "Path" here and "SourceCode" in the setter below,
                    // so the setters pass no name.
                    OnPropertyChanged();
                }
            }
        }

        private string _sourceCode; 

        /// <summary>
        /// SourceCode
        /// </summary>
        public string SourceCode
        {
            get { return _sourceCode; }
            set
            {
                if (_sourceCode != value)
                {
                    _sourceCode = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

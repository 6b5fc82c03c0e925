using System.ComponentModel;

namespace Alrora.Core
{
    /// <summary>
    /// PropertyChanged arguments that also tell listeners whether the change makes the owning
    /// channel dirty (needing a save). Cached instances are shared, so the flag is set before each
    /// raise.
    /// </summary>
    public class EldetorPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public EldetorPropertyChangedEventArgs(string propertyName, bool triggersDirty)
            : base(propertyName)
        {
            MakesChannelDirty = triggersDirty;
        }

        public bool MakesChannelDirty { get; set; }
    }
}

using System.IO;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// One recorded edit to a message: where it happened, what kind of change it was, the values
    /// before and after, and an optional note.
    /// </summary>
    public class ChangeEvent
    {
        /// <summary>
        /// Gets the path in the message that has changed.
        /// </summary>
        public HL7Path Path { get; internal set; }
        /// <summary>
        /// Gets the type of change that has occured.
        /// </summary>
        public ChangeType ChangeType { get; set; }
        /// <summary>
        /// Gets the new value of the node.
        /// </summary>
        public string CurrentValue { get; internal set; }
        /// <summary>
        /// Gets the previous value of the node.
        /// </summary>
        public string PreviousValue { get; internal set; }
        /// <summary>
        /// Gets the text note for the change.
        /// </summary>
        public string Note { get; internal set; }

        /// <summary>
        /// Renders one tab-separated line in the order path, type, previous value, current value,
        /// note. Path must be set, or this throws.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}", Path.ToString(false, false), ChangeType,  PreviousValue, CurrentValue, Note);
        }
    }
}

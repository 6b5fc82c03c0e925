using System;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Per-file event data; File and Exception are set only inside the assembly, while handlers set
    /// ProcessInstruction and the delay.
    /// </summary>
    public class ProcessFileEventArgs : EventArgs
    {
        public ProcessFileEventArgs(FileInformation info) { File = info; }

        public FileInformation File { get; internal set; }

        public MessageReaderProcessInstructionType ProcessInstruction { get; set; }

        /// <summary>
        /// Not used for File handlers, used to slow down device after successful commit to SQl message queue (Frequncy >= 50)
        /// </summary>
        public int DelayInSecondsUntilNextDirectoryScan { get; set; }

        /// <summary>
        /// If exception occured during processing it will be stored in this property.
        /// </summary>
        public Exception Exception { get; internal set; }
    }

    
}

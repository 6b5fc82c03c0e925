using System;

namespace Alrora
{
    /// <summary>
    /// A worker process of an execution group, as raised when it has started.
    /// </summary>
    public class ProcessEventArgs : EventArgs
    {
        public ProcessEventArgs(Guid executionGroup, int processId)
        {
            ExecutionGroup = executionGroup;
            ProcessId = processId;
        }

        public Guid ExecutionGroup { get; }

        public int ProcessId { get; }
    }
}

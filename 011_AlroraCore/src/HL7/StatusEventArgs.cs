using System;

namespace Alrora.Core
{
    /// <summary>
    /// Progress of a long running operation; a handler sets StopRequested to end it early.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        /// <summary>Reported once the operation has finished</summary>
        public static StatusEventArgs End
        {
            get { return new StatusEventArgs { PercentComplete = 100 }; }
        }

        public StatusEventArgs()
        {
        }

        public StatusEventArgs(string status, int percentComplete, int maximum)
        {
            Status = status;
            PercentComplete = percentComplete;
            Maximum = maximum;
        }

        public string Status { get; private set; }

        public string Message { get; set; }

        public int Maximum { get; private set; }

        public int PercentComplete { get; set; }

        public bool StopRequested { get; set; }
    }

    /// <summary>
    /// Outcome of an asynchronous operation passed to its OperationCompleted callback.
    /// </summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        public Exception Error { get; set; }

        public object Result { get; set; }

        public object UserState { get; set; }
    }
}

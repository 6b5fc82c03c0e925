/*
 * Carries the retry count and the exception for an error, and lets whoever receives it answer by
 * setting ShouldRetry and SleepTime. TotalRetries and Exception are fixed by the constructor.
 */
using System;

namespace Alrora.Core
{
    public class ErrorEventArgs
    {
        #region Private Members
        private int _totalRetries;
        private bool _shouldRetry;
        private TimeSpan _sleepTime;
        private Exception _exception;
        #endregion

        #region Constructor
        public ErrorEventArgs(int totalRetries, Exception ex)
        {
            TotalRetries = totalRetries;
            Exception = ex;
            // The wait defaults to five seconds, while ShouldRetry keeps its default of false
            // until a receiver sets it.
            SleepTime = TimeSpan.FromSeconds (5);
        }
        #endregion

        #region Properties
        public int TotalRetries
        {
            get { return _totalRetries; }
            private set { _totalRetries = value; }
        }
        public bool ShouldRetry
        {
            get { return _shouldRetry; }
            set { _shouldRetry = value; }
        }

        public TimeSpan SleepTime
        {
            get { return _sleepTime; }
            set { _sleepTime = value; }
        }

        public Exception Exception
        {
            get { return _exception; }
            private set { _exception = value; }
        }
        #endregion
    }
}

using System;
using System.Diagnostics;

namespace Alrora.Device.FileWriter
{
    /// <summary>
    /// Timing is held internally: StartTimer restarts the stopwatch from zero, so ElapsedTime
    /// covers only the last start and stop.
    /// </summary>
    public class AfterProcessFileEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the number of minutes/seconds elapsed.
        /// </summary>
        public TimeSpan ElapsedTime { get { return _sw.Elapsed; } }

        /// <summary>
        /// Gets the file location to which the file was written.
        /// </summary>
        public string DestinationFilePath { get; internal set; }

        private readonly Stopwatch _sw = new Stopwatch();

        internal void StartTimer()
        {
            _sw.Restart();
        }

        internal void StopTimer()
        {
            _sw.Stop();
        }
    }
}

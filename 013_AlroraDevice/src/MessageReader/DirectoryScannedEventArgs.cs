using System;
using System.Collections.Generic;

namespace Alrora.Device.MessageReader
{
    /// <summary>
    /// Result of one directory scan, handed to handlers that may change the delay or stop
    /// processing of the listed files.
    /// </summary>
    public class DirectoryScannedEventArgs : EventArgs
    {
        public List<FileInformation> Files { get; set; }

        /// <summary>
        /// The device will sleep for x seconds before scanning the directory again.
        /// </summary>
        public int DelayInSecondsUntilNextDirectoryScan { get; set; }

        /// <summary>
        /// If true processing of files in file list stop and next directory scan will happen after 
        /// the PollInterval has elapsed.
        /// </summary>
        public bool Abort { get; set; }

        /// <summary>
        /// Will clear all variables in this instance.
        /// </summary>
        public void Clear()
        {
            // Resets the instance so it can be reused for the next scan without carrying over the
            // previous result.
            Files = null;
            DelayInSecondsUntilNextDirectoryScan = 0;
            Abort = false;
        }
    }
}

/*
 * Event data for a failure on a file: FilePath, Exception and WasCanceled can only be set inside
 * this assembly, while any handler can set SleepTime and SkipFile.
 */
using System;

namespace Alrora.Device.FileWriter
{
    public class ProcessFileErrorArgs : EventArgs
    {
        /// <summary>
        /// MinValue means the delay is unset, so the getter returns 30 seconds; assigning MinValue
        /// explicitly also yields 30 seconds.
        /// </summary>
        TimeSpan sleepTime = TimeSpan.MinValue;
        string filePath;

        public string FilePath
        {
            get { return filePath; }
            internal set { filePath = value; }
        }

        bool wasCanceled;

        public bool WasCanceled
        {
            get { return wasCanceled; }
            internal set { wasCanceled = value; }
        }

        Exception exception;

        public Exception Exception
        {
            get { return exception; }
            internal set { exception = value; }
        }
        public TimeSpan SleepTime 
        { 
            get 
            { 
                if(sleepTime == TimeSpan.MinValue) 
                    return TimeSpan.FromSeconds(30); 
                return sleepTime; 
            } 
            set 
            { 
                sleepTime = value; 
            } 
        }
        bool skipFile;

        public bool SkipFile
        {
            get { return skipFile; }
            set { skipFile = value; }
        }
    }
}

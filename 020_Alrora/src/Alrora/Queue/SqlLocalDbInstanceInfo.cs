/*
 * Holds a snapshot of one LocalDB instance's state as GetInstanceState fills it. The setters are
 * internal, so only this assembly fills it, and LastError carries any failure met while reading
 * it.
 */
using System;
using System.Collections.Generic;

namespace Alrora.Queue
{
    /// <summary>
    /// DataTransferObject for LocalDb SqlLocalDb Info
    /// </summary>
    public class SqlLocalDbInstanceInfo
    {
        public string Name { get; internal set; }
        public string SharedName { get; internal set; }
        public bool Exists { get; internal set; }
        public bool IsShared { get; internal set; }
        public bool IsRunning { get; internal set; }
        public string OwnerSid { get; internal set; }
        public string NamedPipe { get; internal set; }

        public Exception LastError { get; internal set; }
    }
}

/*
 * Carries an instance's names, existence, sharing and running flags, owner SID, named pipe and
 * last exception; every setter is internal, so code outside this assembly can only read them.
 */
using System;

namespace Alrora.Provisioning
{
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

#region Systemusing

using System;

#endregion

namespace Alrora.SystemDevice.DatabaseMaintenance
{
    public class InfoMessageEvent
    {
        public InfoMessageEvent(string message, bool isError)
        {
            Message = message;
            IsError = isError;
            CreatedDateTime = DateTime.Now;
        }

        public string Message { get; private set; }

        public bool IsError { get; private set; }

        public DateTime CreatedDateTime { get; private set; }
    }
}

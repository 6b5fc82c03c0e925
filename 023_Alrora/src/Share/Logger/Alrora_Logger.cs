using NLog;
using NLog.Targets;
using Alrora.Share.Broker;

namespace Alrora.Share.Logger
{
    // NOTE: This is a delegate to intercept logs that you want to pass to a destination such as another sever, rep, etc.
    public delegate void LogDelegate(object sender, NLog.LogEventInfo info);
}

// Stand-in for the Topshelf package (not served here): HostFactory.New builds a Host from the
// configuration the program applies; Host.Run runs the service class in the console.
using System;

namespace Topshelf
{
    public static class HostFactory
    {
        public static Host New(Action<HostConfigurator> configureCallback)
        {
            var configurator = new HostConfigurator();
            configureCallback(configurator);
            return new Host(configurator);
        }
    }

    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1,
        ServiceControlRequestFailed = 2,
        UnhandledServiceException = 3,
    }

    public interface HostSettings
    {
        string ServiceName { get; }
        string DisplayName { get; }
        string Description { get; }
    }
}

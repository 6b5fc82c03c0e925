// Stand-in for Topshelf's HostConfigurator and recovery configurator: keeps the settings and the
// command line the program applies.
using System;
using Topshelf.ServiceConfigurators;

namespace Topshelf
{
    public class HostConfigurator : HostSettings
    {
        internal ServiceConfiguratorBase ServiceConfigurator;
        internal string CommandLine;

        public string ServiceName { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        internal string Account { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configureCallback) where T : class
        {
            var configurator = new ServiceConfigurator<T>();
            configureCallback(configurator);
            ServiceConfigurator = configurator;
        }

        public void ApplyCommandLine(string commandLine) { CommandLine = commandLine; }
        public void SetServiceName(string name) { ServiceName = name; }
        public void SetDisplayName(string name) { DisplayName = name; }
        public void SetDescription(string description) { Description = description; }
        public void RunAsLocalSystem() { Account = "LocalSystem"; }
        public void RunAsNetworkService() { Account = "NetworkService"; }
        public void StartAutomatically() { }
        public void EnableShutdown() { }

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configureCallback)
        {
            configureCallback(new ServiceRecoveryConfigurator());
        }
    }

    /// <summary>Recovery options belong to the Windows service manager; they are accepted and kept.</summary>
    public class ServiceRecoveryConfigurator
    {
        public int RestartDelayMinutes { get; private set; }
        public int ResetPeriodDays { get; private set; }

        public ServiceRecoveryConfigurator RestartService(int delayInMinutes) { RestartDelayMinutes = delayInMinutes; return this; }
        public void SetResetPeriod(int days) { ResetPeriodDays = days; }
    }
}

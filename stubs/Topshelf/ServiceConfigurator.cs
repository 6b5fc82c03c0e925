// Stand-in for Topshelf.ServiceConfigurators.ServiceConfigurator<T>: how the service class is
// built, started and stopped.
using System;

namespace Topshelf.ServiceConfigurators
{
    public abstract class ServiceConfiguratorBase
    {
        internal abstract object Construct(HostSettings settings);
        internal abstract void Start(object service);
        internal abstract void Stop(object service);
    }

    public class ServiceConfigurator<T> : ServiceConfiguratorBase where T : class
    {
        private Func<HostSettings, T> _factory;
        private Action<T> _start;
        private Action<T> _stop;

        public void ConstructUsing(Func<HostSettings, T> serviceFactory) { _factory = serviceFactory; }
        public void WhenStarted(Action<T> start) { _start = start; }
        public void WhenStopped(Action<T> stop) { _stop = stop; }

        internal override object Construct(HostSettings settings) { return _factory(settings); }
        internal override void Start(object service) { _start?.Invoke((T)service); }
        internal override void Stop(object service) { _stop?.Invoke((T)service); }
    }
}

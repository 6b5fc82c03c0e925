// Stand-in for the Ninject package: a small container with Bind/To/ToConstant/Rebind/Get/TryGet and singleton scope.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        IBindingToSyntax<T> Bind<T>();

        IBindingToSyntax<T> Rebind<T>();

        /// <summary>Resolves a service; throws when it has no binding or more than one.</summary>
        object Get(Type service);

        /// <summary>Resolves a service; null when it has no binding or more than one.</summary>
        object TryGet(Type service);
    }

    public interface IBindingToSyntax<T>
    {
        IBindingInSyntax<T> To<TImplementation>() where TImplementation : T;

        IBindingInSyntax<T> ToConstant<TImplementation>(TImplementation value) where TImplementation : T;
    }

    public interface IBindingInSyntax<T>
    {
        void InSingletonScope();
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message)
            : base(message)
        {
        }
    }

    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel)
        {
            return (T)kernel.Get(typeof(T));
        }

        public static T TryGet<T>(this IKernel kernel)
        {
            return (T)kernel.TryGet(typeof(T));
        }
    }

    public class StandardKernel : IKernel
    {
        private readonly object sync = new object();
        private readonly Dictionary<Type, List<Binding>> bindings = new Dictionary<Type, List<Binding>>();

        public IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding<T>(this);
            lock (sync)
            {
                List<Binding> list;
                if (!bindings.TryGetValue(typeof(T), out list))
                    bindings.Add(typeof(T), list = new List<Binding>());
                list.Add(binding);
            }
            return binding;
        }

        public IBindingToSyntax<T> Rebind<T>()
        {
            lock (sync)
                bindings.Remove(typeof(T));
            return Bind<T>();
        }

        public object Get(Type service)
        {
            string error;
            var result = Resolve(service, out error);
            if (error != null)
                throw new ActivationException(error);
            return result;
        }

        public object TryGet(Type service)
        {
            string error;
            try
            {
                return Resolve(service, out error);
            }
            catch (ActivationException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            lock (sync)
                bindings.Clear();
        }

        private object Resolve(Type service, out string error)
        {
            Binding[] matches;
            lock (sync)
            {
                List<Binding> list;
                matches = bindings.TryGetValue(service, out list) ? list.ToArray() : new Binding[0];
            }

            error = null;
            if (matches.Length == 1)
                return matches[0].Resolve();

            // An unbound concrete class is created itself (self-binding).
            if (matches.Length == 0 && !service.IsAbstract && !service.IsInterface && !service.IsValueType && service != typeof(string))
                return Create(service);

            error = matches.Length == 0
                ? string.Format("No matching bindings are available for {0}.", service)
                : string.Format("More than one matching bindings are available for {0}.", service);
            return null;
        }

        /// <summary>Creates a type through its public constructor with the most parameters it can resolve.</summary>
        internal object Create(Type type)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var arguments = new object[parameters.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length && ok; i++)
                {
                    arguments[i] = TryGet(parameters[i].ParameterType);
                    ok = arguments[i] != null;
                }
                if (ok)
                    return ctor.Invoke(arguments);
            }
            throw new ActivationException(string.Format("No constructor of {0} can be satisfied.", type));
        }

        private abstract class Binding
        {
            public abstract object Resolve();
        }

        private class Binding<T> : Binding, IBindingToSyntax<T>, IBindingInSyntax<T>
        {
            private readonly StandardKernel kernel;
            private Type implementation = typeof(T);
            private object constant;
            private bool hasConstant;
            private bool singleton;

            public Binding(StandardKernel kernel)
            {
                this.kernel = kernel;
            }

            public IBindingInSyntax<T> To<TImplementation>() where TImplementation : T
            {
                implementation = typeof(TImplementation);
                return this;
            }

            public IBindingInSyntax<T> ToConstant<TImplementation>(TImplementation value) where TImplementation : T
            {
                constant = value;
                hasConstant = true;
                return this;
            }

            public void InSingletonScope()
            {
                singleton = true;
            }

            public override object Resolve()
            {
                if (hasConstant)
                    return constant;
                if (!singleton)
                    return kernel.Create(implementation);
                lock (this)
                {
                    if (!hasConstant)
                    {
                        constant = kernel.Create(implementation);
                        hasConstant = true;
                    }
                    return constant;
                }
            }
        }
    }
}

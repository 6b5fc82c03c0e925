// Stand-in for Microsoft.Owin (Microsoft.Owin.Builder.AppBuilder): collects middleware and chains it into one AppFunc.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Builder
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            var component = middleware as Func<AppFunc, AppFunc>;
            if (component == null)
                throw new NotSupportedException("Middleware must be a Func<AppFunc, AppFunc>.");
            _middleware.Add(component);
            return this;
        }

        /// <summary>Chains the middleware in the order added; the end of the chain answers 404.</summary>
        public AppFunc Build()
        {
            AppFunc app = env => { env["owin.ResponseStatusCode"] = 404; return Task.FromResult(0); };
            for (var i = _middleware.Count - 1; i >= 0; i--)
                app = _middleware[i](app);
            return app;
        }
    }
}

// Stand-in for the Owin package (IAppBuilder): the builder a startup class configures.
using System.Collections.Generic;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        /// <summary>Adds a middleware: a Func&lt;AppFunc, AppFunc&gt; that wraps the next component.</summary>
        IAppBuilder Use(object middleware, params object[] args);
    }
}

// Stand-in for Microsoft.Owin.Cors (CorsOptions, UseCors): answers cross-origin requests.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        /// <summary>Allows every origin, header and method.</summary>
        public static readonly CorsOptions AllowAll = new CorsOptions();
    }
}

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, Microsoft.Owin.Cors.CorsOptions options)
        {
            return app.Use(new Func<AppFunc, AppFunc>(next => env =>
            {
                var context = new OwinContext(env);
                if (!context.Request.Headers.ContainsKey("Origin"))
                    return next(env);
                context.Response.Headers["Access-Control-Allow-Origin"] = new[] { "*" };
                if (context.Request.Method == "OPTIONS")
                {
                    context.Response.Headers["Access-Control-Allow-Methods"] = new[] { "GET, POST, OPTIONS" };
                    context.Response.Headers["Access-Control-Allow-Headers"] = new[] { "*" };
                    context.Response.StatusCode = 204;
                    return Task.FromResult(0);
                }
                return next(env);
            }));
        }
    }
}

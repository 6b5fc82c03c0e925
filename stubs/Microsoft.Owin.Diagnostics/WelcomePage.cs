// Stand-in for Microsoft.Owin.Diagnostics (UseWelcomePage): answers every request that reaches it with a welcome page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class WelcomePageExtensions
    {
        public static IAppBuilder UseWelcomePage(this IAppBuilder app)
        {
            return app.Use(new Func<AppFunc, AppFunc>(next => env =>
            {
                var context = new OwinContext(env);
                context.Response.ContentType = "text/html; charset=utf-8";
                return context.Response.WriteAsync("<!DOCTYPE html><html><head><title>Welcome</title></head><body><h1>Welcome</h1><p>The OWIN host is running.</p></body></html>");
            }));
        }
    }
}

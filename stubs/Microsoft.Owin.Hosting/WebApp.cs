// Stand-in for Microsoft.Owin.Hosting (WebApp.Start) with the HttpListener server of Microsoft.Owin.Host.HttpListener:
// finds the Startup class, builds its pipeline and serves it on the given address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Owin.Builder;
using Owin;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class WebApp
    {
        /// <summary>Starts a server on <paramref name="url"/> with the loaded class named Startup; dispose to stop it.</summary>
        public static IDisposable Start(string url)
        {
            var startup = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetExportedTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(t => t.Name == "Startup" && t.GetMethod("Configuration", new[] { typeof(IAppBuilder) }) != null);
            if (startup == null)
                throw new EntryPointNotFoundException("No Startup class with Configuration(IAppBuilder) was found.");

            var builder = new AppBuilder();
            startup.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(Activator.CreateInstance(startup), new object[] { builder });
            return new HttpListenerServer(url, builder.Build());
        }

        private sealed class HttpListenerServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly AppFunc _app;
            private readonly string _pathBase;

            public HttpListenerServer(string url, AppFunc app)
            {
                _app = app;
                var prefix = url.EndsWith("/") ? url : url + "/";
                var hostEnd = prefix.IndexOf('/', prefix.IndexOf("//", StringComparison.Ordinal) + 2);
                _pathBase = prefix.Substring(hostEnd).TrimEnd('/');
                _listener.Prefixes.Add(prefix);
                _listener.Start();
                _listener.BeginGetContext(OnContext, null);
            }

            private void OnContext(IAsyncResult result)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.EndGetContext(result);
                    _listener.BeginGetContext(OnContext, null);
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
                Task.Run(() => Process(context));
            }

            private async Task Process(HttpListenerContext context)
            {
                var request = context.Request;
                var response = context.Response;
                try
                {
                    var path = request.Url.AbsolutePath;
                    if (_pathBase.Length > 0 && path.StartsWith(_pathBase, StringComparison.OrdinalIgnoreCase))
                        path = path.Substring(_pathBase.Length);
                    var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                    foreach (string key in request.Headers)
                        requestHeaders[key] = request.Headers.GetValues(key);
                    var responseHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                    var body = new MemoryStream();
                    var env = new Dictionary<string, object>(StringComparer.Ordinal)
                    {
                        ["owin.RequestMethod"] = request.HttpMethod,
                        ["owin.RequestScheme"] = request.Url.Scheme,
                        ["owin.RequestPathBase"] = _pathBase,
                        ["owin.RequestPath"] = path.Length == 0 ? "/" : path,
                        ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                        ["owin.RequestHeaders"] = requestHeaders,
                        ["owin.RequestBody"] = request.InputStream,
                        ["owin.ResponseHeaders"] = responseHeaders,
                        ["owin.ResponseBody"] = body,
                        ["owin.ResponseStatusCode"] = 200,
                    };
                    await _app(env);

                    response.StatusCode = (int)env["owin.ResponseStatusCode"];
                    foreach (var header in responseHeaders)
                    {
                        if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            response.ContentType = header.Value[0];
                        else
                            response.Headers[header.Key] = string.Join(",", header.Value);
                    }
                    response.ContentLength64 = body.Length;
                    body.Position = 0;
                    await body.CopyToAsync(response.OutputStream);
                }
                catch (Exception)
                {
                    try { response.StatusCode = 500; } catch { }
                }
                finally
                {
                    try { response.Close(); } catch { }
                }
            }

            public void Dispose()
            {
                try { _listener.Stop(); } catch { }
                _listener.Close();
            }
        }
    }
}

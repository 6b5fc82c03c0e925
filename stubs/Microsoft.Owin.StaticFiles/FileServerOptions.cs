// Stand-in for Microsoft.Owin.StaticFiles (FileServerOptions, StaticFileOptions, UseFileServer, UseStaticFiles): serves files with default documents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;

namespace Microsoft.Owin.StaticFiles
{
    public class FileServerOptions
    {
        public PathString RequestPath { get; set; } = PathString.Empty;
        public IFileSystem FileSystem { get; set; }
    }

    public class StaticFileOptions
    {
        public PathString RequestPath { get; set; } = PathString.Empty;
        public IFileSystem FileSystem { get; set; }
    }
}

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class FileServerExtensions
    {
        private static readonly string[] DefaultFiles = { "default.htm", "default.html", "index.htm", "index.html" };

        public static IAppBuilder UseFileServer(this IAppBuilder app, Microsoft.Owin.StaticFiles.FileServerOptions options)
        {
            return app.Use(Serve(options.RequestPath, options.FileSystem ?? new PhysicalFileSystem("."), true));
        }

        public static IAppBuilder UseStaticFiles(this IAppBuilder app, Microsoft.Owin.StaticFiles.StaticFileOptions options)
        {
            return app.Use(Serve(options.RequestPath, options.FileSystem ?? new PhysicalFileSystem("."), false));
        }

        private static Func<AppFunc, AppFunc> Serve(PathString requestPath, IFileSystem fileSystem, bool defaultFiles)
        {
            return next => env =>
            {
                var context = new OwinContext(env);
                if (context.Request.Method != "GET" && context.Request.Method != "HEAD")
                    return next(env);
                if (!context.Request.Path.StartsWithSegments(requestPath, out var subpath))
                    return next(env);
                var sub = subpath.Value ?? string.Empty;
                string file = null;
                if (sub.Length == 0 || sub.EndsWith("/"))
                {
                    if (defaultFiles)
                        foreach (var name in DefaultFiles)
                            if (fileSystem.TryGetFileInfo(sub + name, out file))
                                break;
                            else
                                file = null;
                }
                else if (!fileSystem.TryGetFileInfo(sub, out file))
                    file = null;
                if (file == null)
                    return next(env);
                context.Response.ContentType = ContentType(file);
                var bytes = File.ReadAllBytes(file);
                return context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            };
        }

        private static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".htm": case ".html": return "text/html; charset=utf-8";
                case ".js": return "application/javascript";
                case ".css": return "text/css";
                case ".json": return "application/json";
                case ".png": return "image/png";
                case ".ico": return "image/x-icon";
                default: return "application/octet-stream";
            }
        }
    }
}

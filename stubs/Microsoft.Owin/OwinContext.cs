// Stand-in for Microsoft.Owin (OwinContext, OwinRequest, OwinResponse): typed access to the OWIN environment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public class OwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Environment = environment;
            Request = new OwinRequest(environment);
            Response = new OwinResponse(environment);
        }

        public IDictionary<string, object> Environment { get; }
        public OwinRequest Request { get; }
        public OwinResponse Response { get; }
    }

    public class OwinRequest
    {
        private readonly IDictionary<string, object> _env;

        public OwinRequest(IDictionary<string, object> env) { _env = env; }

        public string Method => (string)_env["owin.RequestMethod"];
        public PathString Path => new PathString((string)_env["owin.RequestPath"]);
        public string QueryString => (string)_env["owin.RequestQueryString"];
        public IDictionary<string, string[]> Headers => (IDictionary<string, string[]>)_env["owin.RequestHeaders"];

        /// <summary>The value of one query parameter, or null.</summary>
        public string Query(string name)
        {
            foreach (var pair in (QueryString ?? string.Empty).Split('&'))
            {
                var i = pair.IndexOf('=');
                var key = i < 0 ? pair : pair.Substring(0, i);
                if (string.Equals(Uri.UnescapeDataString(key), name, StringComparison.OrdinalIgnoreCase))
                    return i < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
            }
            return null;
        }
    }

    public class OwinResponse
    {
        private readonly IDictionary<string, object> _env;

        public OwinResponse(IDictionary<string, object> env) { _env = env; }

        public int StatusCode
        {
            get => _env.TryGetValue("owin.ResponseStatusCode", out var v) ? (int)v : 200;
            set => _env["owin.ResponseStatusCode"] = value;
        }

        public IDictionary<string, string[]> Headers => (IDictionary<string, string[]>)_env["owin.ResponseHeaders"];

        public string ContentType
        {
            get => Headers.TryGetValue("Content-Type", out var v) ? v[0] : null;
            set => Headers["Content-Type"] = new[] { value };
        }

        public Stream Body => (Stream)_env["owin.ResponseBody"];

        public Task WriteAsync(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            return Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}

/*
 * Adapts a Razor ITemplate to IRazorContext, passing its view bag, virtual path and generated
 * source straight through.
 */
using System;
using Xipton.Razor;

namespace Alrora.Share
{
    public class RazorContext : IRazorContext
    {
        private readonly ITemplate _template;

        public RazorContext(ITemplate template)
        {
            _template = template;
        }

        /// <summary>
        /// Strips leading and trailing U+FEFF byte order mark characters from the rendered output.
        /// </summary>
        public string Result { get { return _template.Result.Trim('\uFEFF');} }

        public object ViewBag { get { return _template.ViewBag; }}

        public string Path { get {return _template.VirtualPath; }}

        public string GeneratedSourceCode { get { return _template.GeneratedSourceCode; }}
    }

}

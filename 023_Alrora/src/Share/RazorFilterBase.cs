/*
 * Wraps a RazorMachine that compiles and renders Razor templates against this program's control
 * assemblies. The constructor fills default references and namespaces, and callers may add to them
 * and queue templates before calling Initialize, which builds the machine from those lists. After
 * that, RegisterTemplate adds templates without their license comment block, Execute renders one
 * by path into a RazorContext, and Dispose releases the machine.
 */
using System;
using System.Collections.Generic;
using System.Web.Razor;
using Xipton.Razor;
using Xipton.Razor.Core.Generator.VB;
using Alrora.Core;
using Alrora.Core.Controls;

namespace Alrora.Share
{
    public class RazorEngine : IDisposable
    {
        RazorMachine _machine;

        public RazorEngine() 
        {
            References = new List<string>();
            // The assembly locations of these types go to the Razor compiler so that templates can
            // use the program's controls.
            References.Add(typeof(WpfTextEditor).Assembly.Location);
            References.Add(typeof(WpfCheckbox).Assembly.Location);
            References.Add(typeof(Alrora.Core.BaseCustomDevice).Assembly.Location);
            References.Add(typeof(BaseWpfControl).Assembly.Location);
            References.Add(typeof(Xipton.Razor.LiteralString).Assembly.Location);
            Namespaces = new List<string>();
            Namespaces.Add(@"System");
            Namespaces.Add(@"System.Collections");
            Namespaces.Add(@"System.Collections.Generic");
            Namespaces.Add(@"System.IO");
            Namespaces.Add(@"System.Linq");
            Namespaces.Add(@"System.Text");
            Namespaces.Add(@"System.Web");
            Namespaces.Add(@"Alrora.Core");
            Namespaces.Add(@"Alrora.Core.Controls");
            Templates = new List<Tuple<string, string>>();
        }

        public Language Language { get; private set; }
        public bool HtmlEncode { get; private set; }
        public bool IncludeSource { get; private set; }
        public List<string> References { get; private set; }
        public List<Tuple<string, string>> Templates { get; private set; }
        public List<string> Namespaces { get; private set; }
        public bool StripEmptyAttributes { get; set; }

        public void Initialize(Language language = Language.CSharp, bool htmlEncode = true,
                               bool includeSource = false, bool stripEmptyAttributes = false)
        {
            Language = language;
            HtmlEncode = htmlEncode;
            IncludeSource = includeSource;
            StripEmptyAttributes = stripEmptyAttributes;

            // A null code language leaves the machine on its default of C#, and any other Language
            // value selects the VB generator.
            _machine = new RazorMachine(null, null, Language == Language.CSharp ?
                    null :
                    (RazorCodeLanguage)new XiptonVBCodeLanguage(), null, null, null, IncludeSource, HtmlEncode,
                    References, Namespaces, null, true, true, false,
                    StripEmptyAttributes);

            // Templates queued in the list before this call are registered here, each one with its
            // license comment removed.
            Templates.ForEach(t => RegisterTemplate(t.Item1, t.Item2));

        }

        private RazorMachine Machine { get { return _machine; } }

        public void RegisterTemplate(string path, string content)
        {
            // Calls made before Initialize, or after Dispose, fail here.
            if (_machine == null)
                throw new Exception(@"Engine not initialized");
            _machine.RegisterTemplate(path, RemoveLicenseComments(content));
        }


        public IRazorContext Execute(string path, object model, object viewBag = null)
        {
            // Execute relies on Initialize having run, because Machine is used without a null
            // check.
            return new RazorContext(Machine.Execute(path, model, viewBag, false, true));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the machine, and a call with false does nothing.
            if (!disposing)
                return;
            if (_machine != null)
                _machine.Dispose();
            _machine = null;
        }

        /// <summary>
        /// Removes the first "&lt;comment license&gt;" through the next "&lt;/comment&gt;" and
        /// trims the rest. For "&lt;comment license&gt;X&lt;/comment&gt;Y", i is 0, the closing tag
        /// starts at 18, start is 19, and 19 - 1 + 10 - 0 = 28 characters are removed, leaving "Y".
        /// With no closing tag IndexOf returns -1, start becomes 0, and content comes back
        /// unchanged.
        /// </summary>
        private string RemoveLicenseComments(string content)
        {
            int i = content.IndexOf(@"<comment license>", StringComparison.Ordinal), start;
            if (i >= 0 && (start = content.IndexOf(@"</comment>", i, StringComparison.Ordinal) + 1) > 0)
                content = content.Remove(i, start - 1 + @"</comment>".Length - i).Trim();
            return content;
        }

    }
}

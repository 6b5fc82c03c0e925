// Stand-in for the Xipton.Razor package's RazorMachine: registers templates by virtual path, turns them into
// classes with System.Web.Razor (Microsoft.AspNet.Razor), compiles them with CodeDom and executes them.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Razor;
using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace Xipton.Razor
{
    public class RazorMachine : IDisposable
    {
        private readonly object sync = new object();
        private readonly RazorCodeLanguage language;
        private readonly bool includeGeneratedSourceCode;
        private readonly bool htmlEncode;
        private readonly bool stripEmptyAttributes;
        private readonly List<string> references = new List<string>();
        private readonly List<string> namespaces = new List<string>();
        private readonly Dictionary<string, string> templates = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, CompiledTemplate> compiled = new Dictionary<string, CompiledTemplate>(StringComparer.OrdinalIgnoreCase);

        public RazorMachine(Type baseType, string rootOperatorPath, RazorCodeLanguage language, string defaultExtension,
            string autoCompleteDefaultExtension, string sharedLocation, bool includeGeneratedSourceCode, bool htmlEncode,
            IEnumerable<string> references, IEnumerable<string> namespaces, object contentProviders,
            bool replaceReferences, bool replaceNamespaces, bool replaceContentProviders, bool stripEmptyAttributes)
        {
            this.language = language ?? new CSharpRazorCodeLanguage();
            this.includeGeneratedSourceCode = includeGeneratedSourceCode;
            this.htmlEncode = htmlEncode;
            this.stripEmptyAttributes = stripEmptyAttributes;
            // The runtime of the generated classes is always referenced (this stand-in has no other
            // default references for replaceReferences to drop).
            this.references.AddRange(new[] { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll", typeof(RazorMachine).Assembly.Location });
            if (references != null)
                this.references.AddRange(references.Where(r => !string.IsNullOrEmpty(r)));
            if (!replaceNamespaces)
                this.namespaces.AddRange(new[] { "System", "System.Linq", "Xipton.Razor" });
            if (namespaces != null)
                this.namespaces.AddRange(namespaces);
        }

        public void RegisterTemplate(string virtualPath, string content)
        {
            lock (sync)
            {
                templates[virtualPath] = content;
                compiled.Remove(virtualPath);
            }
        }

        public ITemplate Execute(string virtualPath, object model, object viewBag, bool skipLayout, bool throwExceptionOnVirtualPathNotFound)
        {
            CompiledTemplate template;
            lock (sync)
            {
                if (!compiled.TryGetValue(virtualPath, out template))
                {
                    string content;
                    if (!templates.TryGetValue(virtualPath, out content))
                    {
                        if (throwExceptionOnVirtualPathNotFound)
                            throw new FileNotFoundException(string.Format("Template {0} is not registered.", virtualPath), virtualPath);
                        return null;
                    }
                    compiled.Add(virtualPath, template = Compile(virtualPath, content));
                }
            }

            var instance = (TemplateBase)Activator.CreateInstance(template.Type);
            instance.Initialize(virtualPath, model, viewBag ?? new ExpandoObject(), htmlEncode, stripEmptyAttributes,
                includeGeneratedSourceCode ? template.Source : null);
            instance.Execute();
            return instance;
        }

        public void Dispose()
        {
            lock (sync)
            {
                templates.Clear();
                compiled.Clear();
            }
        }

        private CompiledTemplate Compile(string virtualPath, string content)
        {
            var className = "Template_" + Guid.NewGuid().ToString("N");
            var host = new RazorEngineHost(language)
            {
                DefaultBaseClass = typeof(TemplateBase).FullName,
                DefaultClassName = className,
                DefaultNamespace = "Xipton.Razor.Generated"
            };
            foreach (var ns in namespaces)
                host.NamespaceImports.Add(ns);

            GeneratorResults results;
            using (var reader = new StringReader(content))
                results = new RazorTemplateEngine(host).GenerateCode(reader, className, host.DefaultNamespace, virtualPath);
            if (!results.Success)
                throw new InvalidOperationException(string.Format("Template {0} could not be parsed: {1}", virtualPath,
                    string.Join("; ", results.ParserErrors.Select(e => e.ToString()))));

            CodeDomProvider provider = language is VBRazorCodeLanguage ? (CodeDomProvider)new VBCodeProvider() : new CSharpCodeProvider();
            var source = new StringBuilder();
            using (var writer = new StringWriter(source))
                provider.GenerateCodeFromCompileUnit(results.GeneratedCode, writer, new CodeGeneratorOptions());

            var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            parameters.ReferencedAssemblies.AddRange(references.Distinct(StringComparer.OrdinalIgnoreCase).ToArray());
            var compileResults = provider.CompileAssemblyFromSource(parameters, source.ToString());
            var errors = compileResults.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
            if (errors.Count > 0)
                throw new InvalidOperationException(string.Format("Template {0} could not be compiled: {1}", virtualPath,
                    string.Join("; ", errors.Select(e => e.ToString()))));

            return new CompiledTemplate
            {
                Type = compileResults.CompiledAssembly.GetType(host.DefaultNamespace + "." + className, true),
                Source = source.ToString()
            };
        }

        private class CompiledTemplate
        {
            public Type Type;
            public string Source;
        }
    }
}

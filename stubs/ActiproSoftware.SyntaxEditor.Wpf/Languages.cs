// Stand-in for the syntax-editor suite's language add-ons (.NET, C#, VB, XML languages, their
// parsers and project assemblies, highlighting styles): the languages are plain syntax languages
// without parsing, so code that sets them up runs and finds no parse data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ActiproSoftware.Text.Parsing.LLParser
{
    public interface ILLParser : IParser
    {
    }
}

namespace ActiproSoftware.Text.LLParser
{
    public class LLParserMarker
    {
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    public interface IDotNetContext
    {
        IEditorView View { get; }
        TextSnapshotOffset SnapshotOffset { get; }
    }

    public class DotNetSyntaxLanguage : SyntaxLanguage
    {
        public DotNetSyntaxLanguage(string key) : base(key)
        {
            RegisterService<IProjectAssembly>(new ProjectAssembly(key));
            RegisterService<ActiproSoftware.Text.Lexing.ILexer>(new ActiproSoftware.Text.Lexing.Implementation.DynamicLexer("Default"));
        }
    }
}

namespace ActiproSoftware.Text.Parsing
{
    public interface IAstNode
    {
        int? StartOffset { get; }
        int? EndOffset { get; }
        IEnumerable<IAstNode> Children { get; }
        IAstNode Parent { get; }
        bool HasChildren { get; }
        IAstNode FindDescendantNode(int offset);
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    public interface IDotNetParseData : IParseData
    {
        IAstNode Ast { get; }
        ITextSnapshot Snapshot { get; }
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    /// <summary>The assemblies and source files code completion knows of; nothing is resolved.</summary>
    public interface IProjectAssembly
    {
        string Name { get; }
        AssemblyReferenceCollection AssemblyReferences { get; }
        SourceFileCollection SourceFiles { get; }
    }

    /// <summary>The assemblies code completion would read types from.</summary>
    public class AssemblyReferenceCollection : List<string>
    {
        public void AddMsCorLib() { AddAssembly(typeof(object).Assembly.Location); }
        public void AddFrom(string path) { AddAssembly(path); }
        public void AddAssembly(string path) { if (!Contains(path)) Add(path); }
        public void Add(System.Reflection.Assembly assembly) { AddAssembly(assembly.Location); }
        /// <summary>Removes the references the predicate picks.</summary>
        public int Remove(Func<IProjectAssemblyReference, bool> predicate) { return RemoveAll(r => predicate(new ProjectAssemblyReference(r))); }
    }

    /// <summary>An assembly the project refers to.</summary>
    public interface IProjectAssemblyReference
    {
        System.Reflection.AssemblyName Assembly { get; }
    }

    public class ProjectAssemblyReference : IProjectAssemblyReference
    {
        public ProjectAssemblyReference(string reference)
        {
            Assembly = reference.IndexOf(',') >= 0 ? new System.Reflection.AssemblyName(reference) : new System.Reflection.AssemblyName(System.IO.Path.GetFileNameWithoutExtension(reference));
        }
        public System.Reflection.AssemblyName Assembly { get; private set; }
    }

    /// <summary>The source files of the project, by key.</summary>
    public class SourceFileCollection
    {
        private readonly Dictionary<string, string> sources = new Dictionary<string, string>();
        public void QueueCode(ISyntaxLanguage language, string key, string code) { sources[key] = code; }
        public void QueueFile(ISyntaxLanguage language, string path) { sources[path] = System.IO.File.ReadAllText(path); }
        public bool Remove(string key) { return sources.Remove(key); }
        public bool Contains(string code) { return sources.ContainsValue(code); }
        public void Clear() { sources.Clear(); }
        public int Count { get { return sources.Count; } }
    }

    public class ProjectAssembly : IProjectAssembly
    {
        public ProjectAssembly(string name) { Name = name; }
        public string Name { get; private set; }
        public AssemblyReferenceCollection AssemblyReferences { get; } = new AssemblyReferenceCollection();
        public SourceFileCollection SourceFiles { get; } = new SourceFileCollection();
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpSyntaxLanguage : ActiproSoftware.Text.Languages.DotNet.DotNetSyntaxLanguage
    {
        public CSharpSyntaxLanguage() : base("C#") { }
        public CSharpSyntaxLanguage(IProjectAssembly projectAssembly) : base("C#") { RegisterService(projectAssembly); }
    }

    public class CSharpCompletionProvider : ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionProviderBase
    {
        public override bool RequestSession(IEditorView view, bool canCommitWithoutPopup) { return false; }
        protected virtual ActiproSoftware.Text.Languages.DotNet.IDotNetContext CreateContext(IEditorView view) { return null; }
    }

    public class CSharpParameterInfoProvider : ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.ParameterInfoProviderBase
    {
        public virtual bool RequestSession(IEditorView view) { return false; }
        protected virtual ActiproSoftware.Text.Languages.DotNet.IDotNetContext CreateContext(IEditorView view) { return null; }
    }

    public class CSharpQuickInfoProvider : ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.QuickInfoProviderBase
    {
        public virtual object GetContext(IEditorView view, int offset) { return null; }
    }
}

namespace ActiproSoftware.Text.Languages.VB.Implementation
{
    public class VBSyntaxLanguage : ActiproSoftware.Text.Languages.DotNet.DotNetSyntaxLanguage
    {
        public VBSyntaxLanguage() : base("VB") { }
        public VBSyntaxLanguage(IProjectAssembly projectAssembly) : base("VB") { RegisterService(projectAssembly); }
    }
}

namespace ActiproSoftware.Text.Languages.Xml.Implementation
{
    public class XmlSyntaxLanguage : SyntaxLanguage
    {
        public XmlSyntaxLanguage() : base("XML")
        {
            RegisterService<ActiproSoftware.Text.Lexing.ILexer>(new ActiproSoftware.Text.Lexing.Implementation.DynamicLexer("Default", "Comment", "StartTag", "EndTag", "AttributeValue"));
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyle
    {
        Brush Foreground { get; set; }
        Brush Background { get; set; }
        string Key { get; }
        Brush BorderBrush { get; set; }
        Implementation.HighlightingStyleLineStyle BorderStyle { get; set; }
        Implementation.HighlightingStyleBorderCornerStyle BorderCornerStyle { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    public class HighlightingStyle : IHighlightingStyle
    {
        public HighlightingStyle() { }
        public HighlightingStyle(Brush foreground) { Foreground = foreground; }
        public HighlightingStyle(Brush foreground, Brush background) { Foreground = foreground; Background = background; }
        public HighlightingStyle(string key, Brush foreground, Brush background) { Key = key; Foreground = foreground; Background = background; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public string Key { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public Brush BorderBrush { get; set; }
        public HighlightingStyleLineStyle BorderStyle { get; set; }
        public HighlightingStyleBorderCornerStyle BorderCornerStyle { get; set; }
    }

    public enum HighlightingStyleLineStyle
    {
        Default,
        Solid,
        Dot,
        Dash,
    }

    public enum HighlightingStyleBorderCornerStyle
    {
        Default,
        Square,
        Round,
        Rounded,
    }

    public class AmbientHighlightingStyleRegistry
    {
        private readonly Dictionary<string, IHighlightingStyle> styles = new Dictionary<string, IHighlightingStyle>();

        public static AmbientHighlightingStyleRegistry Instance { get; } = new AmbientHighlightingStyleRegistry();

        public void Register(IClassificationType classificationType, IHighlightingStyle style) { Register(classificationType, style, false); }

        public void Register(IClassificationType classificationType, IHighlightingStyle style, bool overwrite)
        {
            if (overwrite || !styles.ContainsKey(classificationType.Key)) styles[classificationType.Key] = style;
        }

        public IClassificationType GetClassificationType(string key)
        {
            return styles.ContainsKey(key) ? new ClassificationType(key) : null;
        }

        public IHighlightingStyle this[IClassificationType classificationType]
        {
            get { IHighlightingStyle style; return styles.TryGetValue(classificationType.Key, out style) ? style : null; }
            set { styles[classificationType.Key] = value; }
        }
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>Access to a language's lexer and parser services.</summary>
    public static class SyntaxLanguageExtensions
    {
        public static object GetLexer(this ISyntaxLanguage language) { return language.GetService<ActiproSoftware.Text.Lexing.ILexer>(); }
        public static void RegisterLexer(this ISyntaxLanguage language, ActiproSoftware.Text.Lexing.ILexer lexer) { language.RegisterService(lexer); }
        public static IParser GetParser(this ISyntaxLanguage language) { return language.GetService<IParser>(); }
        public static void RegisterParser(this ISyntaxLanguage language, IParser parser) { language.RegisterService(parser); }
    }
}

namespace ActiproSoftware.Text.Lexing
{
    public interface ILexer
    {
    }
}

namespace ActiproSoftware.Text.Languages.DotNet.Resolution
{
    /// <summary>A type member found by the .NET resolver; the plain editor resolves nothing.</summary>
    public interface ITypeMemberResolverResult
    {
        ITypeMemberInfo Member { get; }
    }

    public interface ITypeMemberInfo
    {
        bool IsExtension { get; }
        ITypeInfo DeclaringType { get; }
    }

    public interface ITypeInfo
    {
        string FullName { get; }
    }
}

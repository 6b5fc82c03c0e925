// Stand-in for the syntax-editor suite's language-service internals that language plug-ins build
// on (dynamic lexers and their lexical states, parse requests and LL parse data, token taggers,
// parameter-info/quick-info providers). The plain languages register no lexer or parser, so a
// plug-in finds none to extend and the editor stays a plain text box.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Tagging;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    /// <summary>A lexer whose lexical states can be changed in a batch.</summary>
    public interface IMergableLexer : ILexer
    {
        DynamicLexicalState DefaultLexicalState { get; }
        IDisposable CreateChangeBatch();
    }

    /// <summary>A lexer built from lexical states and patterns.</summary>
    public interface IDynamicLexer : IMergableLexer
    {
        List<DynamicLexicalState> LexicalStates { get; }
    }

    public class DynamicLexicalState
    {
        public DynamicLexicalState(int id, string key) { Id = id; Key = key; }
        public int Id { get; private set; }
        public string Key { get; private set; }
        public string DefaultTokenKey { get; set; }
        public List<DynamicLexicalState> ChildLexicalStates { get; } = new List<DynamicLexicalState>();
        public List<LexicalPatternGroup> LexicalPatternGroups { get; } = new List<LexicalPatternGroup>();
        public List<ILexicalScope> LexicalScopes { get; } = new List<ILexicalScope>();
        public LexicalStateTransition Transition { get; set; }
    }

    /// <summary>
    /// The lexer the plain languages register: named lexical states, each with one pattern group
    /// holding one pattern. It tokenizes nothing (the plain editor shows plain text), but
    /// plug-ins can add and change states as they would on a real dynamic lexer.
    /// </summary>
    public class DynamicLexer : IDynamicLexer
    {
        public DynamicLexer(params string[] stateKeys)
        {
            for (var i = 0; i < stateKeys.Length; i++)
            {
                var state = new DynamicLexicalState(i, stateKeys[i]);
                var group = new LexicalPatternGroup();
                group.Patterns.Add(new LexicalPattern());
                state.LexicalPatternGroups.Add(group);
                LexicalStates.Add(state);
            }
        }

        public List<DynamicLexicalState> LexicalStates { get; } = new List<DynamicLexicalState>();

        public DynamicLexicalState DefaultLexicalState { get { return LexicalStates[0]; } }

        public IDisposable CreateChangeBatch() { return new ChangeBatch(); }

        private class ChangeBatch : IDisposable
        {
            public void Dispose() { }
        }
    }

    public class LexicalPatternGroup
    {
        public List<LexicalPattern> Patterns { get; } = new List<LexicalPattern>();
    }

    public class LexicalPattern
    {
        public string Pattern { get; set; }
    }

    /// <summary>Where a lexical state starts and ends in the text.</summary>
    public interface ILexicalScope
    {
        DynamicLexicalState LexicalState { get; }
    }

    /// <summary>Hands lexing over to another language's lexical state.</summary>
    public class LexicalStateTransition
    {
        public LexicalStateTransition(ISyntaxLanguage language, DynamicLexicalState lexicalState, ILexicalScope scope)
        {
            Language = language;
            LexicalState = lexicalState;
            Scope = scope;
        }

        public ISyntaxLanguage Language { get; private set; }
        public DynamicLexicalState LexicalState { get; private set; }
        public ILexicalScope Scope { get; private set; }
    }
}

namespace ActiproSoftware.Text
{
    /// <summary>Reads a snapshot's text from an offset.</summary>
    public interface ITextSnapshotReader
    {
        ITextBufferReader BufferReader { get; }
    }

    public interface ITextBufferReader
    {
        string Text { get; }
        int Offset { get; set; }
    }

    public class TextSnapshotReader : ITextSnapshotReader, ITextBufferReader
    {
        public TextSnapshotReader(ITextSnapshot snapshot, int offset) { Text = snapshot.Text; Offset = offset; }
        public ITextBufferReader BufferReader { get { return this; } }
        public string Text { get; private set; }
        public int Offset { get; set; }
    }

    public static class TextSnapshotReaderExtensions
    {
        public static ITextSnapshotReader GetReader(this ITextSnapshot snapshot, int offset = 0) { return new TextSnapshotReader(snapshot, offset); }
    }

}

namespace ActiproSoftware.Text.Languages.DotNet
{
    public static class DotNetSyntaxLanguageExtensions
    {
        /// <summary>Gives the language the project (references and sources) its IntelliPrompt reads types from.</summary>
        public static void RegisterProjectAssembly(this ISyntaxLanguage language, Reflection.IProjectAssembly projectAssembly)
        {
            language.UnregisterService<Reflection.IProjectAssembly>();
            language.RegisterService(projectAssembly);
        }
    }
}

namespace ActiproSoftware.Text.Parsing.Implementation
{
    public class ParseRequest : IParseRequest
    {
        public ParseRequest(string key, ITextBufferReader reader, IParser parser, ICodeDocument document)
        {
            Key = key;
            Reader = reader;
            Parser = parser;
            Document = document;
        }

        public string Key { get; private set; }
        public ITextBufferReader Reader { get; private set; }
        public IParser Parser { get; private set; }
        public ICodeDocument Document { get; private set; }
        public ITextSnapshot Snapshot { get; set; }
        public object Tag { get; set; }
    }
}

namespace ActiproSoftware.Text.Parsing.LLParser
{
    /// <summary>The result of an LL parser: the syntax tree of the snapshot.</summary>
    public interface ILLParseData : IParseData
    {
        IAstNode Ast { get; }
        ITextSnapshot Snapshot { get; }
    }
}

namespace ActiproSoftware.Text.Tagging
{
    /// <summary>Gives the tagger a language provides for a document.</summary>
    public interface ICodeDocumentTaggerProvider
    {
        ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag;
    }
}

namespace ActiproSoftware.Text.Languages.DotNet
{
    public enum DotNetContextKind
    {
        Self,
        AutoComplete,
        MethodOrPropertyArguments,
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public abstract class ParameterInfoProviderBase
    {
    }

    public abstract class QuickInfoProviderBase
    {
    }
}

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    /// <summary>Indents new lines of C# code; the plain editor keeps the indent of the line before.</summary>
    public class CSharpIndentProvider
    {
    }

    /// <summary>The token (classification) tagger of C# documents.</summary>
    public class CSharpTokenTaggerProvider : ICodeDocumentTaggerProvider
    {
        public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag { return null; }
    }
}

namespace ActiproSoftware.Text.Languages.VB.Implementation
{
    /// <summary>The token (classification) tagger of VB documents.</summary>
    public class VBTokenTaggerProvider : ICodeDocumentTaggerProvider
    {
        public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag { return null; }
    }
}

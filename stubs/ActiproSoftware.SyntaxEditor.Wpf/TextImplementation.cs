// Stand-in for the syntax-editor suite's document and language classes
// (ActiproSoftware.Text.Implementation, .Tagging, .Parsing, .Utility).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ActiproSoftware.Text.Parsing;

namespace ActiproSoftware.Text.Implementation
{
    public class CodeDocument : TextDocumentBase, ICodeDocument
    {
        private ITextSnapshot snapshot;
        private ISyntaxLanguage language;

        public CodeDocument()
        {
            snapshot = new TextSnapshot(this, string.Empty);
            Properties = new PropertyDictionary();
        }

        public override ITextSnapshot CurrentSnapshot { get { return snapshot; } }
        public string Text { get { return snapshot.Text; } set { SetText(value); } }
        public int TabSize { get; set; } = 4;
        public bool AutoConvertTabsToSpaces { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsModified { get; set; }
        public string FileName { get; set; }
        public PropertyDictionary Properties { get; private set; }
        public IParseData ParseData { get; set; }
        public IndicatorManager IndicatorManager { get; } = new IndicatorManager();

        public ISyntaxLanguage Language
        {
            get { return language; }
            set { language = value; }
        }

        public event EventHandler<TextSnapshotChangedEventArgs> TextChanged;
        public event EventHandler<TextSnapshotChangingEventArgs> TextChanging;
        public event EventHandler<ParseDataPropertyChangedEventArgs> ParseDataChanged;

        public void SetText(string text)
        {
            var old = snapshot;
            TextChanging?.Invoke(this, new TextSnapshotChangingEventArgs(old));
            snapshot = new TextSnapshot(this, text);
            IsModified = true;
            OnTextChanged(new TextSnapshotChangedEventArgs(old, snapshot));
        }

        protected virtual void OnTextChanged(TextSnapshotChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        protected void RaiseParseDataChanged(IParseData oldValue, IParseData newValue)
        {
            ParseDataChanged?.Invoke(this, new ParseDataPropertyChangedEventArgs { OldValue = oldValue, NewValue = newValue });
        }
    }

    public class SyntaxLanguage : ISyntaxLanguage
    {
        private readonly List<object> services = new List<object>();

        public SyntaxLanguage(string key) { Key = key; }

        public string Key { get; private set; }

        public void RegisterService<T>(T service) where T : class
        {
            services.RemoveAll(s => s is T);
            services.Add(service);
        }

        public void RegisterService(object service)
        {
            services.Add(service);
        }

        public T GetService<T>() where T : class { return services.OfType<T>().FirstOrDefault(); }
        public IEnumerable<T> GetServices<T>() where T : class { return services.OfType<T>(); }
        public bool UnregisterService<T>() where T : class { return services.RemoveAll(s => s is T) > 0; }
    }

    /// <summary>Reads a language definition file; the plain editor has no highlighting, so nothing is kept.</summary>
    public class SyntaxLanguageDefinitionSerializer
    {
        public void InitializeFromStream(ISyntaxLanguage language, Stream stream) { }
        public void InitializeFromFile(ISyntaxLanguage language, string path) { }
        public ISyntaxLanguage LoadFromStream(Stream stream) { return new SyntaxLanguage("Custom"); }
        public ISyntaxLanguage LoadFromFile(string path) { return new SyntaxLanguage(Path.GetFileNameWithoutExtension(path)); }
    }
}

namespace ActiproSoftware.Text.Parsing
{
    public interface IParseData
    {
    }

    public interface IParseRequest
    {
        ITextSnapshot Snapshot { get; }
        object Tag { get; set; }
    }

    public interface IParser
    {
        IParseData Parse(IParseRequest request);
    }
}

namespace ActiproSoftware.Text.Parsing.Implementation
{
    public abstract class ParserBase : IParser
    {
        protected ParserBase(string key) { Key = key; }
        public string Key { get; private set; }
        public abstract IParseData Parse(IParseRequest request);
    }
}

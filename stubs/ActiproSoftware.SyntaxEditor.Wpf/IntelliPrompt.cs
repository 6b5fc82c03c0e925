// Stand-in for the syntax-editor suite's IntelliPrompt (completion lists, snippets) and .NET
// language services: the types exist so language setup code runs; the plain editor shows no
// completion lists.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ActiproSoftware.Text.Utility
{
    public class CollectionChangeEventArgs<T> : EventArgs
    {
        public CollectionChangeEventArgs(T item) { Item = item; }
        public T Item { get; private set; }
        public bool Cancel { get; set; }
    }

    public interface IServiceLocator
    {
        T GetService<T>() where T : class;
        void RegisterService<T>(T service) where T : class;
        bool UnregisterService<T>() where T : class;
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IIntelliPromptSession
    {
        IEditorView View { get; }
        bool IsOpen { get; }
        void Close(bool cancelled);
    }

    public interface ICompletionItem
    {
        string Text { get; set; }
        string Description { get; set; }
        object Tag { get; set; }
        string AutoCompletePreText { get; set; }
        string AutoCompletePostText { get; set; }
    }

    public interface ICodeSnippet
    {
        string Title { get; }
        string Shortcut { get; }
        string Code { get; }
    }

    public interface ICompletionSession : IIntelliPromptSession
    {
        IList<ICompletionItem> Items { get; }
        ICompletionItem Selection { get; set; }
    }

    public interface ICodeSnippetMetadata
    {
        string Title { get; }
        string Shortcut { get; }
        string Description { get; }
        string Code { get; }
        ICodeSnippet GetCodeSnippet();
    }

    public interface ICodeSnippetFolder
    {
        string Name { get; }
        IList<ICodeSnippetFolder> Folders { get; }
        IList<ICodeSnippetMetadata> Items { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public enum CommonImage
    {
        CompletionItemFunction,
        MethodPublic,
        PropertyPublic,
        Keyword,
    }

    public class CommonImageSourceProvider
    {
        public CommonImageSourceProvider(CommonImage image) { Image = image; }
        public CommonImage Image { get; private set; }
    }

    public class HtmlContentProvider
    {
        public HtmlContentProvider(string htmlSnippet) { HtmlSnippet = htmlSnippet; }
        public HtmlContentProvider(string htmlSnippet, System.Windows.Media.Color? defaultForeground) { HtmlSnippet = htmlSnippet; }
        public string HtmlSnippet { get; private set; }
        public object GetContent() { return HtmlSnippet; }
    }

    public enum CompletionFilterResult
    {
        Included,
        Excluded,
    }

    public class CompletionFilter
    {
        private readonly Func<ICompletionSession, ICompletionItem, bool> predicate;
        public CompletionFilter(string key, Func<ICompletionSession, ICompletionItem, bool> predicate) { Key = key; this.predicate = predicate; }
        public string Key { get; private set; }
        public bool IsActive { get; set; }
        public bool Excludes(ICompletionSession session, ICompletionItem item) { return IsActive && predicate(session, item); }
    }

    public class CompletionSessionCommittingEventArgs : EventArgs
    {
        public CompletionSessionCommittingEventArgs(ICompletionItem item) { Item = item; }
        public ICompletionItem Item { get; private set; }
        public bool Cancel { get; set; }
    }

    public class CodeSnippetTemplateSession
    {
        public CodeSnippetTemplateSession() { }
        public CodeSnippetTemplateSession(ICodeSnippet snippet) { CodeSnippet = snippet; }
        public ICodeSnippet CodeSnippet { get; set; }
        public void Open(IEditorView view) { view.InsertText(CodeSnippet.Code); }
    }

    public class CompletionItem : ICompletionItem
    {
        public CompletionItem() { }
        public CompletionItem(string text) { Text = text; }
        public CompletionItem(string text, object imageSourceProvider) { Text = text; ImageSourceProvider = imageSourceProvider; }
        public CompletionItem(string text, object imageSourceProvider, object descriptionProvider) { Text = text; ImageSourceProvider = imageSourceProvider; DescriptionProvider = descriptionProvider; }
        public string AutoCompletePreText { get; set; }
        public string AutoCompletePostText { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public object Tag { get; set; }
        public object ImageSourceProvider { get; set; }
        public object DescriptionProvider { get; set; }
    }

    public class CompletionSession : ICompletionSession
    {
        public IEditorView View { get; private set; }
        public bool IsOpen { get; private set; }
        public IList<ICompletionItem> Items { get; } = new ObservableCollection<ICompletionItem>();
        public ICompletionItem Selection { get; set; }
        public bool CanCommitWithoutPopup { get; set; }
        public bool CanFilterUnmatchedItems { get; set; }
        public void Open(IEditorView view) { View = view; IsOpen = true; }
        public void Close(bool cancelled) { IsOpen = false; }
        public IComparer<ICompletionItem> SortComparer { get; set; }
        public IList<CompletionFilter> Filters { get; } = new List<CompletionFilter>();
        public event EventHandler<System.ComponentModel.CancelEventArgs> Committing;
        public void SortItems() { SortItems(SortComparer); }
        public void SortItems(IComparer<ICompletionItem> comparer)
        {
            if (comparer == null) return;
            var sorted = new List<ICompletionItem>(Items);
            sorted.Sort(comparer);
            Items.Clear();
            foreach (var item in sorted) Items.Add(item);
        }
    }

    public class CompletionItemSortComparer : IComparer<ICompletionItem>
    {
        public CompletionItemSortComparer() { }
        public CompletionItemSortComparer(ICompletionSession session) { }
        public int Compare(ICompletionItem x, ICompletionItem y)
        {
            return string.Compare(x == null ? null : x.Text, y == null ? null : y.Text, StringComparison.OrdinalIgnoreCase);
        }
    }

    public abstract class CompletionProviderBase
    {
        protected CompletionProviderBase() { }
        protected CompletionProviderBase(string key) { Key = key; }
        public string Key { get; private set; }
        public abstract bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
    }

    public class CodeSnippetFolder : ICodeSnippetFolder
    {
        public CodeSnippetFolder(string name) { Name = name; }

        /// <summary>A folder of the snippet files (*.snippet) in a directory and its subdirectories.</summary>
        public static CodeSnippetFolder LoadFrom(string path, string searchPattern)
        {
            var folder = new CodeSnippetFolder(System.IO.Path.GetFileName(path));
            if (!System.IO.Directory.Exists(path)) return folder;
            foreach (var dir in System.IO.Directory.GetDirectories(path)) folder.Folders.Add(LoadFrom(dir, searchPattern));
            foreach (var file in System.IO.Directory.GetFiles(path, searchPattern)) folder.Items.Add(new CodeSnippetMetadata(file));
            return folder;
        }
        public string Name { get; private set; }
        public IList<ICodeSnippetFolder> Folders { get; } = new List<ICodeSnippetFolder>();
        public IList<ICodeSnippetMetadata> Items { get; } = new List<ICodeSnippetMetadata>();
    }

    /// <summary>A snippet file: its title and code are read from the file's Title and Code elements.</summary>
    public class CodeSnippetMetadata : ICodeSnippetMetadata, ICodeSnippet
    {
        public CodeSnippetMetadata(string path)
        {
            var xml = System.Xml.Linq.XDocument.Load(path);
            Func<string, string> value = name => xml.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? string.Empty;
            Title = value("Title");
            Shortcut = value("Shortcut");
            Description = value("Description");
            Code = value("Code");
        }
        public string Title { get; private set; }
        public string Shortcut { get; private set; }
        public string Description { get; private set; }
        public string Code { get; private set; }
        public ICodeSnippet GetCodeSnippet() { return this; }
    }

    /// <summary>A snippet file chosen from a snippet menu.</summary>
    public class CodeSnippetFile
    {
        public CodeSnippetFile(string path) { Path = path; }
        public string Path { get; private set; }
        public ICodeSnippet GetCodeSnippet() { return System.IO.File.Exists(Path) ? new CodeSnippetMetadata(Path) : null; }
    }

    public class CodeSnippetProvider
    {
        public ICodeSnippetFolder RootFolder { get; set; }
    }
}

using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>A folder of the snippet menu: its sub-folders (SnippetMenuItem) and snippets (ICodeSnippetMetadata).</summary>
    public class SnippetMenuItem
    {
        public SnippetMenuItem(ICodeSnippetFolder folder)
        {
            Folder = folder;
        }

        public ICodeSnippetFolder Folder { get; private set; }

        public string Header => Folder.Name;

        public SafeObservable<object> Items { get; } = new SafeObservable<object>(System.Windows.Threading.Dispatcher.CurrentDispatcher);
    }
}

using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.MessageViewers;

namespace Alrora.Device
{
    /// <summary>A syntax editor whose Ctrl+F opens the find window.</summary>
    public class SearchableSyntaxEditor : SyntaxEditor
    {
        private readonly SearchProvider searchProvider;

        public SearchableSyntaxEditor()
        {
            searchProvider = new SearchProvider(this);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                searchProvider.ToggleSearchWindow();
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}

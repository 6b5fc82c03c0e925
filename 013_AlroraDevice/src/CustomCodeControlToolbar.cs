using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace Alrora.Device
{
    /// <summary>
    /// Toolbar over a custom code editor: the type/member selector of the editor and the editor
    /// commands (comment, uncomment, format).
    /// </summary>
    public class CustomCodeControlToolbar : UserControl
    {
        public CustomCodeControlToolbar(SyntaxEditor editor)
        {
            Editor = editor;
            SymbolSelector = new NavigableSymbolSelector { SyntaxEditor = editor, Width = 250 };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(SymbolSelector);
            panel.Children.Add(new Button { Content = "Comment", Command = EditorCommands.CommentLines, CommandTarget = editor });
            panel.Children.Add(new Button { Content = "Uncomment", Command = EditorCommands.UncommentLines, CommandTarget = editor });
            panel.Children.Add(new Button { Content = "Format", Command = EditorCommands.FormatDocument, CommandTarget = editor });
            Content = panel;
        }

        public SyntaxEditor Editor { get; private set; }

        public NavigableSymbolSelector SymbolSelector { get; private set; }
    }
}

using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace Alrora.Device
{
    /// <summary>
    /// Toolbar over a custom code editor: the type/member selector of the editor, the editor
    /// commands (comment, uncomment, format) and the code control's commands (search, language,
    /// build folder, Visual Studio template).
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
            // The control's own commands, bound through the DataContext its owner gives (the CustomCodeControl).
            panel.Children.Add(CommandButton("Search", "SearchCommand", null));
            panel.Children.Add(CommandButton("C#", "SetLanguageCommand", Alrora.Share.Language.CSharp));
            panel.Children.Add(CommandButton("VB", "SetLanguageCommand", Alrora.Share.Language.VisualBasic));
            panel.Children.Add(CommandButton("Open Build Folder", "OpenCompilationDirectoryCommand", null));
            panel.Children.Add(CommandButton("Create Visual Studio Template", "CreateVisualStudioTemplateCommand", null));
            Content = panel;
        }

        private static Button CommandButton(string content, string command, object parameter)
        {
            var button = new Button { Content = content, CommandParameter = parameter };
            button.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding(command));
            return button;
        }

        public SyntaxEditor Editor { get; private set; }

        public NavigableSymbolSelector SymbolSelector { get; private set; }
    }
}

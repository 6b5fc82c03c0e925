namespace Alrora.Client
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    /// The find box of a syntax editor: a small tool window per editor with the text to find; Find
    /// Next selects the next occurrence (case-insensitive, wrapping at the end). A second toggle
    /// closes it.
    /// </summary>
    public static class SyntaxEditorSearchProvider
    {
        private static readonly Dictionary<SyntaxEditor, Window> m_SearchWindows = new Dictionary<SyntaxEditor, Window>();

        public static void ToggleSearchDialog(SyntaxEditor editor)
        {
            if (editor == null)
                return;

            Window window;
            if (m_SearchWindows.TryGetValue(editor, out window))
            {
                window.Close();
                return;
            }

            var findText = new TextBox { MinWidth = 200, Margin = new Thickness(4) };
            var findNext = new Button { Content = "Find Next", IsDefault = true, Margin = new Thickness(4) };
            findNext.Click += (o, e) => FindNext(editor, findText.Text);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(findText);
            panel.Children.Add(findNext);

            window = new Window
            {
                Title = "Find",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow,
                Owner = Window.GetWindow(editor)
            };
            window.Closed += (o, e) => m_SearchWindows.Remove(editor);
            m_SearchWindows[editor] = window;
            window.Show();
            findText.Focus();
        }

        private static void FindNext(SyntaxEditor editor, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var content = editor.Text ?? string.Empty;
            var start = editor.SelectionStart + editor.SelectionLength;
            var index = start < content.Length ? content.IndexOf(text, start, StringComparison.OrdinalIgnoreCase) : -1;
            if (index < 0)
                index = content.IndexOf(text, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return;
            editor.Select(index, text.Length);
            editor.Focus();
        }
    }
}

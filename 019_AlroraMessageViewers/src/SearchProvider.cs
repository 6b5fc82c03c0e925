/*
 * Opens and closes a modeless search window for one SyntaxEditor, either from a bindable command
 * or from Ctrl+F in the editor. At most one window exists at a time; closing it clears the field,
 * so the next toggle builds a new one.
 */
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    public class SearchProvider
    {

        private SyntaxEditorSearch m_SearchWindow;
        private readonly SyntaxEditor m_SyntaxEditor;
        private RelayCommand m_ToggleSearchWindowCommand;

        public SearchProvider(SyntaxEditor syntaxEditor)
        {
            m_SyntaxEditor = syntaxEditor;

            syntaxEditor.KeyDown += SyntaxEditorCommandStrokes;
        }

        public ICommand ToggleSearchWindowCommand
        {
            // Created on first use; it can always execute.
            get { return m_ToggleSearchWindowCommand ?? (m_ToggleSearchWindowCommand = new RelayCommand(p => ToggleSearchWindow(), p => true)); }
        }

        public void ToggleSearchWindow()
        {

            //Must be Modeless so the editor can still process info when its underneath it
            if (m_SearchWindow == null)
            {
                m_SearchWindow = new SyntaxEditorSearch(m_SyntaxEditor);
                m_SearchWindow.Closed += (oCl, eCl) => m_SearchWindow = null;

            }

            if (!m_SearchWindow.IsVisible) m_SearchWindow.Show();
            else m_SearchWindow.Close();
        }

        private void SyntaxEditorCommandStrokes(object sender, KeyEventArgs e)
        {

            // Either Ctrl key with F toggles the window, and handling the key keeps the editor
            // from acting on it.
            if (e.Key == Key.F)
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ToggleSearchWindow();
                    e.Handled = true;
                }
        }
    }

}

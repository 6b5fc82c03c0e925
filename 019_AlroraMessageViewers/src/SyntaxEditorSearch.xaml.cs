/*
 * A search window tied to a syntax editor. It opens with focus in the find box, shows when the
 * editor is loaded, hides when the editor is unloaded, and closes on Escape. Once closed it
 * records that, so the editor's later load and unload events leave it alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using Alrora.Core;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Interaction logic for SyntaxEditorSearch.xaml
    /// </summary>
    public partial class SyntaxEditorSearch
    {
        readonly SyntaxEditor m_Editor;
        private bool m_IsClosed;
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SyntaxEditorSearch"/> class.
        /// </summary>
        public SyntaxEditorSearch()
        {
            InitializeComponent();
            DataContext = this;
            WPFHelpers.SetWindowOwner(this);

            // Both editor handlers check this flag, so once the window is closed they no longer
            // show or hide it.
            Closed += (o, e) => m_IsClosed = true;
            Loaded += (o, e) => Searcher.FocusFindWhatTextBox();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="SyntaxEditorSearch"/> class.
        /// </summary>
        /// <param name="syntaxEditor"> The syntax editor. </param>
        public SyntaxEditorSearch(SyntaxEditor syntaxEditor)
            : this()
        {
            m_Editor = syntaxEditor;
            m_Editor.Loaded += (o, e) =>
                                   {
                                       // Brings the window back when the editor is loaded again,
                                       // unless the user has closed it.
                                       if (!IsVisible && !m_IsClosed)
                                           Show();
                                   };
            m_Editor.Unloaded += (o, e) =>
                                     {
                                         if (IsVisible && !m_IsClosed)
                                             Hide();
                                     };
        }

        public SyntaxEditor SyntaxEditor
        {
            get { return m_Editor; }
        }

        private void SyntaxEditorSearch_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window rather than hiding it, which ends it for good.
            if (e.Key == Key.Escape)
                this.Close();
        }

    }
}

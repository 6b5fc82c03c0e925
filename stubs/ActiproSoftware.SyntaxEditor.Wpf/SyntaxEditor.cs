// Stand-in for the syntax-editor suite's editor control (ActiproSoftware.Windows.Controls.SyntaxEditor):
// a TextBox whose text is kept in step with an EditorDocument.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorDocument : ICodeDocument
    {
    }

    public interface IEditorView
    {
        SyntaxEditor SyntaxEditor { get; }
        ITextSnapshot CurrentSnapshot { get; }
        ITextViewSelection Selection { get; }
        string SelectedText { get; }
        void ReplaceSelectedText(TextChangeTypes type, string text);
        void InsertText(string text);
        int PositionToOffset(TextPosition position);
        TextPosition OffsetToPosition(int offset);
        TextPosition FirstVisiblePosition { get; set; }
        TextPosition LocationToPosition(Point location, LocationToPositionAlgorithm algorithm = LocationToPositionAlgorithm.BestFit);
        TextBounds GetCharacterBounds(TextPosition position);
        TextBounds GetCharacterBounds(int offset);
        IntelliPrompt.IIntelliPrompt IntelliPrompt { get; }
        bool HasFocus { get; }
        System.Windows.FrameworkElement VisualElement { get; }
        IViewScroller Scroller { get; }
        System.Collections.Generic.IEnumerable<Margins.IEditorViewMargin> Margins { get; }
        event EventHandler<EditorViewSelectionEventArgs> SelectionChanged;
        void Scroll(int lines);
        event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
    }

    public interface ITextViewSelection
    {
        int StartOffset { get; set; }
        int EndOffset { get; set; }
        int CaretOffset { get; set; }
        TextPosition StartPosition { get; set; }
        TextPosition EndPosition { get; set; }
        TextPosition CaretPosition { get; set; }
        TextSnapshotRange SnapshotRange { get; }
        TextSnapshotOffset EndSnapshotOffset { get; }
        TextRange TextRange { get; }
        void SelectAll();
        void SelectRange(int startOffset, int length);
        void SelectRange(TextRange range);
        void Collapse();
    }

    public enum TextChangeTypes
    {
        Custom,
        Typing,
        Paste,
        Delete,
        Replace,
        ReplaceAll,
    }

    public enum LocationToPositionAlgorithm
    {
        BestFit,
        Block,
    }

    public class SyntaxEditor : TextBox
    {
        private EditorDocument document;
        private bool updating;
        private readonly EditorView view;

        public SyntaxEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            view = new EditorView(this);
            Document = new EditorDocument();
            TextChanged += (s, e) =>
            {
                if (updating) return;
                updating = true;
                try { document.SetText(base.Text); } finally { updating = false; }
            };
        }

        public EditorDocument Document
        {
            get { return document; }
            set
            {
                if (document != null) document.TextChanged -= OnDocumentTextChanged;
                var old = document;
                document = value ?? new EditorDocument();
                document.TextChanged += OnDocumentTextChanged;
                SetBoxText(document.CurrentSnapshot.Text);
                DocumentChanged?.Invoke(this, new EditorDocumentChangedEventArgs(old, document));
            }
        }

        public new string Text
        {
            get { return document.CurrentSnapshot.Text; }
            set { document.SetText(value); }
        }

        public IEditorView ActiveView { get { return view; } }

        /// <summary>The editor's completion and tool-tip sessions.</summary>
        public IntelliPrompt.IntelliPromptManager IntelliPrompt { get; } = new IntelliPrompt.IntelliPromptManager();

        public double ZoomLevel { get; set; } = 1.0;
        public bool IsLineNumberMarginVisible { get; set; }
        public bool IsOutliningMarginVisible { get; set; }
        public bool IsSelectionMarginVisible { get; set; }
        public bool CanSplitHorizontally { get; set; }
        public bool IsTextDataBindingEnabled { get; set; }
        public bool AreLineModificationMarksVisible { get; set; }
        public bool IsCurrentLineHighlightingEnabled { get; set; }
        public bool IsWordWrapEnabled
        {
            get { return TextWrapping != TextWrapping.NoWrap; }
            set { TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap; }
        }

        public event EventHandler<PasteDragDropEventArgs> PasteDragDrop;

        public event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;
        public event EventHandler<EditorSnapshotChangingEventArgs> DocumentTextChanging;
        public event EventHandler<EditorViewSelectionEventArgs> ViewSelectionChanged;
        public event EventHandler<EditorDocumentChangedEventArgs> DocumentChanged;

        private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e)
        {
            if (!updating)
            {
                SetBoxText(e.NewSnapshot.Text);
            }
            DocumentTextChanged?.Invoke(this, new EditorSnapshotChangedEventArgs(view, e));
        }

        private void SetBoxText(string text)
        {
            updating = true;
            try { base.Text = text; } finally { updating = false; }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ViewSelectionChanged?.Invoke(this, new EditorViewSelectionEventArgs(view));
        }

        /// <summary>The context menu the editor shows; derived editors add items to it.</summary>
        protected virtual ContextMenu CreateDefaultContextMenu()
        {
            var menu = new ContextMenu();
            menu.Items.Add(new MenuItem { Header = "Cut", Command = ApplicationCommands.Cut });
            menu.Items.Add(new MenuItem { Header = "Copy", Command = ApplicationCommands.Copy });
            menu.Items.Add(new MenuItem { Header = "Paste", Command = ApplicationCommands.Paste });
            return menu;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (ContextMenu == null) ContextMenu = CreateDefaultContextMenu();
            base.OnContextMenuOpening(e);
        }

        /// <summary>Lets PasteDragDrop handlers change pasted text before it is inserted.</summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (PasteDragDrop != null && e.Key == System.Windows.Input.Key.V && (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0 && Clipboard.ContainsText())
            {
                var args = new PasteDragDropEventArgs(Clipboard.GetText());
                PasteDragDrop(this, args);
                view.ReplaceSelectedText(TextChangeTypes.Paste, args.Text);
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        public IHitTestResult HitTest(Point location)
        {
            var index = GetCharacterIndexFromPoint(location, true);
            return new HitTestResult(view, index < 0 ? 0 : index);
        }

        internal void RaiseTextChanging(EditorSnapshotChangingEventArgs e)
        {
            DocumentTextChanging?.Invoke(this, e);
        }

        private class EditorView : IEditorView, ITextViewSelection
        {
            private readonly SyntaxEditor editor;
            public EditorView(SyntaxEditor editor) { this.editor = editor; IntelliPrompt = new IntelliPrompt.IntelliPromptStub(); }
            public SyntaxEditor SyntaxEditor { get { return editor; } }
            public ITextSnapshot CurrentSnapshot { get { return editor.document.CurrentSnapshot; } }
            public ITextViewSelection Selection { get { return this; } }
            public string SelectedText { get { return editor.SelectedText; } }
            public IntelliPrompt.IIntelliPrompt IntelliPrompt { get; private set; }
            public void ReplaceSelectedText(TextChangeTypes type, string text) { editor.SelectedText = text; }
            public void InsertText(string text) { editor.SelectedText = text; editor.SelectionLength = 0; editor.SelectionStart += text.Length; }
            public int PositionToOffset(TextPosition position) { return CurrentSnapshot.PositionToOffset(position); }
            /// <summary>The first line shown (the text box's first visible line).</summary>
            public TextPosition FirstVisiblePosition
            {
                get { return new TextPosition(Math.Max(0, editor.GetFirstVisibleLineIndex()), 0); }
                set { editor.ScrollToLine(Math.Min(value.Line, Math.Max(0, editor.LineCount - 1))); }
            }
            public TextPosition OffsetToPosition(int offset) { return CurrentSnapshot.OffsetToPosition(offset); }
            public TextPosition LocationToPosition(Point location, LocationToPositionAlgorithm algorithm)
            {
                int index = editor.GetCharacterIndexFromPoint(location, true);
                return OffsetToPosition(index < 0 ? 0 : index);
            }
            public TextBounds GetCharacterBounds(TextPosition position) { return GetCharacterBounds(PositionToOffset(position)); }
            public TextBounds GetCharacterBounds(int offset) { return new TextBounds(editor.GetRectFromCharacterIndex(Math.Max(0, Math.Min(offset, editor.Text.Length)))); }
            public bool HasFocus { get { return editor.IsKeyboardFocusWithin; } }
            public System.Windows.FrameworkElement VisualElement { get { return editor; } }
            public IViewScroller Scroller { get { return new ViewScroller(this); } }
            public System.Collections.Generic.IEnumerable<Margins.IEditorViewMargin> Margins { get { return margins; } }
            private readonly Margins.IEditorViewMargin[] margins = { new Primitives.EditorLineNumberMargin(), new Primitives.EditorOutliningMargin() };
            public event EventHandler<EditorViewSelectionEventArgs> SelectionChanged
            {
                add { editor.ViewSelectionChanged += value; }
                remove { editor.ViewSelectionChanged -= value; }
            }
            public void Scroll(int lines) { editor.ScrollToLine(Math.Max(0, editor.GetFirstVisibleLineIndex() + lines)); }
            public event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout
            {
                add { editor.LayoutUpdated += Handler(value); }
                remove { }
            }
            private EventHandler Handler(EventHandler<TextViewTextAreaLayoutEventArgs> value) { return (s, e) => value(editor, new TextViewTextAreaLayoutEventArgs(this)); }

            public int StartOffset { get { return editor.SelectionStart; } set { editor.Select(Math.Max(0, value), 0); } }
            public int EndOffset { get { return editor.SelectionStart + editor.SelectionLength; } set { editor.SelectionLength = Math.Max(0, value - editor.SelectionStart); } }
            public int CaretOffset { get { return editor.CaretIndex; } set { editor.CaretIndex = Math.Max(0, value); } }
            public TextPosition StartPosition { get { return OffsetToPosition(StartOffset); } set { StartOffset = PositionToOffset(value); } }
            public TextPosition EndPosition { get { return OffsetToPosition(EndOffset); } set { EndOffset = PositionToOffset(value); } }
            public TextPosition CaretPosition { get { return OffsetToPosition(CaretOffset); } set { CaretOffset = PositionToOffset(value); } }
            public TextSnapshotRange SnapshotRange { get { return new TextSnapshotRange(CurrentSnapshot, StartOffset, EndOffset); } }
            public TextSnapshotOffset EndSnapshotOffset { get { return new TextSnapshotOffset(CurrentSnapshot, EndOffset); } }
            public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } }
            public void SelectAll() { editor.SelectAll(); }
            public void SelectRange(int startOffset, int length) { editor.Select(Math.Max(0, startOffset), Math.Max(0, length)); }
            public void SelectRange(TextRange range) { SelectRange(range.FirstOffset, range.LastOffset - range.FirstOffset); }
            public void Collapse() { editor.SelectionLength = 0; }
        }
    }

    public interface IViewScroller
    {
        void ScrollIntoView(TextPosition position, bool center);
    }

    internal class ViewScroller : IViewScroller
    {
        private readonly IEditorView view;
        public ViewScroller(IEditorView view) { this.view = view; }
        public void ScrollIntoView(TextPosition position, bool center) { view.SyntaxEditor.ScrollToLine(Math.Max(0, Math.Min(position.Line, view.SyntaxEditor.LineCount - 1))); }
    }

    /// <summary>The box a character is drawn in, relative to the editor.</summary>
    public struct TextBounds
    {
        public TextBounds(Rect rect) { Left = rect.Left; Top = rect.Top; Width = rect.Width; Height = rect.Height; }
        public double Left { get; private set; }
        public double Top { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double Right { get { return Left + Width; } }
        public double Bottom { get { return Top + Height; } }
    }

    /// <summary>Editor commands the plain editor supports through the TextBox's own commands.</summary>
    public static class EditorCommands
    {
        public static readonly RoutedUICommand FormatDocument = new RoutedUICommand("Format Document", "FormatDocument", typeof(EditorCommands));
        public static readonly RoutedUICommand CommentLines = new RoutedUICommand("Comment Lines", "CommentLines", typeof(EditorCommands));
        public static readonly RoutedUICommand UncommentLines = new RoutedUICommand("Uncomment Lines", "UncommentLines", typeof(EditorCommands));
    }

    public interface IHitTestResult
    {
        IEditorView View { get; }
        TextPosition Position { get; }
        int Offset { get; }
        HitTestResultType Type { get; }
        Margins.IEditorViewMargin ViewMargin { get; }
        ActiproSoftware.Text.ITextSnapshotLine ViewLine { get; }
    }

    public enum HitTestResultType
    {
        None,
        CollapsedRegion,
        View,
        ViewMargin,
        Text,
        ViewTextAreaOverCharacter,
        ViewTextAreaOverLine,
    }

    internal class HitTestResult : IHitTestResult
    {
        public HitTestResult(IEditorView view, int offset) { View = view; Offset = offset; Position = view.OffsetToPosition(offset); }
        public IEditorView View { get; private set; }
        public TextPosition Position { get; private set; }
        public int Offset { get; private set; }
        public HitTestResultType Type { get { return HitTestResultType.ViewTextAreaOverCharacter; } }
        public Margins.IEditorViewMargin ViewMargin { get { return null; } }
        public ActiproSoftware.Text.ITextSnapshotLine ViewLine { get { return View.CurrentSnapshot.Lines[Position.Line]; } }
    }

    public class EditorSnapshotChangedEventArgs : TextSnapshotChangedEventArgs
    {
        public EditorSnapshotChangedEventArgs(IEditorView view, TextSnapshotChangedEventArgs e) : base(e.OldSnapshot, e.NewSnapshot) { View = view; }
        public IEditorView View { get; private set; }
    }

    public class EditorSnapshotChangingEventArgs : TextSnapshotChangingEventArgs
    {
        public EditorSnapshotChangingEventArgs(IEditorView view, ITextSnapshot snapshot) : base(snapshot) { View = view; }
        public IEditorView View { get; private set; }
    }

    public class PasteDragDropEventArgs : EventArgs
    {
        public PasteDragDropEventArgs(string text) { Text = text; }
        public string Text { get; set; }
    }

    public class TextViewTextAreaLayoutEventArgs : EventArgs
    {
        public TextViewTextAreaLayoutEventArgs(IEditorView view) { View = view; }
        public IEditorView View { get; private set; }
    }

    public class EditorViewSelectionEventArgs : EventArgs
    {
        public EditorViewSelectionEventArgs(IEditorView view) { View = view; }
        public IEditorView View { get; private set; }
    }

    public class EditorDocumentChangedEventArgs : EventArgs
    {
        public EditorDocumentChangedEventArgs(EditorDocument oldValue, EditorDocument newValue) { OldValue = oldValue; NewValue = newValue; }
        public EditorDocument OldValue { get; private set; }
        public EditorDocument NewValue { get; private set; }
    }
}

namespace ActiproSoftware.Text.Implementation
{
    public class EditorDocument : CodeDocument, ActiproSoftware.Windows.Controls.SyntaxEditor.IEditorDocument
    {
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public class IntelliPromptSessionCollection : System.Collections.ObjectModel.Collection<IIntelliPromptSession>
    {
        public event EventHandler<ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession>> ItemAdding;

        protected override void InsertItem(int index, IIntelliPromptSession item)
        {
            var args = new ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IIntelliPromptSession>(item);
            ItemAdding?.Invoke(this, args);
            if (!args.Cancel) base.InsertItem(index, item);
        }
    }

    public class IntelliPromptManager
    {
        public IntelliPromptSessionCollection Sessions { get; } = new IntelliPromptSessionCollection();
    }

    public interface IIntelliPrompt
    {
        void RequestCompletionSession();
        void RequestParameterInfoSession();
        void RequestQuickInfoSession();
    }

    internal class IntelliPromptStub : IIntelliPrompt
    {
        public void RequestCompletionSession() { }
        public void RequestParameterInfoSession() { }
        public void RequestQuickInfoSession() { }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins
{
    public interface IEditorViewMargin
    {
        string Key { get; }
        System.Windows.UIElement VisualElement { get; }
    }

    public static class EditorViewMarginKeys
    {
        public const string LineNumbers = "LineNumbers";
        public const string Outlining = "Outlining";
    }

}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives
{
    /// <summary>The find box of the editor: a text box whose text is searched for in the editor.</summary>
    public class EditorSearchView : System.Windows.Controls.TextBox
    {
        public SyntaxEditor SyntaxEditor { get; set; }

        public void FocusFindWhatTextBox()
        {
            Focus();
            SelectAll();
        }
    }

    /// <summary>The line number margin; the plain editor shows none, so it has no width.</summary>
    public class EditorLineNumberMargin : System.Windows.FrameworkElement, Margins.IEditorViewMargin
    {
        public string Key { get { return Margins.EditorViewMarginKeys.LineNumbers; } }
        public System.Windows.UIElement VisualElement { get { return this; } }
    }

    public class EditorOutliningMargin : System.Windows.FrameworkElement, Margins.IEditorViewMargin
    {
        public string Key { get { return Margins.EditorViewMarginKeys.Outlining; } }
        public System.Windows.UIElement VisualElement { get { return this; } }
    }

    /// <summary>The type/member drop-down of a code editor; the plain editor lists nothing.</summary>
    public class NavigableSymbolSelector : System.Windows.Controls.ComboBox
    {
        public SyntaxEditor SyntaxEditor { get; set; }
        public object SelectedRootSymbol { get; set; }
        /// <summary>The members listed for the current type; the plain editor lists none.</summary>
        public System.Collections.Generic.IEnumerable<NavigableSymbol> MemberSymbols { get { return new NavigableSymbol[0]; } }
    }

    public class NavigableSymbol
    {
        public string Name { get; set; }
        public object ContentProvider { get; set; }
    }
}

// Stand-in for the syntax-editor suite's text model (ActiproSoftware.Text): snapshots, ranges,
// documents and languages over a plain string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text
{
    public interface ITextSnapshot
    {
        string Text { get; }
        int Length { get; }
        ITextDocument Document { get; }
        ITextSnapshotLines Lines { get; }
        TextPosition OffsetToPosition(int offset);
        int PositionToOffset(TextPosition position);
        string GetSubstring(TextRange range);
        TextSnapshotRange SnapshotRange { get; }
        TextRange TextRange { get; }
        string GetText(LineTerminator lineTerminator);
    }

    public enum LineTerminator
    {
        CarriageReturnNewline,
        Newline,
    }

    public interface ITextSnapshotLines : IEnumerable<ITextSnapshotLine>
    {
        int Count { get; }
        ITextSnapshotLine this[int index] { get; }
    }

    public interface ITextSnapshotLine
    {
        int Index { get; }
        int StartOffset { get; }
        int EndOffset { get; }
        int Length { get; }
        string Text { get; }
        TextSnapshotRange SnapshotRange { get; }
    }

    public class TextSnapshot : ITextSnapshot, ITextSnapshotLines
    {
        private readonly List<Line> lines = new List<Line>();

        public TextSnapshot(ITextDocument document, string text)
        {
            Document = document;
            Text = text ?? string.Empty;
            int start = 0;
            for (int i = 0; i <= Text.Length; i++)
            {
                if (i == Text.Length || Text[i] == '\n')
                {
                    lines.Add(new Line(this, lines.Count, start, i));
                    start = i + 1;
                }
            }
        }

        public string Text { get; private set; }
        public int Length { get { return Text.Length; } }
        public ITextDocument Document { get; private set; }
        public ITextSnapshotLines Lines { get { return this; } }
        public TextSnapshotRange SnapshotRange { get { return new TextSnapshotRange(this, 0, Length); } }
        public TextRange TextRange { get { return new TextRange(0, Length); } }
        public string GetText(LineTerminator lineTerminator)
        {
            var text = Text.Replace("\r\n", "\n");
            return lineTerminator == LineTerminator.CarriageReturnNewline ? text.Replace("\n", "\r\n") : text;
        }
        int ITextSnapshotLines.Count { get { return lines.Count; } }
        ITextSnapshotLine ITextSnapshotLines.this[int index] { get { return lines[index]; } }
        IEnumerator<ITextSnapshotLine> IEnumerable<ITextSnapshotLine>.GetEnumerator() { return lines.Cast<ITextSnapshotLine>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return lines.GetEnumerator(); }

        public TextPosition OffsetToPosition(int offset)
        {
            var line = lines.LastOrDefault(l => l.StartOffset <= offset) ?? lines[0];
            return new TextPosition(line.Index, offset - line.StartOffset);
        }

        public int PositionToOffset(TextPosition position)
        {
            if (position.Line >= lines.Count) return Length;
            var line = lines[Math.Max(0, position.Line)];
            return Math.Min(line.StartOffset + position.Character, line.EndOffset);
        }

        public string GetSubstring(TextRange range)
        {
            int start = Math.Max(0, Math.Min(range.StartOffset, Length));
            int end = Math.Max(start, Math.Min(range.EndOffset, Length));
            return Text.Substring(start, end - start);
        }

        public string GetSubstring(int offset, int length)
        {
            return GetSubstring(new TextRange(offset, offset + length));
        }

        private class Line : ITextSnapshotLine
        {
            private readonly TextSnapshot snapshot;
            public Line(TextSnapshot snapshot, int index, int start, int end) { this.snapshot = snapshot; Index = index; StartOffset = start; EndOffset = end; }
            public int Index { get; private set; }
            public int StartOffset { get; private set; }
            public int EndOffset { get; private set; }
            public int Length { get { return EndOffset - StartOffset; } }
            public string Text { get { return snapshot.Text.Substring(StartOffset, Length).TrimEnd('\r'); } }
            public TextSnapshotRange SnapshotRange { get { return new TextSnapshotRange(snapshot, StartOffset, EndOffset); } }
        }
    }

    public struct TextPosition
    {
        public TextPosition(int line, int character) { Line = line; Character = character; }
        public int Line { get; set; }
        public int Character { get; set; }
        /// <summary>1-based line, as shown to the user.</summary>
        public int DisplayLine { get { return Line + 1; } }
        /// <summary>1-based character, as shown to the user.</summary>
        public int DisplayCharacter { get { return Character + 1; } }
        public static readonly TextPosition Zero = new TextPosition(0, 0);
    }

    public struct TextRange
    {
        public TextRange(int offset) : this(offset, offset) { }
        public TextRange(int startOffset, int endOffset) { StartOffset = startOffset; EndOffset = endOffset; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public int Length { get { return EndOffset - StartOffset; } }
        public int FirstOffset { get { return Math.Min(StartOffset, EndOffset); } }
        public int LastOffset { get { return Math.Max(StartOffset, EndOffset); } }
        public bool IsZeroLength { get { return StartOffset == EndOffset; } }
        public bool Contains(int offset) { return offset >= FirstOffset && offset < LastOffset; }
        public bool IntersectsWith(TextRange range) { return range.FirstOffset <= LastOffset && range.LastOffset >= FirstOffset; }
        public static TextRange FromSpan(int offset, int length) { return new TextRange(offset, offset + length); }
        public static readonly TextRange Deleted = new TextRange(-1, -1);
    }

    public struct TextSnapshotOffset
    {
        public TextSnapshotOffset(ITextSnapshot snapshot, int offset) { Snapshot = snapshot; Offset = offset; }
        public ITextSnapshot Snapshot { get; private set; }
        public int Offset { get; private set; }
        public TextPosition Position { get { return Snapshot.OffsetToPosition(Offset); } }
        public bool IsDeleted { get { return Snapshot == null; } }
        public char Character { get { return Offset >= 0 && Offset < Snapshot.Length ? Snapshot.Text[Offset] : '\0'; } }
        public ITextSnapshotLine Line { get { return Snapshot.Lines[Snapshot.OffsetToPosition(Offset).Line]; } }
        public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode mode) { return new TextSnapshotOffset(snapshot, Math.Min(Offset, snapshot.Length)); }
        public static explicit operator int(TextSnapshotOffset offset) { return offset.Offset; }
    }

    public struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset) { Snapshot = snapshot; StartOffset = startOffset; EndOffset = endOffset; }
        public TextSnapshotRange(ITextSnapshot snapshot, TextRange range) : this(snapshot, range.StartOffset, range.EndOffset) { }
        public TextSnapshotRange(ITextSnapshot snapshot, int offset) : this(snapshot, offset, offset) { }
        public ITextSnapshot Snapshot { get; private set; }
        public int StartOffset { get; private set; }
        public int EndOffset { get; private set; }
        public int Length { get { return EndOffset - StartOffset; } }
        public bool IsZeroLength { get { return StartOffset == EndOffset; } }
        public bool IsDeleted { get { return Snapshot == null; } }
        public TextRange TextRange { get { return new TextRange(StartOffset, EndOffset); } }
        public TextSnapshotOffset StartSnapshotOffset { get { return new TextSnapshotOffset(Snapshot, StartOffset); } }
        public TextSnapshotOffset EndSnapshotOffset { get { return new TextSnapshotOffset(Snapshot, EndOffset); } }
        public TextPosition StartPosition { get { return Snapshot.OffsetToPosition(StartOffset); } }
        public TextPosition EndPosition { get { return Snapshot.OffsetToPosition(EndOffset); } }
        public string Text { get { return Snapshot == null ? string.Empty : Snapshot.GetSubstring(TextRange); } }
        public static TextSnapshotRange FromSpan(ITextSnapshot snapshot, int offset, int length) { return new TextSnapshotRange(snapshot, offset, offset + length); }
        public bool IntersectsWith(TextSnapshotRange range) { return TextRange.IntersectsWith(range.TextRange); }
        public bool IntersectsWith(TextRange range) { return TextRange.IntersectsWith(range); }
        public bool Contains(int offset) { return offset >= StartOffset && offset <= EndOffset; }
        public TextSnapshotRange TranslateTo(ITextSnapshot snapshot, TextRangeTrackingModes mode)
        {
            int end = Math.Min(EndOffset, snapshot.Length);
            return new TextSnapshotRange(snapshot, Math.Min(StartOffset, end), end);
        }
        public static readonly TextSnapshotRange Deleted = new TextSnapshotRange(null, -1, -1);
        public TextVersionRange VersionRange { get { return new TextVersionRange(this); } }
        public static explicit operator TextRange(TextSnapshotRange range) { return range.TextRange; }
    }

    public enum TextOffsetTrackingMode
    {
        Default,
        Negative,
        Positive,
    }

    /// <summary>A range that follows a document's later versions.</summary>
    public class TextVersionRange
    {
        private readonly TextSnapshotRange range;
        public TextVersionRange(TextSnapshotRange range) { this.range = range; }
        public TextSnapshotRange Translate(ITextSnapshot snapshot) { return range.TranslateTo(snapshot, TextRangeTrackingModes.Default); }
        public bool IntersectsWith(TextVersionRange other) { return other != null && range.IntersectsWith(other.range); }
    }

    [Flags]
    public enum TextRangeTrackingModes
    {
        Default = 0,
        ExpandFirstEdge = 1,
        ExpandLastEdge = 2,
        DeleteWhenZeroLength = 4,
    }

    public class NormalizedTextSnapshotRangeCollection : IEnumerable<TextSnapshotRange>
    {
        private readonly List<TextSnapshotRange> ranges;

        public NormalizedTextSnapshotRangeCollection(TextSnapshotRange range) { ranges = new List<TextSnapshotRange> { range }; }
        public NormalizedTextSnapshotRangeCollection(IEnumerable<TextSnapshotRange> ranges) { this.ranges = ranges.OrderBy(r => r.StartOffset).ToList(); }
        public int Count { get { return ranges.Count; } }
        public TextSnapshotRange this[int index] { get { return ranges[index]; } }
        public ITextSnapshot Snapshot { get { return ranges.Count > 0 ? ranges[0].Snapshot : null; } }
        public bool IntersectsWith(TextRange range) { return ranges.Any(r => r.IntersectsWith(range)); }
        public IEnumerator<TextSnapshotRange> GetEnumerator() { return ranges.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TextSnapshotChangedEventArgs : EventArgs
    {
        public TextSnapshotChangedEventArgs(ITextSnapshot oldSnapshot, ITextSnapshot newSnapshot) { OldSnapshot = oldSnapshot; NewSnapshot = newSnapshot; }
        public ITextSnapshot OldSnapshot { get; private set; }
        public ITextSnapshot NewSnapshot { get; private set; }
        public ITextChange TextChange { get { return null; } }
        public bool IsTypedWordStart { get { return false; } }
        public string TypedText { get { return string.Empty; } }
    }

    public class TextSnapshotChangingEventArgs : EventArgs
    {
        public TextSnapshotChangingEventArgs(ITextSnapshot snapshot) : this(snapshot, snapshot) { }
        public TextSnapshotChangingEventArgs(ITextSnapshot snapshot, ITextSnapshot newSnapshot) { OldSnapshot = snapshot; NewSnapshot = newSnapshot; }
        public ITextSnapshot OldSnapshot { get; private set; }
        public ITextSnapshot NewSnapshot { get; private set; }
        public bool Cancel { get; set; }
        public ITextChange TextChange { get { return null; } }
    }

    public interface ITextChangeType
    {
        string Key { get; }
    }

    public interface ITextChange
    {
        ITextChangeType Type { get; }
        System.Collections.Generic.IList<ITextChangeOperation> Operations { get; }
    }

    public interface ITextChangeOperation
    {
        int Offset { get; }
        int InsertionLength { get; }
        int DeletionLength { get; }
    }

    public interface ITextDocument
    {
        ITextSnapshot CurrentSnapshot { get; }
        void SetText(string text);
        bool IsReadOnly { get; set; }
        PropertyDictionary Properties { get; }
        event EventHandler<TextSnapshotChangedEventArgs> TextChanged;
        event EventHandler<TextSnapshotChangingEventArgs> TextChanging;
        string FileName { get; set; }
        bool IsModified { get; set; }
    }

    /// <summary>Named values kept with a document.</summary>
    public class PropertyDictionary : Dictionary<object, object>
    {
        public bool TryGetValue<T>(object key, out T value)
        {
            object item;
            if (base.TryGetValue(key, out item) && item is T)
            {
                value = (T)item;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    public interface ICodeDocument : ITextDocument
    {
        ISyntaxLanguage Language { get; set; }
        Parsing.IParseData ParseData { get; set; }
        IndicatorManager IndicatorManager { get; }
        event EventHandler<ParseDataPropertyChangedEventArgs> ParseDataChanged;
    }

    public class ParseDataPropertyChangedEventArgs : EventArgs
    {
        public Parsing.IParseData OldValue { get; set; }
        public Parsing.IParseData NewValue { get; set; }
    }

    public interface ISyntaxLanguage
    {
        string Key { get; }
        void RegisterService<T>(T service) where T : class;
        void RegisterService(object service);
        T GetService<T>() where T : class;
        IEnumerable<T> GetServices<T>() where T : class;
        bool UnregisterService<T>() where T : class;
    }

    public interface IClassificationType
    {
        string Key { get; }
        string Description { get; }
    }

    public class ClassificationType : IClassificationType
    {
        public ClassificationType(string key) : this(key, key) { }
        public ClassificationType(string key, string description) { Key = key; Description = description; }
        public string Key { get; private set; }
        public string Description { get; private set; }
    }

    public static class ClassificationTypes
    {
        public static readonly IClassificationType SyntaxError = new ClassificationType("SyntaxError");
        public static readonly IClassificationType Warning = new ClassificationType("Warning");
        public static readonly IClassificationType CompilerError = new ClassificationType("CompilerError");
        public static readonly IClassificationType Comment = new ClassificationType("Comment");
        public static readonly IClassificationType Keyword = new ClassificationType("Keyword");
        public static readonly IClassificationType Identifier = new ClassificationType("Identifier");
        public static readonly IClassificationType String = new ClassificationType("String");
        public static readonly IClassificationType Number = new ClassificationType("Number");
        public static readonly IClassificationType Operator = new ClassificationType("Operator");
        public static readonly IClassificationType PlainText = new ClassificationType("PlainText");
        public static readonly IClassificationType XmlTag = new ClassificationType("XmlTag");
    }

    public interface IUndoHistory
    {
        void Clear();
    }
}

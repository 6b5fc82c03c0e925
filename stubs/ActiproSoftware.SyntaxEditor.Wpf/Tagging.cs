// Stand-in for the syntax-editor suite's tagging model (ActiproSoftware.Text.Tagging): taggers
// produce tags over ranges; the plain editor does not render them.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text.Tagging
{
    public interface ITag
    {
    }

    public interface IClassificationTag : ITag
    {
        IClassificationType ClassificationType { get; }
    }

    public interface ISquiggleTag : IClassificationTag
    {
        object ContentProvider { get; }
    }

    public struct TagSnapshotRange<T> where T : ITag
    {
        public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag) { SnapshotRange = snapshotRange; Tag = tag; }
        public TextSnapshotRange SnapshotRange { get; private set; }
        public T Tag { get; private set; }
    }

    public class TagVersionRange<T> where T : ITag
    {
        public TagVersionRange(TextSnapshotRange snapshotRange, T tag) { SnapshotRange = snapshotRange; Tag = tag; }
        public TextVersionRange VersionRange { get { return new TextVersionRange(SnapshotRange); } }
        public TextSnapshotRange SnapshotRange { get; private set; }
        public T Tag { get; private set; }
        public TextSnapshotRange Translate(ITextSnapshot snapshot) { return SnapshotRange.TranslateTo(snapshot, TextRangeTrackingModes.Default); }
    }

    public class TagsChangedEventArgs : EventArgs
    {
        public TagsChangedEventArgs(TextSnapshotRange snapshotRange) { SnapshotRange = snapshotRange; }
        public TextSnapshotRange SnapshotRange { get; private set; }
    }

    public interface ITagger<T> where T : ITag
    {
        IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter);
        event EventHandler<TagsChangedEventArgs> TagsChanged;
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    public abstract class TaggerBase<T> : ITagger<T> where T : ITag
    {
        protected TaggerBase(string key, IEnumerable<Utility.Ordering> orderings, ICodeDocument document)
            : this(key, orderings, document, false) { }

        protected TaggerBase(string key, IEnumerable<Utility.Ordering> orderings, ICodeDocument document, bool isForLanguage)
        {
            Document = document;
        }

        public ICodeDocument Document { get; private set; }

        public abstract IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter);

        public event EventHandler<TagsChangedEventArgs> TagsChanged;

        /// <summary>Called when the tagger is no longer used.</summary>
        protected virtual void OnClosed()
        {
        }

        protected virtual void OnTagsChanged(TagsChangedEventArgs e)
        {
            TagsChanged?.Invoke(this, e);
        }
    }

    public class ClassificationTag : IClassificationTag
    {
        public ClassificationTag() { }
        public ClassificationTag(IClassificationType classificationType) { ClassificationType = classificationType; }
        public IClassificationType ClassificationType { get; set; }
    }

    public class SquiggleTag : ISquiggleTag
    {
        public SquiggleTag() { }
        public SquiggleTag(IClassificationType classificationType) { ClassificationType = classificationType; }
        public SquiggleTag(IClassificationType classificationType, object contentProvider) { ClassificationType = classificationType; ContentProvider = contentProvider; }
        public IClassificationType ClassificationType { get; set; }
        public object ContentProvider { get; set; }
    }

    /// <summary>Registers a tagger type with a language; the plain editor never asks for the taggers.</summary>
    public class TextViewTaggerProvider<T> where T : class
    {
        public TextViewTaggerProvider(Type taggerType) { TaggerType = taggerType; }
        public TextViewTaggerProvider(string key) { TaggerType = typeof(T); }
        public Type TaggerType { get; private set; }
    }

    public class CodeDocumentTaggerProvider<T> : ICodeDocumentTaggerProvider where T : class
    {
        public CodeDocumentTaggerProvider(Type taggerType) { TaggerType = taggerType; }
        public CodeDocumentTaggerProvider(string key, Type taggerType) { TaggerType = taggerType; }
        public Type TaggerType { get; private set; }

        /// <summary>The document's tagger of this type, made on first use (taggers take the document in their constructor).</summary>
        public ITagger<TTag> GetTagger<TTag>(ICodeDocument document) where TTag : ITag
        {
            object tagger;
            if (!document.Properties.TryGetValue(TaggerType, out tagger))
            {
                tagger = Activator.CreateInstance(TaggerType, document);
                document.Properties[TaggerType] = tagger;
            }
            return tagger as ITagger<TTag>;
        }
    }
}

namespace ActiproSoftware.Text.Utility
{
    public class Ordering
    {
        public Ordering(string key, OrderPlacement placement) { Key = key; Placement = placement; }
        public string Key { get; private set; }
        public OrderPlacement Placement { get; private set; }
    }

    public enum OrderPlacement
    {
        Before,
        After,
    }
}

using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace Alrora.Device.Razor
{
    /// <summary>Creates the IntelliPrompt context at a template offset, taken at the matching offset of the generated class.</summary>
    public class TranslatedCSharpContextFactory
    {
        private readonly Func<TextSnapshotOffset, TextSnapshotOffset?> translate;

        public TranslatedCSharpContextFactory(Func<TextSnapshotOffset, TextSnapshotOffset?> translate)
        {
            this.translate = translate;
        }

        public IDotNetContext CreateContext(TextSnapshotOffset offset, DotNetContextKind kind)
        {
            var generated = translate(offset);
            return generated == null ? null : new TranslatedContext(generated.Value, kind);
        }

        public object CreateContext(TextSnapshotOffset offset)
        {
            return CreateContext(offset, DotNetContextKind.Self);
        }

        private class TranslatedContext : IDotNetContext
        {
            public TranslatedContext(TextSnapshotOffset offset, DotNetContextKind kind)
            {
                SnapshotOffset = offset;
                Kind = kind;
            }

            public IEditorView View { get { return null; } }

            public TextSnapshotOffset SnapshotOffset { get; private set; }

            public DotNetContextKind Kind { get; private set; }
        }
    }
}

namespace Alrora.Device.Razor {
    using System;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Languages.CSharp.Implementation;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    /// Provides context-sensitive quick info support for C#.
    /// </summary>
    public class TranslatedCSharpQuickInfoProvider : CSharpQuickInfoProvider {
        
        /// <summary>
        /// Attempts to get a context for the <see cref="IQuickInfo"/>.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> to use to get the context.</param>
        /// <param name="offset">The offset to use to get the context.</param>
        /// <returns>
        /// If successful, an object that can be used to provide a context; otherwise, <c>null</c> (meaning nothing
        /// should be shown).
        /// </returns>
        public override object GetContext(IEditorView view, int offset) {
            // Uses the offset argument, such as a hovered position, rather than the caret.
            if (view == null)
                throw new ArgumentNullException("view");;
            
            // Get whether the parse data has generated code information
            RazorParseData parseData = (view.SyntaxEditor.Document as ICodeDocument).ParseData as RazorParseData;
            // Unlike completion and parameter info, there is no mapping check first; any offset is
            // handed to the factory.
            if (parseData != null) {
                // The translation delegate lets the factory map the hovered position into
                // generated C#.
                TranslatedCSharpContextFactory factory = new TranslatedCSharpContextFactory(parseData.TranslateEditorToGenerated);
                
                // Return the code-behind context
                return factory.CreateContext(new TextSnapshotOffset(view.CurrentSnapshot, offset));
            }

            // Return no context (meaning that nothing will be shown)
            return null;
        }
    }
}

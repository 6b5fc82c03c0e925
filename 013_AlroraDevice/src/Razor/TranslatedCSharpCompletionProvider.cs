namespace Alrora.Device.Razor {
    using System;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Languages.CSharp.Implementation;
    using ActiproSoftware.Text.Languages.DotNet;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    
    /// Provides context-sensitive completion support for C#.
    
    /// </summary>
    public class TranslatedCSharpCompletionProvider : CSharpCompletionProvider {
        
        /// <summary>
        
        /// Creates and returns a new <see cref="IDotNetContext"/> instance appropriate for the current document and view.
        
        /// </summary>
        
        /// <param name="view">The <see cref="IEditorView"/> to which to retrieve the context.</param>
        
        /// <returns>
        
        /// An <see cref="IDotNetContext"/> instance.
        
        /// </returns>
        protected override IDotNetContext CreateContext(IEditorView view) {
            // Returning null elsewhere below hides completion; only a missing view is treated as
            // an error.
            if (view == null)
                throw new ArgumentNullException("view");;
            
            // Get whether the parse data has generated code information
            RazorParseData parseData = (view.SyntaxEditor.Document as ICodeDocument).ParseData as RazorParseData;
            // Null when the document is not Razor-parsed, in which case no completion list
            // appears.
            if (parseData != null) {
                // Ensure the user is editing a location in the original text that does have generated code
                TextSnapshotOffset? generatedLocation = parseData.TranslateEditorToGenerated(view.Selection.EndSnapshotOffset);
                // A null result means the caret is in template text with no generated C# behind
                // it, so completion stays off there.
                if (generatedLocation != null) {
                    // The factory maps editor offsets into the generated C# so the context is
                    // built from that code rather than from the template text.
                    TranslatedCSharpContextFactory factory = new TranslatedCSharpContextFactory(parseData.TranslateEditorToGenerated);
                    
                    // Return the code-behind context
                    return factory.CreateContext(view.Selection.EndSnapshotOffset, DotNetContextKind.AutoComplete);
                }   
            }

            // Return no context (meaning that nothing will be shown)
            return null;
        }
    }
}

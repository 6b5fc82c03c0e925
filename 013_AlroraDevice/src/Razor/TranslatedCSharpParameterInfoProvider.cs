namespace Alrora.Device.Razor {
    using System;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Languages.CSharp.Implementation;
    using ActiproSoftware.Text.Languages.DotNet;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    /// <summary>
    
    /// Provides context-sensitive parameter information support for C#.
    
    /// </summary>
    public class TranslatedCSharpParameterInfoProvider : CSharpParameterInfoProvider {
        
        /// <summary>
        
        /// Creates and returns a new <see cref="IDotNetContext"/> instance appropriate for the current document and view.
        
        /// </summary>
        
        /// <param name="view">The <see cref="IEditorView"/> to which to retrieve the context.</param>
        
        /// <returns>
        
        /// An <see cref="IDotNetContext"/> instance.
        
        /// </returns>
        protected override IDotNetContext CreateContext(IEditorView view) {
            // Same flow as completion, but the context kind asks for argument hints at the caret.
            if (view == null)
                throw new ArgumentNullException("view");;
            
            // Get whether the parse data has generated code information
            RazorParseData parseData = (view.SyntaxEditor.Document as ICodeDocument).ParseData as RazorParseData;
            // Without Razor parse data no parameter hints are offered.
            if (parseData != null) {
                // Ensure the user is editing a location in the original text that does have generated code
                TextSnapshotOffset? generatedLocation = parseData.TranslateEditorToGenerated(view.Selection.EndSnapshotOffset);
                // Hints appear only where the caret maps into generated C#; elsewhere the null
                // result hides them.
                if (generatedLocation != null) {
                    // Built from the same translation delegate as completion so both agree on
                    // where the code lies.
                    TranslatedCSharpContextFactory factory = new TranslatedCSharpContextFactory(parseData.TranslateEditorToGenerated);
                    
                    // Return the code-behind context
                    return factory.CreateContext(view.Selection.EndSnapshotOffset, DotNetContextKind.MethodOrPropertyArguments);
                }   
            }

            // Return no context (meaning that nothing will be shown)
            return null;
        }
    }
}

using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Alrora.Device.Razor
{
    /// <summary>Completion in the VB code of a Razor template; the VB language of the editor offers no completion list.</summary>
    public class TranslatedVBasicCompletionProvider : CompletionProviderBase
    {
        public override bool RequestSession(IEditorView view, bool canCommitWithoutPopup)
        {
            return false;
        }
    }

    /// <summary>Parameter info in the VB code of a Razor template.</summary>
    public class TranslatedVBasicParameterInfoProvider : ParameterInfoProviderBase
    {
    }

    /// <summary>Quick info in the VB code of a Razor template.</summary>
    public class TranslatedVBasicQuickInfoProvider : QuickInfoProviderBase
    {
    }
}

namespace Alrora.Device
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Languages.DotNet.Resolution;
    using ActiproSoftware.Text.LLParser;
    using ActiproSoftware.Text.Tagging;
    using ActiproSoftware.Text.Utility;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
}

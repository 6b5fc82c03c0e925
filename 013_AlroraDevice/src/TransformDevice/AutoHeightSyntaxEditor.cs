using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace Alrora.Device.TransformDevice
{
    /// <summary>A syntax editor that grows with its text instead of scrolling, for editing snippets inside grid cells.</summary>
    public class AutoHeightSyntaxEditor : SyntaxEditor
    {
        public AutoHeightSyntaxEditor()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }
    }
}

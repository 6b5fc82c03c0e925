using System.Windows.Controls;

namespace Alrora.Core
{
    /// <summary>
    /// The tab control the product's settings pages and TabControlModern are built on.
    /// </summary>
    public class TabControlWithMargin : TabControl
    {
    }
}

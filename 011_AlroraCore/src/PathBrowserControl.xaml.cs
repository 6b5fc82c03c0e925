using System.Windows.Controls;

namespace Alrora.Core
{
	/// <summary>
	/// Allows the user to browse to a file system path.
	/// </summary>
	public partial class PathBrowserControl : UserControl
	{
        /// <summary>
        /// Overlay created by PathBrowsableBehavior above each browsable path field.
        /// </summary>
        public PathBrowserControl()
        {
            InitializeComponent();
        }
    }
}

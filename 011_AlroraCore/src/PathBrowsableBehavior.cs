/*
 * Puts a path-browsing overlay on elements flagged with IsPathBrowsable. A change to the flag
 * caches the main window's data context once in a static field and hooks Loaded. On each load the
 * server state and the flag decide whether the overlay shows. The overlay is a PathBrowserControl
 * inside a FrameworkElementAdorner, created once per element and kept in PathAdorner so later
 * loads only toggle its visibility.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Alrora.Core
{
	/// <summary>
	/// This attached property is added to path UserControls, which in turn adds an adorner over the control. (Feature Request 16470)
	/// </summary>
	
	public class PathBrowsableBehavior : DependencyObject
	{
		/// <summary>
		/// The change callback only hooks Loaded, so the overlay state is settled when the element
		/// loads, not when the value changes.
		/// </summary>
		public static readonly DependencyProperty IsPathBrowsable = DependencyProperty.RegisterAttached(
			"IsPathBrowsable", typeof (bool), typeof (PathBrowsableBehavior), 
            new FrameworkPropertyMetadata(OnIsPathBrowsableChanged));

        /// <summary>
        /// Per-element cache of the created adorner, so ShowAdorner reuses it instead of adding a
        /// second one to the adorner layer.
        /// </summary>
        public static readonly DependencyProperty PathAdorner = DependencyProperty.RegisterAttached(
            "PathAdorner", typeof(FrameworkElementAdorner), typeof(PathBrowsableBehavior));

		/// <summary>
		/// Typed dynamic, so SelectedServer.IsRunningOnServer is bound at run time against whatever
		/// the main window's DataContext holds.
		/// </summary>
		private static dynamic m_MainWindowReference;

		public static bool GetIsPathBrowsable(DependencyObject o)
		{
			return (bool) o.GetValue(IsPathBrowsable);
		}

		public static void SetIsPathBrowsable(DependencyObject o, bool value)
		{
			o.SetValue(IsPathBrowsable, value);
		}

		private static void OnIsPathBrowsableChanged (DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameworkElement fe = d as FrameworkElement;
		    if (fe == null) return;

            // If we don't have the MainWindow's data context yet, grab it.
            if (m_MainWindowReference == null)
		        m_MainWindowReference = Application.Current.MainWindow.DataContext;

		    // Deferred to Loaded because GetAdornerLayer finds a layer only once the element sits
		    // in the visual tree.
		    fe.Loaded += (o, a) => UpdateAdorner(fe);
		}

        public static FrameworkElementAdorner GetPathAdorner(DependencyObject o)
        {
            return (FrameworkElementAdorner)o.GetValue(PathAdorner);
        }

        public static void SetPathAdorner(DependencyObject o, FrameworkElementAdorner value)
        {
            o.SetValue(PathAdorner, value);
        }

        public static readonly DependencyProperty IsFolder = DependencyProperty.Register(
            "IsFolder", typeof(bool), typeof(PathBrowsableBehavior), new PropertyMetadata(true));

        public static bool GetIsFolder(DependencyObject o)
        {
            return (bool) o.GetValue(IsFolder);
        }

        public static void SetIsFolder(DependencyObject o, bool value)
        {
            o.SetValue(IsFolder, value);
        }

        private static void UpdateAdorner (FrameworkElement fe)
		{
            // We only want this to work if the selected server is running on the server...  
            bool isRunningOnServer = m_MainWindowReference.SelectedServer.IsRunningOnServer;
            // The server check runs first, so a flagged element stays hidden whenever the selected
            // server is not running on the server.
            if (!isRunningOnServer)
            {
                HideAdorner(fe);
                return;
            }

            if (!GetIsPathBrowsable(fe))
		    {
                HideAdorner(fe);
                return;
            }

            ShowAdorner(fe);
        }

        private static void ShowAdorner(FrameworkElement fe)
        {
            FrameworkElementAdorner elementAdorner = fe.GetValue(PathAdorner) as FrameworkElementAdorner;
            if (elementAdorner != null)
            {
                elementAdorner.Visibility = Visibility.Visible;
                return;
            }

            // Null when no adorner layer exists above the element; nothing is shown then, and a
            // later load tries again.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(fe as Visual);
            if (adornerLayer == null)
                return;

            // The browser control's DataContext is the main window itself, and its Tag carries the
            // adorned element.
            FrameworkElementAdorner childComplement = new FrameworkElementAdorner(new PathBrowserControl() { DataContext = Application.Current.MainWindow, Tag = fe }, fe);
            adornerLayer.Add(childComplement);

            fe.SetValue(PathAdorner, childComplement);
        }

        private static void HideAdorner(FrameworkElement fe)
        {
            // Only collapses an adorner that already exists; if none was created, nothing happens.
            FrameworkElementAdorner elementAdorner = fe.GetValue(PathAdorner) as FrameworkElementAdorner;
            if (elementAdorner != null)
                elementAdorner.Visibility = Visibility.Collapsed;
        }
    }
}

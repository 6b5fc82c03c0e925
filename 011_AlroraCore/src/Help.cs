using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Alrora.Core
{
    /// <summary>
    /// Attached properties that show context-specific help when the user
    /// invokes the Help command (e.g. presses F1).
    /// 
    /// Set the Filename property on a control (or one of its parents) to the
    /// name of a file in the Help folder beside the executing assembly, or to
    /// an http, ftp or file:// address. Optionally set the Keyword property to
    /// jump to an anchor within that page.
    /// </summary>
    public static class Help
    {
        public static readonly DependencyProperty FilenameProperty =
            DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(Help));

        public static readonly DependencyProperty KeywordProperty =
            DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help));


        /// <summary>
        /// Binds the Help command once for every FrameworkElement, so setting Filename anywhere is
        /// enough to enable F1 help without per-control bindings.
        /// </summary>
        static Help()
        {
			CommandManager.RegisterClassCommandBinding(
				typeof(FrameworkElement),
				new CommandBinding(ApplicationCommands.Help, Help_OnExecuted, Help_OnCanExecute));
		}

        public static string GetFilename(DependencyObject d)
        {
            return (string)d.GetValue(FilenameProperty);
        }

        public static void SetFilename(DependencyObject d, string value)
        {
            d.SetValue(FilenameProperty, value);
        }

        public static string GetKeyword(DependencyObject d)
        {
            return (string)d.GetValue(KeywordProperty);
        }

        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }

        private static void Help_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var elem = sender as FrameworkElement;
            // CanExecute stays false unless some element up the visual tree supplies a filename,
            // so the command is disabled where no help exists.
            if (elem != null && !String.IsNullOrEmpty(FindFilename(elem)))
            {
                e.CanExecute = true;
            }
		}

        private static void Help_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string uri = string.Empty;
            try
            {
                // Get the help filename from the control the user was in when they pressed F1.
                var elem = e.OriginalSource as DependencyObject;
                if (elem == null) return;

                // The element's own keyword wins; otherwise the nearest ancestor's keyword is
                // used, searched independently of where the filename was found.
                var keyword = GetKeyword(elem);
                if (String.IsNullOrEmpty(keyword))
                {
	              keyword = FindKeyword(elem);
                }
                uri = FindFilename(elem) ?? FindFilename(sender as DependencyObject);

                if (!uri.StartsWith("http", StringComparison.OrdinalIgnoreCase) &&
                    !uri.StartsWith("ftp", StringComparison.OrdinalIgnoreCase) &&
                    !uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    uri = "file://" + Path.Combine(folder, "Help", uri);
                }

                // The keyword is appended as a fragment so the page opens at that anchor.
                System.Diagnostics.Process.Start(uri + (string.IsNullOrWhiteSpace(keyword) ? "" : string.Format("#{0}", keyword)));
            }
            catch (Exception exception)
            {
                // Only display an explanation for EXE's - for tests failure to load help doesn't matter.
                if (Application.Current != null)
                    MessageBox.Show("Couldn't launch help: "+uri+"\n" + exception.GetExceptionChain(false));
            }
        }

        /// <summary>
        /// Walks the visual tree, not the logical tree, so elements outside it, such as
        /// content-only nodes, stop the search early.
        /// </summary>
        private static string FindFilename(DependencyObject obj)
        {
            while (obj != null)
            {
                var filename = GetFilename(obj);
                if (!String.IsNullOrEmpty(filename))
                    return filename;
                obj = (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(obj) : null;
            }
            return null;
        }

        /// <summary>
        /// Same upward walk as FindFilename, returning the first non-empty keyword or null.
        /// </summary>
        private static string FindKeyword(DependencyObject obj)
        {
            while (obj != null)
            {
                var keyword = GetKeyword(obj);
                if (!String.IsNullOrEmpty(keyword))
                    return keyword;
                obj = (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(obj) : null;
            }
            return null;
        }

    }
}

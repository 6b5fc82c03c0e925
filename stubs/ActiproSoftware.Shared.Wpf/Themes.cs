// Stand-in for the shared library's theme manager (ActiproSoftware.Windows.Themes): keeps the
// name of the current theme; the stand-in controls use the system look.
namespace ActiproSoftware.Windows.Themes
{
    public enum ThemeName
    {
        Office2010Blue,
    }

    public static class ThemeManager
    {
        public static string CurrentTheme { get; set; }
    }
}

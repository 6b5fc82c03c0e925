// The classes that turned numbers into hidden text are not part of the sources: a missing text is
// its number as text.

/// <summary>Hidden strings of the expression grammar.</summary>
internal static class hv
{
    internal static string cxw(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>Hidden strings of the share library.</summary>
internal static class StringResources
{
    internal static string cxw(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

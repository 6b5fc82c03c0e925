/// <summary>
/// Hidden strings of the server: the text of number <paramref name="id"/> stands in as the number itself.
/// </summary>
internal static class al
{
    public static string kw(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

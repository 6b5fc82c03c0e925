/// <summary>
/// Four stages with int values 0 to 3, so a default Stage is Initial.
/// </summary>
internal enum Stage
{
    Initial,
    Loading,
    Ready,
    Closed
}

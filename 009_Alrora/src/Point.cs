/// <summary>
/// Mutable value type with two public integer fields, X and Y, copied whenever assigned or passed.
/// </summary>
internal struct Point
{
    public int X;
    public int Y;
}

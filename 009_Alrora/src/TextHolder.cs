/// <summary>
/// Holds one mutable string, first set by the constructor through Text.
/// </summary>
internal sealed class TextHolder
{
private string text;
public string Text
{
get
{
return text;
}
set
{
text = value;
}
}
public TextHolder(string text)
{
Text = text;
}
}

/// <summary>
/// Pairs a ValueKind tag with a boxed value; the default is None with null.
/// </summary>
internal struct TypedValue
{
	public ValueKind Kind;

	public object Value;
}

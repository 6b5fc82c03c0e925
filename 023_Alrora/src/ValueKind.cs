/// <summary>
/// Four kinds; None is 0, the default of TypedValue.Kind.
/// </summary>
internal enum ValueKind
{
	None,
	Primitive,
	Collection,
	Reference
}

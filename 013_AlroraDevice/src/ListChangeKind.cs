/// <summary>
/// A three-value marker: no change, an addition, or a removal.
/// </summary>
internal enum ListChangeKind
{
	None = 0,
	Add = 1,
	Remove = 2,
}

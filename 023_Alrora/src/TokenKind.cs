/// <summary>
/// Byte-sized token kinds, None 0 through End 16, in declaration order.
/// </summary>
internal enum TokenKind : byte
{
	None,
	StartObject,
	EndObject,
	StartArray,
	EndArray,
	PropertyName,
	String,
	Integer,
	Float,
	Boolean,
	Null,
	Date,
	Bytes,
	Comment,
	Raw,
	Undefined,
	End
}

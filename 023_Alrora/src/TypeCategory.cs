/*
 * The low three bits hold one kind (KindMask 7), and higher bits add modifiers.
 */
using System;

[Flags]
internal enum TypeCategory
{
	KindMask = 0x7,
	None = 0,
	Boolean = 0x1,
	Integer = 0x2,
	/// <summary>
	/// Kinds are numbers, not bits, because Float 3 contains Boolean's and Integer's bits; test
	/// them as (value &amp; KindMask) == Float. For example, a nullable integer array is
	/// 0x2|0x10|0x20 = 0x32.
	/// </summary>
	Float = 0x3,
	String = 0x4,
	DateTime = 0x5,
	Binary = 0x6,
	IsNullable = 0x10,
	IsArray = 0x20,
	IsList = 0x40,
	IsDictionary = 0x80
}

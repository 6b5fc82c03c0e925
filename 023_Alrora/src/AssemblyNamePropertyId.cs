/// <summary>
/// Implicit values from declaration order: PublicKey is 0, PublicKeyToken is 1.
/// </summary>
internal enum AssemblyNamePropertyId
{
	PublicKey,
	PublicKeyToken
}

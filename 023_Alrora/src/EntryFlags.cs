/// <summary>
/// Two distinct bit values without [Flags]; ORing both gives an unnamed 3.
/// </summary>
internal enum EntryFlags
{
	Primary = 0x1,
	Secondary = 0x2
}

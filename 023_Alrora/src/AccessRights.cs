/*
 * Windows access-mask bits as a [Flags] enum covering generic, standard and object-specific
 * rights. Token and window-station rights reuse the same low bits, so 1 is both TokenAssignPrimary
 * and WinStaEnumDesktops. A value therefore only has meaning once the object type is known.
 */
using System;

[Flags]
internal enum AccessRights : uint
{
	Delete = 0x10000u,
	ReadControl = 0x20000u,
	WriteDac = 0x40000u,
	WriteOwner = 0x80000u,
	Synchronize = 0x100000u,
	/// <summary>
	/// Equals Delete|ReadControl|WriteDac|WriteOwner: 0x10000+0x20000+0x40000+0x80000 = 0xF0000.
	/// Adding Synchronize 0x100000 gives StandardRightsAll 0x1F0000.
	/// </summary>
	StandardRightsRequired = 0xF0000u,
	StandardRightsRead = 0x20000u,
	StandardRightsWrite = 0x20000u,
	StandardRightsExecute = 0x20000u,
	StandardRightsAll = 0x1F0000u,
	SpecificRightsAll = 0xFFFFu,
	AccessSystemSecurity = 0x1000000u,
	MaximumAllowed = 0x2000000u,
	GenericRead = 0x80000000u,
	GenericWrite = 0x40000000u,
	GenericExecute = 0x20000000u,
	GenericAll = 0x10000000u,
	TokenAssignPrimary = 1u,
	TokenDuplicate = 2u,
	TokenImpersonate = 4u,
	TokenQuery = 8u,
	TokenQuerySource = 0x10u,
	TokenAdjustPrivileges = 0x20u,
	TokenAdjustGroups = 0x40u,
	TokenAdjustDefault = 0x80u,
	TokenAdjustSessionId = 0x100u,
	WinStaEnumDesktops = 1u,
	WinStaReadAttributes = 2u,
	WinStaAccessClipboard = 4u,
	WinStaCreateDesktop = 8u,
	WinStaWriteAttributes = 0x10u,
	WinStaAccessGlobalAtoms = 0x20u,
	WinStaExitWindows = 0x40u,
	WinStaEnumerate = 0x100u,
	WinStaReadScreen = 0x200u,
	/// <summary>
	/// OR of every WinSta bit above: 0x7F + 0x100 + 0x200 = 0x37F.
	/// </summary>
	WinStaAllAccess = 0x37Fu
}

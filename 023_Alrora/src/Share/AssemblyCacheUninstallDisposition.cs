/*
 * Unknown is 0, so it is the value an unassigned field holds.
 */
using Alrora.Share.Entity;
using Alrora.Share;
using Alrora.Core;

namespace Alrora.Share
{
	public enum AssemblyCacheUninstallDisposition
	{
		Unknown,
		Uninstalled,
		StillInUse,
		AlreadyUninstalled,
		DeletePending,
		HasInstallReference,
		ReferenceNotFound,
	}
}

/*
 * Values start at 1, so default(AssemblyCommitFlags) is an unnamed 0.
 */
namespace Alrora.Share
{
	public enum AssemblyCommitFlags
	{
		Default = 1,
		Force = 2
	}
}

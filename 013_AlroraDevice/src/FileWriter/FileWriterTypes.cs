/*
 * Option sets for a file writer's destination, file purge rule and FTP security mode.
 */
namespace Alrora.Device.FileWriter
{
	public enum DestinationType
	{
		File = 0,
		Ftp = 1,
	}

	public enum FilePurgeAction
	{
		None = 0,
		RemoveWhenOlderThanDays = 1,
		RemoveWhenLargerThanSize = 2,
		RemoveWhenDriveSpaceLow = 3,
	}

	public enum FtpSecurityMode
	{
		Unsecure = 0,
		Implicit = 1,
		Explicit = 2,
	}
}

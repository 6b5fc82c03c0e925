/*
 * Declares the option sets used by the database poller: SQL view kinds, command kinds, error and
 * processing behaviour, output format and mode, polling strategy and post-process frequency. It
 * also declares one device interface, with async reads and writes of a string discriminator value.
 */
using System.Threading.Tasks;

namespace Alrora.Device.DatabasePoller
{
	public enum CreateSqlViews
	{
		SelectTableView = 0,
		SelectColumns = 1,
		SelectDiscriminator = 2,
	}

	public enum DbCommandType
	{
		QueryAfterValueSetByUser = 0,
		NormalQuery = 1,
		PostProcessUpdate = 2,
	}

	public enum ErrorBehavior
	{
		Retry = 0,
		Retry_Next_Schedule = 1,
	}

	public interface IDatabasePollingDevice
	{
		Task<string> GetCurrentDiscriminatorValueAsync();
		Task SetDiscriminatorValueAsync(string newValue);
	}

	public enum OutputFormats
	{
		DataTable = 0,
		HL7 = 1,
		XML = 2,
	}

	public enum OutputModes
	{
		Message_Per_Row = 0,
		Message_Per_Batch = 1,
	}

	public enum PollingStrategies
	{
		Interval = 0,
		TimeOfDay = 1,
		Cron = 2,
	}

	public enum PostProcessFrequency
	{
		None = 0,
		AfterEveryMessage = 1,
		AfterBatch = 2,
	}

	public enum ProcessingBehavior
	{
		Run_Until_Empty = 0,
		Run_Once = 1,
	}
}

/*
 * Runs a configured SQL query on a schedule (a fixed interval, a cron expression or a daily time
 * of day) and posts the rows on the message channel as HL7, XML or DataTable messages, either one
 * per batch or one per row. Start builds the provider connection and the schedule, then arms a
 * one-shot timer. The timer callback keeps polling until a query returns no rows, Run_Once
 * applies, an error ends the run or the device is stopped, and then re-arms the timer. A watermark
 * taken from the last row's condition column is saved in key-value storage so each query continues
 * from it. An optional update statement runs over the first and last watermark values of the rows
 * just posted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Alrora.Core;
using Alrora.Core.Convert;
using Alrora.Core.HL7;
using Alrora.Share;
using Quartz.Impl.Triggers;

namespace Alrora.Device.DatabasePoller
{
	/// <summary>
	/// DatabasePollingDevice polls a database at regular intervals or cron based expressions running a query, and depending on the format
	/// returns the results as a HL7 message, an XML document or a raw datatable.
	/// </summary>
	[DevicePlugin("Database Polling Device - BETA, BEWARE!", "THIS IS A BETA DEVICE! - Polls a database using a SQL statement at a defined schedule", DeviceDefinitionFlags.CanSourceMessages|DeviceDefinitionFlags.CanRespond, null, typeof (object), typeof (DatabasePollingDeviceConfigurationFactory))]
	public class DatabasePollingDevice : VelreVanBaseDevice<DatabasePollingDeviceConfiguration>, IDatabasePollingDevice
	{

		/// <summary>
		/// Name of event fired immediately before the DbCommand is executed against the database.
		/// </summary>
		public const string BeforeExecuteDbCommandEvent = "topic://DatabasePollingDevice/BeforeExecuteDbCommand";

		/// <summary>
		/// Fired immediately before the DbCommand is executed against the database.
		/// </summary>
		[EventPublication(BeforeExecuteDbCommandEvent, "Fired immediately before the DbCommand is executed against the database.")]
		public event EventHandler<BeforeExecuteDbCommandEventArgs> BeforeExecuteDbCommand;

		/// <summary>
		/// Name of event fired when results have been returned from the database.
		/// </summary>
		public const string AfterResultsReceivedEvent = "topic://DatabasePollingDevice/AfterResultsReceived";

		/// <summary>
		/// Fired when results have been returned from the database.
		/// </summary>
		[EventPublication(AfterResultsReceivedEvent, "Fired when results have been returned from the database.")]
		public event EventHandler<AfterResultsReceivedEventArgs> AfterResultsReceived;

		/// <summary>
		/// One-shot timer created without a due time, so it fires only after ReSetDueTimeTimer
		/// calls Change; each callback re-arms it for the next poll.
		/// </summary>
		private readonly System.Threading.Timer _TimerDueTime;

		/// <summary>
		/// Guards _cts, timer re-arming and the user-set watermark update against Start, Stop and
		/// the timer callback running at the same time.
		/// </summary>
		private readonly object _SyncLock = new object();

		/// <summary>
		/// Only used by the Cron and TimeOfDay strategies; its time zone is local, so hours in the
		/// expression are read as local time.
		/// </summary>
		private CronTriggerImpl _cronTrigger = new CronTriggerImpl();

		private System.Data.Common.DbProviderFactory _dbProvider;

		private DbConnection _dbConnection;

		/// <summary>
		/// Shared event-args instance reused for every raise; each raise locks it with Monitor so
		/// two raises cannot overwrite its fields while a handler reads them.
		/// </summary>
		private readonly BeforeExecuteDbCommandEventArgs _BeforeExecuteDbCommandEventArgs = new BeforeExecuteDbCommandEventArgs();

		private readonly AfterResultsReceivedEventArgs _AfterResultsReceivedEventArgs = new AfterResultsReceivedEventArgs();

		/// <summary>
		/// Incremented with Interlocked to build the MessageControlID suffix, so concurrent posts
		/// get distinct numbers.
		/// </summary>
		private int _SequenceNumber;

		/// <summary>
		/// Gets a boolean value indicating if the device can provide a new output message.
		/// </summary>
		public override bool DeviceChangesMessage
		{
			get
			{
				// The device only sources messages; it never replaces a message passing through
				// it.
				return false;
			}
		}

		private ILogger _Logger
		{
			get
			{
				return (ILogger)base.MessageChannel.Logger;
			}
		}

		/// <summary>
		/// Resolved once in the constructor and used by LoadLastPollInfo and SaveLastPollInfo under
		/// the key "ELDETOR".
		/// </summary>
		private readonly IKeyValueStorageProvider _KeyValueStorageProvider;

		/// <summary>
		/// Watermark: Value is the last condition-field value seen, and UserSet marks a value set
		/// by hand through SetDiscriminatorValueAsync.
		/// </summary>
		private LastPollInfo _lastPollInfo;

		/// <summary>
		/// Created by each Start and cancelled by Stop; a running poll captures its token, so
		/// cancelling ends that poll and keeps the timer from being re-armed.
		/// </summary>
		private CancellationTokenSource _cts;

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabasePollingDevice"/> class.
		/// </summary>
		public DatabasePollingDevice()
		{
			// The callback runs on a thread-pool thread whenever the timer's due time elapses.
			_TimerDueTime = new System.Threading.Timer(PolTimerCallback);
			_cronTrigger.TimeZone = TimeZoneInfo.Local;
			_KeyValueStorageProvider = Initializer.TryGetInstance<IKeyValueStorageProvider>();
		}

		/// <summary>
		/// Starts the device.
		/// </summary>
		public override void Start()
		{
			lock (_SyncLock)
			{
				// A live, uncancelled source means the device is already running, so a second
				// Start does nothing.
				if (_cts != null && !_cts.IsCancellationRequested)
					return;

				_cts = new CancellationTokenSource();

				// The watermark must be loaded before the check below; with a condition field
				// configured, polling cannot start without an initial value.
				LoadLastPollInfo();
				if (!string.IsNullOrEmpty(Configuration.QueryConditionField))
				{
					if (_lastPollInfo.Value == null)
						throw new Exception($"No initial value has been specified for the search condition: {Configuration.QueryConditionField}");
				}

				// Cached commands belong to the previous connection; clearing them makes the first
				// poll rebuild them on the new one.
				_querySqlCommand = null;
				_postProcessCommand = null;
				// Configuration.Provider is the provider invariant name looked up by
				// DbProviderFactories; an unknown name throws here and Start fails.
				_dbProvider = DbProviderFactories.GetFactory(Configuration.Provider);
				_dbConnection = _dbProvider.CreateConnection();
				// ReSharper disable once PossibleNullReferenceException
				_dbConnection.ConnectionString = Configuration.ConnectionString;

				// Only Cron and TimeOfDay fill in the trigger; Interval polling uses
				// PollingIntervalInSeconds directly in ReSetDueTimeTimer.
				switch (Configuration.PollingStrategy)
				{
					case PollingStrategies.Cron:
						_cronTrigger.CronExpressionString = Configuration.CronExpressionString;
						break;
					case PollingStrategies.TimeOfDay:
						// seconds, mins, hours, day, month, day-of-week, year
						_cronTrigger.CronExpressionString = $"0 {Configuration.TimeOfDay.Minute} {Configuration.TimeOfDay.Hour} ? * *";
						break;
					case PollingStrategies.Interval:
						break;
					default:
						throw new Exception($"Unknown PollingStrategy {Configuration.PollingStrategy}");
				}
				// Only arms the first poll; no query runs inside Start.
				ReSetDueTimeTimer();
			}
		}

		/// <summary>
		/// Stops the device.
		/// </summary>
		public override void Stop()
		{
			lock (_SyncLock)
			{
				// Cancelling aborts awaited database calls and delays in a running poll; the timer
				// is then disarmed so no new poll begins.
				if (_cts != null)
					_cts.Cancel(false);
				_TimerDueTime.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Returns at once when a watermark is already loaded; otherwise it loads the stored one,
		/// and empty or unreadable storage gives a fresh LastPollInfo, so the loop ends after one
		/// pass.
		/// </summary>
		private void LoadLastPollInfo()
		{
			while (_lastPollInfo == null)
			{
				string tags = _KeyValueStorageProvider.GetConfiguration(DeviceKey, "ELDETOR");
				// ReSharper disable once AssignNullToNotNullAttribute
				if (!string.IsNullOrEmpty(tags))
				{
					try
					{

						// Unreadable stored text is swallowed and treated as no saved state.
						_lastPollInfo = Serialization.Deserialize<LastPollInfo>(tags);
					}
					catch
					{
						// ignored
					}
				}
				if (_lastPollInfo == null)
					_lastPollInfo = new LastPollInfo();
				else
					break;
			}
		}

		private void SaveLastPollInfo()
		{
			// be extra cautious
			LastPollInfo local = _lastPollInfo;
			// Works on a local copy so a concurrent reassignment of the field cannot change what
			// is written.
			if (local == null)
				return;

			// ReSharper disable once AssignNullToNotNullAttribute
			string json = Serialization.Serialize(local, false);
			_KeyValueStorageProvider.SaveConfiguration(DeviceKey, "ELDETOR", json);
		}

		private void QuickAddMessageIdAndSequenceNr(HL7Message msg)
		{
			// Sets MSH-4.1 to the channel name, MSH-7 to local time and MSH-10 to a UTC timestamp
			// plus a sequence; for example, the 42nd message gets the suffix ".00042", and past
			// 99999 the suffix grows longer.
			IS hl7Base = msg.MSH.SendingFacility_04.NamespaceID_01;
			string channelName = MessageChannel.ChannelName;
			hl7Base.Value = channelName;
			msg.MSH.DateTimeOfMessage_07.Value = HL7DateTime.Now.ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss, false);
			msg.MSH.MessageControlID_10.Value = HL7DateTime.UtcNow.ToDTM(HL7DateTimeFormat.yyyyMMddHHmmss, false) + "." + Interlocked.Increment(ref _SequenceNumber).ToString("D5");
		}

		/// <summary>
		/// Each pass of the loop runs one query; it repeats while rows come back, so a backlog is
		/// drained before waiting for the next schedule, and the timer is re-armed at the end
		/// unless the device was stopped.
		/// </summary>
		private async void PolTimerCallback(object state)
		{
			CancellationToken cancellationToken;
			lock (_SyncLock)
			{
				// Captures the token under the lock so a concurrent Stop or Start replacing _cts
				// does not affect this run.
				cancellationToken = _cts.Token;
			}

			while (true)
			{
				bool throwEx = false;
				try
				{
					// The connection is opened lazily and reused across polls.
					if (_dbConnection.State != ConnectionState.Open)
						await _dbConnection.OpenAsync(cancellationToken);

					DataTable dataTable = null;

					// A hand-set watermark is substituted as text into the SQL rather than bound
					// as a parameter.
					if (_lastPollInfo.UserSet)
					{
						// ReSharper disable once PossibleNullReferenceException
						string lastPollValue = (_lastPollInfo.Value ?? string.Empty).ToString();
						Exception exInner = null;

						DbCommand dbCommand = CreateSqlCommand(lastPollValue);

						// Handlers receive this command, and the error logs below report its text.
						if (BeforeExecuteDbCommand != null)
						{
							bool lockTaken = false;
							try
							{
								Monitor.Enter(_BeforeExecuteDbCommandEventArgs, ref lockTaken);
								_BeforeExecuteDbCommandEventArgs.DbCommandType = DbCommandType.QueryAfterValueSetByUser;
								_BeforeExecuteDbCommandEventArgs.DbCommand = dbCommand;
								BeforeExecuteDbCommand(this, _BeforeExecuteDbCommandEventArgs);
							}
							finally
							{
								if (lockTaken)
									Monitor.Exit(_BeforeExecuteDbCommandEventArgs);
							}
						}

						//if we have an issue with parameter syntax, just stuff in the value in to the select string directly? this is how powerbuilder did it and worked fine
						try
						{
							dataTable = await ExecuteSqlCommandAsync(CreateSqlCommand(lastPollValue), cancellationToken);
						}
						catch (Exception ex)
						{
							// A value that already starts with a quote gains nothing from the
							// quoted retry below, so the device logs and stops; Stop cancels the
							// token, so the timer is not re-armed.
							if (lastPollValue.StartsWith("'"))
							{
								_Logger.ErrorFormat(5769, "Unrecoverable error {0}. Device has been stopped. Sql = {1}", ex.GetExceptionChain(), dbCommand.CommandText);
								Stop();
								break;
							}
							// Otherwise the error is kept and the value is retried wrapped in
							// quotes.
							exInner = ex;
						}

						if (exInner != null)
						{
							try
							{
								// Trims quotes from both ends and wraps the value once; for
								// example, abc' becomes 'abc'.
								dataTable = await ExecuteSqlCommandAsync(CreateSqlCommand("'" + lastPollValue.Trim('\'') + "'"), cancellationToken);
							}
							catch
							{
								// If the quoted retry also fails, the first error is logged and
								// the device stops.
								_Logger.ErrorFormat(5770, "Unrecoverable error {0}. Device has been stopped. Sql = {1}", exInner.GetExceptionChain(), dbCommand.CommandText);
								Stop();
								break;
							}
						}
					}
					else
					{
						// The normal path binds the watermark to the cached parameterised command;
						// a handler's change to this command stays on the cache for later polls.
						DbCommand querySqlCommand = CreateParameterisedSqlCommand(_lastPollInfo.Value);
						if (BeforeExecuteDbCommand != null)
						{
							bool lockTaken = false;
							try
							{
								Monitor.Enter(_BeforeExecuteDbCommandEventArgs, ref lockTaken);
								_BeforeExecuteDbCommandEventArgs.DbCommandType = DbCommandType.QueryAfterValueSetByUser;
								_BeforeExecuteDbCommandEventArgs.DbCommand = querySqlCommand;
								BeforeExecuteDbCommand(this, _BeforeExecuteDbCommandEventArgs);
							}
							finally
							{
								if (lockTaken)
									Monitor.Exit(_BeforeExecuteDbCommandEventArgs);
							}
						}

						try
						{
							dataTable = await ExecuteSqlCommandAsync(querySqlCommand, cancellationToken);
						}
						catch (Exception ex)
						{
							// Logged here and rethrown as ReportedException so the outer catch
							// does not log it a second time.
							_Logger.ErrorFormat(5771, "Error {0} executing query {1}", querySqlCommand.CommandText, ex.GetBaseException());
							throw new ReportedException(ex);
						}
					}

					// A null table means the query returned no rows, which ends the loop until the
					// next scheduled fire.
					if (dataTable != null && !cancellationToken.IsCancellationRequested)
					{
						if (AfterResultsReceived != null)
						{
							bool lockTaken = false;
							try
							{
								Monitor.Enter(_AfterResultsReceivedEventArgs, ref lockTaken);
								_AfterResultsReceivedEventArgs.DataTable = dataTable;
								AfterResultsReceived(this, _AfterResultsReceivedEventArgs);
							}
							finally
							{
								if (lockTaken)
									Monitor.Exit(_AfterResultsReceivedEventArgs);
							}
						}


						// After a hand-set value, checks that the result has the condition column
						// before it is read as the new watermark; without it the device stops.
						if (_lastPollInfo.UserSet && !string.IsNullOrEmpty(Configuration.QueryConditionField))
						{
							DataColumn field = dataTable.Columns[Configuration.QueryConditionField];
							if (field == null)
							{
								_Logger.ErrorFormat(5772, "The row '{0}' could not be found in the result set. Please ensure your query returns a column called '{0}'", Configuration.QueryConditionField);
								Stop();
								break;
							}
						}


						// Each output mode and format pair picks one posting method; a combination
						// not listed posts nothing.
						switch (Configuration.OutputMode)
						{
							case OutputModes.Message_Per_Batch:
								switch (Configuration.OutputFormat)
								{
									case OutputFormats.HL7:
										await CreateAndPostHl7MessageAsync(dataTable);
										break;
									case OutputFormats.XML:
										await CreateAndPostXmlMessageAsync(dataTable);
										break;
									case OutputFormats.DataTable:
										await PostMessageAsync(dataTable);
										break;
								}

								break;
							case OutputModes.Message_Per_Row:
								switch (Configuration.OutputFormat)
								{
									case OutputFormats.HL7:
										await CreateAndPostHl7PerRowMessageAsync(dataTable);
										break;
									case OutputFormats.XML:
										await CreateAndPostXmlPerRowMessageAsync(dataTable);
										break;
									case OutputFormats.DataTable:
										await CreateAndPostDataTablePerRowMessageAsync(dataTable);
										break;
								}

								break;
						}

						//save last poll info
						if (!string.IsNullOrEmpty(Configuration.QueryConditionField))
						{
							// The last row's value becomes the next watermark, so the query's row
							// order decides which value is kept; clearing UserSet sends the next
							// poll back to the parameterised command.
							_lastPollInfo.Value = dataTable.Rows[dataTable.Rows.Count - 1][Configuration.QueryConditionField];
							_lastPollInfo.UserSet = false;
							SaveLastPollInfo();
						}

						//post process?
						if (Configuration.PostProcessFrequency == PostProcessFrequency.AfterBatch)
							await ExecutePostProcessUpdateSqlStatementAsync(dataTable);

						//do once run us
						if (Configuration.ProcessingBehavior == ProcessingBehavior.Run_Once)
							break;

						//sleep for a bit to space out the queries
						if (Configuration.InterQueryDelayInMilliSeconds > 0)
							await Task.Delay(Configuration.InterQueryDelayInMilliSeconds, cancellationToken);
					}
					else
						break;
				}
				catch (Exception ex)
				{
					// Errors caused by cancellation end the loop quietly.
					if (cancellationToken.IsCancellationRequested)
						break;
					throwEx = true;
					// ReportedException was already logged where it was raised.
					if (!(ex is ReportedException))
					{
						_Logger.ErrorFormat(5773, "Unexpected exception {0}", ex.GetExceptionChain());
					}
				}

				if (throwEx)
				{
					// Retry_Next_Schedule waits for the timer; any other setting retries after 60
					// seconds, and a Stop during that wait is caught and ends the loop at the
					// check below.
					if (Configuration.ErrorBehavior == ErrorBehavior.Retry_Next_Schedule)
						break;

					try
					{
						await Task.Delay(60000, cancellationToken);
					}
					catch
					{
					}
				}

				if (cancellationToken.IsCancellationRequested)
					break;
			}

			// A stopped device is not re-armed; otherwise the next poll is scheduled.
			if (!cancellationToken.IsCancellationRequested)
				ReSetDueTimeTimer();
		}

		private DbCommand CreateSqlCommand(string valueToPlaceInConditionMacro)
		{
			DbCommand dbCommand = _dbConnection.CreateCommand();
			dbCommand.CommandText = !string.IsNullOrEmpty(Configuration.QueryConditionField) ? Configuration.QuerySql.Replace(Configuration.QueryConditionVariableName, valueToPlaceInConditionMacro) : Configuration.QuerySql;
			return dbCommand;
		}

		private DbCommand CreateParameterisedSqlCommand(object value)
		{
			// Built once per Start and cached; the DbType is chosen from the first value seen, so
			// DateTime2 applies only when that value was a DateTime.
			if (_querySqlCommand == null)
			{
				_querySqlCommand = _dbConnection.CreateCommand();
				_querySqlCommand.CommandText = Configuration.QuerySql;
				if (!string.IsNullOrEmpty(Configuration.QueryConditionVariableName))
				{
					IDbDataParameter param = _querySqlCommand.CreateParameter();
					param.ParameterName = Configuration.QueryConditionVariableName;
					_querySqlCommand.Parameters.Add(param);

					if (value is DateTime)
						param.DbType = DbType.DateTime2;
				}
			}
			// With no variable name the command has no parameters and the value is ignored.
			if (_querySqlCommand.Parameters.Count > 0)
				_querySqlCommand.Parameters[0].Value = value;
			return _querySqlCommand;
		}

		private async Task<DataTable> ExecuteSqlCommandAsync(DbCommand command, CancellationToken token)
		{
			// The cached query command is used again by the next poll; only one-off commands are disposed.
			using (command == _querySqlCommand ? null : command)
			{
				using (DbDataReader reader = await command.ExecuteReaderAsync(CommandBehavior.Default, token))
				{
					// An empty result gives null rather than an empty table, which the poll loop
					// reads as nothing left to fetch.
					if (!reader.HasRows)
						return null;

					DataTable dataTable = new DataTable("Results");
					// Load reads every remaining row from the reader into the table.
					dataTable.Load(reader);
					return dataTable;
				}
			}
		}

		private async Task CreateAndPostXmlMessageAsync(DataTable dataTable)
		{
			// The 64000 figure is only the builder's starting capacity; larger results still fit.
			using (StringWriter stringWriter = new StringWriter(new StringBuilder(64000)))
			{
				// The rows are written without schema and parsed into an XmlDocument, which
				// becomes the message body.
				dataTable.WriteXml(stringWriter, XmlWriteMode.IgnoreSchema);
				stringWriter.Flush();
				XmlDocument xmlDocument = new XmlDocument();
				// ReSharper disable once PossibleNullReferenceException
				xmlDocument.LoadXml(stringWriter.ToString());
				IMessageContext messageContext = MessageChannel.CreateMessageContext(xmlDocument);
				await MessageChannel.PostOnChannelAsync(messageContext);
			}

			// AfterEveryMessage runs the update after this one batch message.
			if (Configuration.PostProcessFrequency != PostProcessFrequency.AfterEveryMessage)
				return;
			await ExecutePostProcessUpdateSqlStatementAsync(dataTable);
		}

		private async Task CreateAndPostHl7MessageAsync(DataTable dataTable)
		{
			// The whole table is converted into a single HL7 message.
			HL7Message msg = DataTableToHL7.Convert(dataTable);
			QuickAddMessageIdAndSequenceNr(msg);
			IMessageContext messageContext = MessageChannel.CreateMessageContext(msg);
			await MessageChannel.PostOnChannelAsync(messageContext);

			if (Configuration.PostProcessFrequency != PostProcessFrequency.AfterEveryMessage)
				return;
			await ExecutePostProcessUpdateSqlStatementAsync(dataTable);
		}

		private async Task CreateAndPostHl7PerRowMessageAsync(DataTable dataTable)
		{
			int rowIndex = 0;
			while (rowIndex < dataTable.Rows.Count)
			{
				// One HL7 message per row index; the update after each message is given the whole
				// table, so its bounds are the table's first and last rows.
				HL7Message msg = DataTableToHL7.Convert(dataTable, rowIndex);
				QuickAddMessageIdAndSequenceNr(msg);
				IMessageContext messageContext = MessageChannel.CreateMessageContext(msg);
				await MessageChannel.PostOnChannelAsync(messageContext);

				if (Configuration.PostProcessFrequency == PostProcessFrequency.AfterEveryMessage)
					await ExecutePostProcessUpdateSqlStatementAsync(dataTable);
				rowIndex++;
			}
		}

		private async Task CreateAndPostXmlPerRowMessageAsync(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				// Clone copies only the columns; ImportRow then adds this row, giving a one-row
				// table with the same schema.
				DataTable rowTable = dataTable.Clone();
				rowTable.ImportRow(row);

				using (StringWriter stringWriter = new StringWriter(new StringBuilder(64000)))
				{
					rowTable.WriteXml(stringWriter, XmlWriteMode.IgnoreSchema);
					stringWriter.Flush();
					XmlDocument xmlDocument = new XmlDocument();
					// ReSharper disable once PossibleNullReferenceException
					xmlDocument.LoadXml(stringWriter.ToString());
					IMessageContext messageContext = MessageChannel.CreateMessageContext(xmlDocument);
					await MessageChannel.PostOnChannelAsync(messageContext);
				}

				if (Configuration.PostProcessFrequency == PostProcessFrequency.AfterEveryMessage)
					await ExecutePostProcessUpdateSqlStatementAsync(dataTable);
			}
		}

		private async Task CreateAndPostDataTablePerRowMessageAsync(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				// Each row is posted as its own one-row DataTable through PostMessageAsync.
				DataTable rowTable = dataTable.Clone();
				rowTable.ImportRow(row);
				await PostMessageAsync(rowTable);
				if (Configuration.PostProcessFrequency == PostProcessFrequency.AfterEveryMessage)
					await ExecutePostProcessUpdateSqlStatementAsync(dataTable);
			}
		}

		private async Task PostMessageAsync(DataTable dataTable)
		{
			// The DataTable object itself is the message body.
			IMessageContext messageContext = MessageChannel.CreateMessageContext(dataTable);
			await MessageChannel.PostOnChannelAsync(messageContext);

			if (Configuration.PostProcessFrequency != PostProcessFrequency.AfterEveryMessage)
				return;
			await ExecutePostProcessUpdateSqlStatementAsync(dataTable);
		}

		private async Task ExecutePostProcessUpdateSqlStatementAsync(DataTable dataTable)
		{
			// Grab the first and last values of the condition field
			// then set the update command to update every value between
			// those values
			object lowerBoundDate = null;
			object upperBoundDate = null;
			DbCommand command = null;
			// With rows, the bounds are the first and last condition values and the cached command
			// is reused; with no rows, both bounds stay null and a new command is built and
			// cached.
			if (dataTable != null && dataTable.Rows.Count != 0)
			{
				lowerBoundDate = dataTable.Rows[0][Configuration.QueryConditionField];
				upperBoundDate = dataTable.Rows[dataTable.Rows.Count - 1][Configuration.QueryConditionField];
				command = _postProcessCommand;
			}

			try
			{
				if (command == null)
				{
					command = _dbConnection.CreateCommand();
					command.CommandText = Configuration.UpdateSql;

					// The DbType is fixed from the upper bound when the command is built and kept
					// for later runs.
					bool isDateTime = upperBoundDate is DateTime;

					IDbDataParameter firstParam = command.CreateParameter();
					firstParam.ParameterName = "@first";
					command.Parameters.Add(firstParam);
					if (isDateTime)
						firstParam.DbType = DbType.DateTime2;


					IDbDataParameter secondParam = command.CreateParameter();
					secondParam.ParameterName = Configuration.QueryConditionVariableName;
					command.Parameters.Add(secondParam);
					if (isDateTime)
						secondParam.DbType = DbType.DateTime2;


					IDbDataParameter thirdParam = command.CreateParameter();
					thirdParam.ParameterName = "@last";
					command.Parameters.Add(thirdParam);
					if (isDateTime)
						thirdParam.DbType = DbType.DateTime2;

					_postProcessCommand = command;
				}
				// Parameters go in order @first, the configured variable, @last; the last two both
				// take the upper bound, so values 10, 11, 12 give 10, 12 and 12.
				command.Parameters[0].Value = lowerBoundDate;
				command.Parameters[1].Value = upperBoundDate;
				command.Parameters[2].Value = upperBoundDate;
				if (BeforeExecuteDbCommand != null)
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(_BeforeExecuteDbCommandEventArgs, ref lockTaken);
						_BeforeExecuteDbCommandEventArgs.DbCommandType = DbCommandType.PostProcessUpdate;
						_BeforeExecuteDbCommandEventArgs.DbCommand = command;
						BeforeExecuteDbCommand(this, _BeforeExecuteDbCommandEventArgs);
					}
					finally
					{
						if (lockTaken)
							Monitor.Exit(_BeforeExecuteDbCommandEventArgs);
					}
				}
				await command.ExecuteNonQueryAsync();
			}
			catch (Exception ex)
			{
				// Logs the command text, or a placeholder when creating the command failed, and
				// rethrows as ReportedException so the poll loop does not log it again.
				_Logger.ErrorFormat(5774, "Error {0} executing post process command {1}", command != null ? command.CommandText : "'Error creating command'", ex.GetBaseException());
				throw new ReportedException(ex);
			}
		}

		private void ReSetDueTimeTimer()
		{
			long interval;
			lock (_SyncLock)
			{
				if (Configuration.PollingStrategy == PollingStrategies.Interval)
				{
					// For example, 30 seconds gives a due time of 30000 ms.
					interval = Configuration.PollingIntervalInSeconds * 1000;
					_Logger.TraceFormat("Next poll time in {0} seconds", Configuration.PollingIntervalInSeconds);
				}
				else
				{
					// Looks for the next fire after one second from now, so the poll that just ran
					// is not scheduled a second time.
					DateTimeOffset timeNow = DateTimeOffset.UtcNow.AddSeconds(1.0);
					DateTimeOffset? nextTime = _cronTrigger.GetFireTimeAfter(timeNow);

					// When the cron expression has no future fire time the timer is not re-armed
					// and polling ends.
					if (!nextTime.HasValue)
						return;
					_cronTrigger.SetNextFireTimeUtc(nextTime);
					interval = (long) (nextTime.Value - timeNow).TotalMilliseconds;
					// A due time under five seconds is raised to 5000 ms; a fire two seconds away
					// still waits five.
					if (interval < 5000L)
						interval = 5000L;
					_Logger.TraceFormat("Next pool time @ {0}", nextTime);
				}
				// A period of -1 keeps the timer one-shot; each poll re-arms it.
				_TimerDueTime.Change(interval, -1L);
			}
		}


		/// <summary>
		/// Both cached commands are cleared by Start and rebuilt on first use against the current
		/// connection.
		/// </summary>
		private System.Data.Common.DbCommand _querySqlCommand;

		private System.Data.Common.DbCommand _postProcessCommand;

		/// <summary>
		/// Asynchronously converts the current value of the condition field to a string reprentation suitable
		/// for embedding directly in to the query sql.
		/// </summary>
		/// <returns>A task that yields a string representation of the value.</returns>
		[AllowInvocation]
		public Task<string> GetCurrentDiscriminatorValueAsync()
		{
			return Task.Run(() =>
			{
				// Loads the stored watermark if none is loaded yet, then formats it with
				// ToSqlString.
				LoadLastPollInfo();
				return ToSqlString(_lastPollInfo.Value);
			});
		}

		/// <summary>
		/// Asynchronously sets the discriminator value in the device to the specified value.
		/// </summary>
		/// <param name="newValue">The new value to set the discriminator field to.</param>
		/// <returns>A task that sets the value.</returns>
		[AllowInvocation]
		public Task SetDiscriminatorValueAsync(string newValue)
		{
			// The value is stored as a string and marked UserSet, so the next poll substitutes it
			// as text; it is saved at once so it survives a restart.
			return Task.Run(() =>
			{
				LoadLastPollInfo();
				lock (_SyncLock)
				{
					_lastPollInfo.Value = newValue;
					_lastPollInfo.UserSet = true;
				}

				SaveLastPollInfo();
			});
		}

		// ReSharper disable UnusedMember.Global
		/// <summary>
		/// Converts a value to its string representation suitable for embedding in sql directly.
		/// </summary>
		/// <param name="obj">The value to convert.</param>
		/// <returns>A string representation of the value.</returns>
		public static string ToSqlString(object obj)
		{
			// A null value gives the SQL keyword text "null".
			if (obj is null)
				return "null";

			// Dispatches on the full type name: dates get seven fractional digits, byte arrays are
			// read as row-version numbers, and any other type uses its own ToString.
			switch (obj.GetType().FullName)
			{
				case "System.DateTimeOffset":
					DateTimeOffset dateTimeOffset = (DateTimeOffset) obj;
					return dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz");
				case "System.DateTime":
					DateTime dateTime = (DateTime) obj;
					return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
				case "System.Byte[]":
					return TimeStampToString((byte[]) obj);
				default:
					return obj.ToString();
			}
		}

		/// <summary>
		/// Works on a copy so the caller's array is not reversed; the bytes are read most
		/// significant first, and on little-endian machines they are reversed before BitConverter
		/// reads the first eight. For example, 00 00 00 00 00 00 07 D1 gives 2001, which
		/// TimeStampToString formats as "0x00000000000007D1".
		/// </summary>
		private static long TimeStampToInt64(byte[] tstamp)
		{
			if (tstamp == null || tstamp.Length == 0)
				throw new ArgumentNullException("rowversion");
			byte[] copy = new byte[tstamp.Length];
			tstamp.CopyTo(copy, 0);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(copy);
			return BitConverter.ToInt64(copy, 0);
		}

		/// <summary>
		/// Converts a TIMESTAMP byte[] value to its uint64 string representation
		/// </summary>
		/// <param name="tstamp">The byte[] value</param>
		/// <returns>Its uint64 string representation</returns>
		public static string TimeStampToString(byte[] tstamp)
		{
			// Convert the byte[] (base256 number) type to a number
			long longVal = TimeStampToInt64(tstamp);

			// Convert that number to a string
			return "0x" + longVal.ToString("X").PadLeft(16, '0');
		}

		// ReSharper restore UnusedMember.Global
	}
}

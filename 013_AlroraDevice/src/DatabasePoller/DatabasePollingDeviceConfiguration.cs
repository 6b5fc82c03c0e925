using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Quartz.Impl.Triggers;
using Alrora.Core;
using Alrora.Share;
using System.Linq;

namespace Alrora.Device.DatabasePoller {
    /// <summary>Represents configuration settings for a Database Polling Device.</summary>
    [DataContract(IsReference = true)]
    public class DatabasePollingDeviceConfiguration : NotifyBase, IDataErrorInfo {
        #region Public fields

        /// <summary>Default variable name for referring to first result in post processing query.</summary>
        public const string PostProcessFirstResultVariableName = "@first";

        /// <summary>Default variable name for referring to last result in post processing query.</summary>
        public const string PostProcessLastResultVariableName = "@last";

        #endregion

        #region Private Fields

        private string _provider = "System.Data.SqlClient";
        private string _connectionString = "Data Source=.;Initial Catalog=ELDETOR_Alrora;Integrated Security=true";
        private string _querySql;
        private string _queryConditionField;
        private string _queryConditionVariableName;
        private string _updateSql;
        private PostProcessFrequency _postProcessFrequency;
        private string _cron = "0,30 * * ? * MON-FRI";
        private DateTime _timeOfDay;
        private int _pollingInterval = 30; // seconds
        private OutputFormats _outputFormat;
        private OutputModes _outputMode;
        private PollingStrategies _pollingStrategy;
        private int _intraPollingDelay = 100; // msec
        private ProcessingBehavior _processingBehavior;
        private ErrorBehavior _errorBehavior;
        private CronTriggerImpl _cronTrigger;

        #endregion

        /// <summary>
        /// Gets or sets the provider used to access the database.
        /// </summary>
        [DataMember]
        public string Provider {
            get { return _provider; }
            set {
                if (_provider != value) {
                    _provider = value;
                    RaisePropertyChanged(nameof(Provider));
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        [DataMember]
        [Encrypted]
        public string ConnectionString {
            get { return _connectionString; }
            set {
                if (_connectionString != value) {
                    _connectionString = value;
                    RaisePropertyChanged(nameof(ConnectionString));
                }
            }
        }

        /// <summary>
        /// Gets or sets the query SQL used to pull data from the database.
        /// </summary>
        [DataMember]
        public string QuerySql {
            get { return _querySql; }
            set {
                if (_querySql != value) {
                    _querySql = value;
                    RaisePropertyChanged(nameof(QuerySql));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the field used to key change detection in the query.
        /// This can be specified explicitly, but if not the polling device will attempt
        /// to detect it from the query SQL.
        /// </summary>
        [DataMember]
        public string QueryConditionField {
            get { return _queryConditionField; }
            set {
                if (_queryConditionField != value) {
                    _queryConditionField = value;
                    RaisePropertyChanged(nameof(QueryConditionField));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the predefined variable in the query SQL
        /// to which the last query condition field value should be assigned.
        /// </summary>
        [DataMember]
        public string QueryConditionVariableName {
            get { return _queryConditionVariableName; }
            set {
                if (_queryConditionVariableName != value) {
                    _queryConditionVariableName = value;
                    RaisePropertyChanged(nameof(QueryConditionVariableName));
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom SQL query.
        /// </summary>
        [DataMember]
        public string UpdateSql {
            get { return _updateSql; }
            set {
                if (_updateSql != value) {
                    _updateSql = value;
                    RaisePropertyChanged(nameof(UpdateSql));
                }
            }
        }

        /// <summary>
        /// Gets or sets the post-processing query frequency.
        /// </summary>
        [DataMember]
        public PostProcessFrequency PostProcessFrequency {
            get { return _postProcessFrequency; }
            set {
                if (_postProcessFrequency != value) {
                    _postProcessFrequency = value;
                    RaisePropertyChanged(nameof(PostProcessFrequency));
                }
            }
        }

        /// <summary>
        /// Gets or sets the cron expression which defines when a query is to take place.
        /// </summary>
        [DataMember]
        public string CronExpressionString {
            get { return _cron; }
            set {
                if (_cron != value) {
                    _cron = value;
                    RaisePropertyChanged(nameof(CronExpressionString));
                    // CronDescription is computed from this expression, so both notifications are
                    // raised to keep a bound schedule summary in step with the edited expression.
                    RaisePropertyChanged(nameof(CronDescription));
                }
            }
        }

        /// <summary>
        /// Gets or sets the time of day that large data set queries are to run.
        /// </summary>
        [DataMember]
        public DateTime TimeOfDay {
            get { return _timeOfDay; }
            set {
                if (_timeOfDay != value) {
                    _timeOfDay = value;
                    RaisePropertyChanged(nameof(TimeOfDay));
                }
            }
        }

        /// <summary>
        /// Gets or sets the interval between query operations.
        /// </summary>
        [DataMember]
        public int PollingIntervalInSeconds {
            get { return _pollingInterval; }
            set {
                if (_pollingInterval != value) {
                    _pollingInterval = value;
                    RaisePropertyChanged(nameof(PollingIntervalInSeconds));
                }
            }
        }

        /// <summary>
        /// Gets or sets how to format the query result.
        /// </summary>
        [DataMember]
        public OutputFormats OutputFormat {
            get { return _outputFormat; }
            set {
                if (_outputFormat != value) {
                    _outputFormat = value;
                    RaisePropertyChanged(nameof(OutputFormat));
                }
            }
        }

        /// <summary>
        /// Gets or sets how to treat the result set.
        /// </summary>
        [DataMember]
        public OutputModes OutputMode {
            get { return _outputMode; }
            set {
                if (_outputMode != value) {
                    _outputMode = value;
                    RaisePropertyChanged(nameof(OutputMode));
                }
            }
        }

        /// <summary>
        /// Gets or sets which polling strategy to use.
        /// <remarks>
        /// One time small ad hoc update queries should use the immediate strategy.
        /// Large data sets where imports occur at certain designated times of day should
        /// use the daily strategy.
        /// Small discrete updates such as creating messages out of orders in real time
        /// should use the continuous one time stategy.
        /// A wide variety of Cron strategies are possible which account for situations
        /// where the other three polling strategies are inadequete.
        /// </remarks>
        /// </summary>
        [DataMember]
        public PollingStrategies PollingStrategy {
            get { return _pollingStrategy; }
            set {
                if (_pollingStrategy != value) {
                    _pollingStrategy = value;
                    RaisePropertyChanged(nameof(PollingStrategy));
                }
            }
        }

        /// <summary>
        /// Gets or sets the delay between queries when a Continuous or Daily Strategy is used. This setting
        /// can be used to make a device less aggressive if it otherwise hogs a database.
        /// </summary>
        [DataMember]
        public int InterQueryDelayInMilliSeconds {
            get { return _intraPollingDelay; }
            set {
                if (_intraPollingDelay != value) {
                    _intraPollingDelay = value;
                    RaisePropertyChanged(nameof(InterQueryDelayInMilliSeconds));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating what to do with records which have been processed in the query.
        /// </summary>
        [DataMember]
        public ProcessingBehavior ProcessingBehavior {
            get { return _processingBehavior; }
            set {
                if (_processingBehavior != value) {
                    _processingBehavior = value;
                    RaisePropertyChanged(nameof(ProcessingBehavior));
                }
            }
        }

        /// <summary>
        /// Gets or sets an how to treat an error resulting from a query.
        /// </summary>
        [DataMember]
        public ErrorBehavior ErrorBehavior {
            get { return _errorBehavior; }
            set {
                if (_errorBehavior != value) {
                    _errorBehavior = value;
                    RaisePropertyChanged(nameof(ErrorBehavior));
                }
            }
        }

        /// <summary>
        /// Gets a description of the Cron schedule.
        /// </summary>
        public string CronDescription {
            get {
                // One trigger instance is created on first read and reused; it serves only to turn
                // the expression into a readable summary and is never scheduled here.
                if (_cronTrigger == null) _cronTrigger = new CronTriggerImpl();
                // Quartz parses the expression when it is assigned, so the summary always reflects
                // the current CronExpressionString rather than an earlier value.
                _cronTrigger.CronExpressionString = CronExpressionString;
                return _cronTrigger.GetExpressionSummary();
            }
        }

        #region IDataErrorInfo Members
        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error {
            get { return "Validation Error"; }
        }
        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string columnName] {
            get {
                string result = null;
                // The keys are matched as literal binding names. "PollSQL" and "PostProcessSQL"
                // are not property names, so they must match the names the view validates against.
                // Any other key yields no error.
                switch ( columnName ) {
                    case "PollSQL":
                        if ( string.IsNullOrWhiteSpace( QuerySql ) ) result = "Please input an SQL statement used to pull data from the database";
                        break;
                    case "PostProcessSQL":
                        // The update query is required only when post-processing can run. With a
                        // frequency of None, an empty UpdateSql is accepted.
                        if ( PostProcessFrequency != PostProcessFrequency.None && string.IsNullOrWhiteSpace( UpdateSql ) ) result = "Please input an SQL statement used to update the database";
                        break;
                    case nameof(ConnectionString):
                        if ( string.IsNullOrWhiteSpace( ConnectionString ) ) result = "Please input a connection string for the database you wish to poll";
                        break;
                    case nameof(InterQueryDelayInMilliSeconds):
                        // The accepted range is 0 to 3600000 ms inclusive, which is zero to one
                        // hour.
                        if ( InterQueryDelayInMilliSeconds < 0 || InterQueryDelayInMilliSeconds > 3600000 ) result = "Inter-query delay must be between 0 and 3600000 milliseconds";
                        break;
                    default: break;
                }
                // IDataErrorInfo treats null as "no error" for this column.
                return result;
            }
        }
        #endregion

        #region Search Condition Helper Methods

        private static int FindSearchVariable(string sql, int start, out string condition) {
            condition = null;
            int varIndex = sql.IndexOf("@", start, StringComparison.OrdinalIgnoreCase);
            if (varIndex < 0) return -1;
            int varEnd = varIndex+1;
            while (varEnd < sql.Length) {
                if(!char.IsLetterOrDigit(sql[varEnd]) && sql[varEnd] != '_') break;
                varEnd++;
            }
            condition = sql.Substring(varIndex, varEnd - varIndex).Trim();
            return varIndex;
        }

        private static int FindSearchColumn(string sql, int start, out string column) {
            column = null;
            if (start < 0 || start > sql.Length) return -1;
            int colStart = -1;
            bool colFound = char.IsLetterOrDigit(sql[start]);
            if (colFound) colStart = start;
            int i = start;
            // The scan stops at index 0 without examining it.
            for (; i > 0; i--) {
                char c = sql[i];
                var isLetter = char.IsLetterOrDigit(c) || c == '_';
                if (!isLetter && colFound) break;
                if (isLetter && !colFound) {
                    colFound = true;
                    colStart = i;
                }
            }
            if (!colFound) return -1;
            int pos = Math.Max(0, i);
            // The substring starts at the separator before the word, which Trim removes. When the
            // word begins the string, it starts at 0.
            column = sql.Substring(pos, (colStart - pos)+1).Trim();
            return pos;
        }

        /// <summary>
        /// Gets the details of the search condition in an SQL string.
        /// </summary>
        /// <param name="whereIndex">The index of the start of the WHERE clause.</param>
        /// <param name="fieldName">The name of the field used in the search.</param>
        /// <param name="variableName">The name of the search condition.</param>
        public static void GetSearchCondition(string sql,out int whereIndex,out string fieldName,out string variableName) {
            whereIndex = -1;
            variableName = null;
            fieldName = null;
            if (string.IsNullOrWhiteSpace(sql)) return;
            int colIndex = -1;
            whereIndex = sql.IndexOf ("WHERE", StringComparison.OrdinalIgnoreCase);
            // The variable search starts from the WHERE keyword so that '@' names before it, for
            // example in the select list, are skipped. A WHERE found at index 0 does not take this
            // path.
            if (whereIndex > 0) colIndex = FindSearchVariable(sql, whereIndex, out variableName);
            // Falls back to the first '@' anywhere in the SQL when none follows WHERE.
            if (colIndex == -1) colIndex = FindSearchVariable(sql, 0, out variableName);
            // Without a WHERE clause there is no column to read, so the field name is taken from
            // the variable. For example, "@OrderId" gives "OrderId", and no variable gives an
            // empty string.
            if(whereIndex == -1) {
                fieldName = (variableName ?? string.Empty).TrimStart('@');
                return;
            }
            // The field is the word just before the variable, as in "Id > @last" giving "Id". When
            // no variable was found, colIndex is -1 and the column search starts at -2, which
            // leaves fieldName null.
            FindSearchColumn (sql, colIndex-1, out fieldName);
        }

        public static string GetColumnNameForPredefinedSearchVariable(string sql,string condition) {
            if (string.IsNullOrWhiteSpace(sql)) return null;
            int pos = sql.IndexOf(condition, StringComparison.OrdinalIgnoreCase);
            if (pos < 0) return null;
            int index = -1;
            for (int i = pos; i> 0; i--) {
                var c = sql [i];
                // The word is complete once whitespace is met after its last character has been
                // recorded in index.
                if (char.IsWhiteSpace(c) && index != -1) return sql.Substring(i, index - i + 1).Trim();
                else if (char.IsLetterOrDigit (c) && index == -1) {
                    index = i;
                }
            }
            return null;
        }

        #endregion
    }
}

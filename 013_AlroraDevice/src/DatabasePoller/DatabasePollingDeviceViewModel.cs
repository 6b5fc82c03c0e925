/*
 * Backs the WPF editor for a database polling device: it checks the configuration's query and
 * update SQL, reads and sets the discriminator value through a server proxy, and can replace both
 * SQL strings from a generator dialog. The SQL check runs once in the constructor and again
 * whenever the configuration reports a change to QuerySql, UpdateSql or PostProcessFrequency. Each
 * check rebuilds two bound lists of SqlParseItem messages and also writes QueryConditionField and
 * QueryConditionVariableName back into the configuration. The two discriminator commands share the
 * configuration's QueryConditionField as a precondition. Each has a busy flag that disables it
 * while its proxy call runs, and InvalidateRequerySuggested re-enables it afterwards.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alrora.Core;

namespace Alrora.Device.DatabasePoller
{
    public class DatabasePollingDeviceViewModel : ViewModelBase
    {
        #region Private fields

        private readonly DatabasePollingDeviceConfiguration _config;
        private readonly IDeviceUIParams _deviceUiParams;

        /// <summary>
        /// Created on first access by the properties below, so the first UpdateSqlParseErrors call
        /// in the constructor creates them.
        /// </summary>
        private SafeObservable<SqlParseItem> _queryParseItems;
        private SafeObservable<SqlParseItem> _updateParseItems;

        // Private server proxy
        private readonly IDatabasePollingDevice _dbServerProxy;
        /// <summary>
        /// Current is what the server last reported; target is what the user typed and what
        /// SetDiscriminatorValueAsync sends.
        /// </summary>
        private string _currentDiscriminatorValue, _targetDiscriminatorValue;

        // Commands
        private RelayCommand _getCurrentDiscriminatorValueCommand, _setDiscriminatorValueCommand, _generateSqlCommand;
        /// <summary>
        /// Busy flags read by the CanExecute methods, so a second click cannot start an overlapping
        /// proxy call.
        /// </summary>
        private bool _isLoadingCurrentValue, _isSettingCurrentValue;

        #endregion //Private fields

        #region Constructors

        public DatabasePollingDeviceViewModel(DatabasePollingDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _config = config;
            _deviceUiParams = deviceUIParams;

            // Get the device proxy
            _dbServerProxy = deviceUIParams.GetServerDeviceProxy<IDatabasePollingDevice>();

            // The handler reacts only to these three names; the fields UpdateSqlParseErrors writes
            // into the config have other names, so writing them does not start another check
            // through this handler.
            config.PropertyChanged += delegate(object e, PropertyChangedEventArgs i)
                {
                    // If the query or update sql changes, update the parse items
                    if (i.PropertyName == "QuerySql" || i.PropertyName == "UpdateSql") UpdateSqlParseErrors();
                    else if (i.PropertyName == "PostProcessFrequency") UpdateSqlParseErrors();
                };

            UpdateSqlParseErrors();

            // Update the current discriminator value
            EnsureCurrentDiscriminatorIsLatest();
        }

        #endregion //Constructors

        /// <summary>
        /// Rebuilds both lists from scratch on every call, so an old warning never remains after
        /// the SQL that caused it is fixed.
        /// </summary>
        private void UpdateSqlParseErrors()
        {
            QueryParseItems.Clear();
            UpdateParseItems.Clear();

            try
            {
                // A blank query clears the condition field and skips every warning, leaving both
                // lists empty.
                if (string.IsNullOrWhiteSpace(_config.QuerySql))
                {
                    _config.QueryConditionField = string.Empty;
                    return;
                }

                string columnName = _config.QuerySql, parameterName;
                string searchCondition;
                int indexOfEquals;

                // Reads three outputs from the query: the position of the condition (-1 when none
                // is found), its column, and the variable on its other side.
                DatabasePollingDeviceConfiguration.GetSearchCondition(_config.QuerySql, out indexOfEquals, out columnName, out searchCondition);

                _config.QueryConditionVariableName = searchCondition;

                // When no condition is found, QueryConditionField is left as it was, while
                // QueryConditionVariableName above is always overwritten.
                if (indexOfEquals != -1)
                {
                    _config.QueryConditionField = columnName;
                }

                if (string.IsNullOrEmpty(_config.QueryConditionField))
                    QueryParseItems.Add(new SqlParseItem
                        {
                            IsWarning = true,
                            Message =
                                string.Format("Query column missing. This is usually needed to prevent reprocessing the same information more than once. For example EventId is the query column in:\nSELECT TOP 1 * FROM Events WHERE EventId > @EventId ORDER BY EventId ASC")
                        });

                if (string.IsNullOrEmpty(_config.QueryConditionVariableName))
                {
                    QueryParseItems.Add(new SqlParseItem
                    {
                        IsWarning = true,
                        Message =
                            string.Format("Query variable missing. This is usually needed to prevent reprocessing the same information more than once. For example @EventId is the query variable in:\nSELECT TOP 1 * FROM Events WHERE EventId > @EventId ORDER BY EventId ASC")
                    });
                }

                // Update SQL is not needed when there is no post-processing, so UpdateParseItems
                // stays empty.
                if(_config.PostProcessFrequency == PostProcessFrequency.None)
                    return;

                if (string.IsNullOrWhiteSpace(_config.UpdateSql))
                {
                    UpdateParseItems.Add(new SqlParseItem
                    {
                        IsWarning = true,
                        Message =
                            string.Format("Update sql statement missing. This used to update the record(s) which have been read. For example:\nUPDATE Events SET Status='P' WHERE EventId = {0}", searchCondition)
                    });
                }
                else
                {
                    int indexOfQuestionMark;

                    // Per-message updates must filter on the same variable the query uses, because
                    // each row's value is bound to that one parameter.
                    if (_config.PostProcessFrequency == PostProcessFrequency.AfterEveryMessage)
                    {
                        DatabasePollingDeviceConfiguration.GetSearchCondition(_config.UpdateSql, out indexOfQuestionMark, out columnName, out parameterName);

                        if (String.IsNullOrEmpty(parameterName))
                        {
                            UpdateParseItems.Add(new SqlParseItem
                            {
                                IsWarning = true,
                                Message =
                                    string.Format("{0} missing. This is typically used to update the record(s) which have been read. For example:\nUPDATE Events SET Status='P' WHERE EventId = @EventId", _config.QueryConditionVariableName)
                            });
                        }
                        else
                        {
                            // The comparison ignores case, so @EventId in the query and @eventid
                            // in the update produce no warning.
                            if (string.Compare(parameterName, _config.QueryConditionVariableName, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                UpdateParseItems.Add(new SqlParseItem
                                {
                                    IsWarning = true,
                                    Message =
                                        string.Format("{0} is used in the query sql but {1} is used in the update sql. These parameters should match.", _config.QueryConditionVariableName, parameterName)
                                });
                            }
                        }
                    }
                    else if (_config.PostProcessFrequency == PostProcessFrequency.AfterBatch)
                    {
                        // Batch updates are expected to use the fixed variables @first and @last;
                        // each missing one adds its own warning, so up to two items can appear.
                        var columnNameFirst = DatabasePollingDeviceConfiguration.GetColumnNameForPredefinedSearchVariable(_config.UpdateSql, "@first");
                        var columnNameLast = DatabasePollingDeviceConfiguration.GetColumnNameForPredefinedSearchVariable(_config.UpdateSql, "@last");

                        if (String.IsNullOrEmpty(columnNameFirst))
                        {
                            UpdateParseItems.Add(new SqlParseItem
                            {
                                IsWarning = true,
                                Message =
                                    string.Format("{0} missing. This is typically used to update the record(s) which have been read. For example:\nUPDATE Events SET Status='P' WHERE EventId >= {0} AND EventId <= {1}", "@first", "@last")
                            });
                        }

                        if (string.IsNullOrEmpty(columnNameLast))
                        {
                            UpdateParseItems.Add(new SqlParseItem
                            {
                                IsWarning = true,
                                Message =
                                    string.Format("{1} missing. This is typically used to update the record(s) which have been read. For example:\nUPDATE Events SET Status='P' WHERE EventId >= {0} AND EventId <= {1}", "@first", "@last")
                            });
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception from parsing becomes a single non-warning item, that is an error,
                // in the query list, even when it was raised while checking the update SQL; items
                // added before the throw are kept.
                QueryParseItems.Add(new SqlParseItem{IsWarning = false, Message = ex.Message});
            }
        }

        #region Public properties

        public SafeObservable<SqlParseItem> QueryParseItems
        {
            // Lazily created with this view model's Dispatcher.
            get { return _queryParseItems ?? (_queryParseItems = new SafeObservable<SqlParseItem>(Dispatcher, null)); }
        }
        public SafeObservable<SqlParseItem> UpdateParseItems
        {
            get { return _updateParseItems ?? (_updateParseItems = new SafeObservable<SqlParseItem>(Dispatcher, null)); }
        }

        /// <summary>
        /// Gets the configuration for the device.
        /// </summary>
        public DatabasePollingDeviceConfiguration Config
        {
            get { return _config; }
        }

        /// <summary>
        /// Set/Get current discriminator value.
        /// </summary>
        public string CurrentDiscriminatorValue
        {
            get { return _currentDiscriminatorValue; }
            set
            {
                if (_currentDiscriminatorValue != value)
                {
                    _currentDiscriminatorValue = value;
                    RaisePropertyChanged("CurrentDiscriminatorValue");
                }
            }
        }

        /// <summary>
        /// Set/Get the target discriminator value.
        /// </summary>
        public string TargetDiscriminatorValue
        {
            get { return _targetDiscriminatorValue; }
            set
            {
                if (_targetDiscriminatorValue != value)
                {
                    _targetDiscriminatorValue = value;
                    RaisePropertyChanged("TargetDiscriminatorValue");
                }
            }
        }

        public IDeviceUIParams DeviceUiParams { get { return _deviceUiParams; }}

        #endregion // Public properties

        #region Commands

        /// <summary>
        /// The lambda discards the Task returned by EnsureCurrentDiscriminatorIsLatest; that is
        /// harmless because the method handles its own errors.
        /// </summary>
        public ICommand GetCurrentDiscriminatorValueCommand
        {
            get { return _getCurrentDiscriminatorValueCommand ?? (_getCurrentDiscriminatorValueCommand = new RelayCommand(e => EnsureCurrentDiscriminatorIsLatest(), GetCurrentDiscriminatorValue_CanExecute)); }
        }

        /// <summary>
        /// Shared by the constructor, the get command and SetDiscriminatorValueAsync; the flag is
        /// cleared in finally, so a failed call still re-enables the command.
        /// </summary>
        private async Task EnsureCurrentDiscriminatorIsLatest()
        {
            try
            {
                _isLoadingCurrentValue = true;
                CurrentDiscriminatorValue = await _dbServerProxy.GetCurrentDiscriminatorValueAsync();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                _isLoadingCurrentValue = false;
                // WPF calls CanExecute again only when asked, so without this the button would
                // stay disabled after the await completes.
                InvalidateRequerySuggested();
            }
        }

        private bool GetCurrentDiscriminatorValue_CanExecute(object e)
        {
            // Reading the value requires the query column found by UpdateSqlParseErrors.
            return ! _isLoadingCurrentValue && !string.IsNullOrWhiteSpace(_config.QueryConditionField);
        }

        public ICommand SetDiscriminatorValueCommand
        {
            get {
                return _setDiscriminatorValueCommand ?? (_setDiscriminatorValueCommand = new RelayCommand(async e =>
                {
                    await SetDiscriminatorValueAsync();
                }, SetDiscriminatorValue_CanExecute));
            }
        }

        /// <summary>
        /// The busy flag covers both the write and the follow-up read, so the set command stays
        /// disabled until the refreshed value has arrived.
        /// </summary>
        private async Task SetDiscriminatorValueAsync()
        {
            try
            {
                _isSettingCurrentValue = true;
                await _dbServerProxy.SetDiscriminatorValueAsync(TargetDiscriminatorValue);

                // Update the current discriminator value
                await EnsureCurrentDiscriminatorIsLatest();
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
            finally
            {
                _isSettingCurrentValue = false;
                InvalidateRequerySuggested();
            }
        }

        private bool SetDiscriminatorValue_CanExecute(object e)
        {
            // Also requires a non-blank target value, so whitespace is never sent to the server.
            return !_isSettingCurrentValue && !string.IsNullOrWhiteSpace(_config.QueryConditionField) && !string.IsNullOrWhiteSpace(TargetDiscriminatorValue);
        }

        #endregion // Commands

        #region GenerateSqlCommand

        public ICommand GenerateSqlCommand
        {
            get { return _generateSqlCommand ?? (_generateSqlCommand = new RelayCommand(e => SetSqlStrings(), SetSqlStrings_CanExecute)); }
        }

        /// <summary>
        /// Opens the generator modally over the main window, and copies its SQL into the
        /// configuration only after the user accepts the dialog and, if SQL already exists,
        /// confirms the replacement.
        /// </summary>
        private void SetSqlStrings()
        {
            try
            {
                var createSql = new CreateSqlSelectObject(this)
                    {
                        Owner = Application.Current.MainWindow
                    };

                var result = createSql.ShowDialog();

                // A null result from closing the dialog without a choice counts as cancel, just
                // like false.
                if (!result.GetValueOrDefault())
                    return;

                // The user is asked to confirm only when at least one existing statement is
                // non-blank; otherwise the new SQL replaces the old without a prompt.
                if (!string.IsNullOrWhiteSpace(_config.QuerySql) || !string.IsNullOrWhiteSpace(_config.UpdateSql))
                {
                    if (!MessageDialog.Show("Replace existing SQL statements?", "SQL Generated", false, MessageDialogStyle.YesNo, true).GetValueOrDefault())
                        return;
                }

                // Setting these is what the constructor's PropertyChanged handler listens for, so
                // the generated SQL gets checked through that handler.
                _config.QuerySql = createSql.QuerySql;
                _config.UpdateSql = createSql.UpdateSql;
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(ex);
            }
        }

        /// <summary>
        /// Generation is always enabled.
        /// </summary>
        private static bool SetSqlStrings_CanExecute(object e)
        {
            return true;
        }

        #endregion
    }

    /// <summary>
    /// One line in the parse lists; IsWarning is true for every rule-based message and false only
    /// for the exception caught in UpdateSqlParseErrors.
    /// </summary>
    public class SqlParseItem
    {
        public bool IsWarning { get; set; }

        public string Message { get; set; }
    }
}

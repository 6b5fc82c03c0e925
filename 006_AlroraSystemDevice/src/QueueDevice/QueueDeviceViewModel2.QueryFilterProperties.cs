/*
 * Backs the queue device screen's query filter panel. When a filter text property changes, it
 * builds a sorted list of the distinct values of one message field across the loaded Messages and
 * publishes it through the matching QueueData_ property for the view to offer. A list is cleared
 * when there are no messages or the filter text is blank, and set to null when only one distinct
 * value exists. QueryIncludeCount switches the paging text between an estimated count and an exact
 * total fetched from the host by re-running a stored query. SelectedMessage tracks the current
 * message, rewires its change notifications, updates MessageIndex and starts loading its queue
 * data without waiting for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device;
using Alrora.Queue.Entity;
using Alrora.Share;
using Message = Alrora.Queue.Entity.Message;

namespace Alrora.SystemDevice.QueueDevice
{
    public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
    {
        /// <summary>
        /// The list is built from every loaded message whatever the typed text is; the text only
        /// decides whether a list exists. Cast&lt;Message&gt; throws InvalidCastException if
        /// Messages holds anything else. Example: keywords "b", "a", "b" and null give ["a", "b"],
        /// while keywords that are all "a" give ["a"], which has a count of one and so becomes
        /// null.
        /// </summary>
        public string QueryParameterKeywords
        {
            get { return _queryParameterKeywords; }
            set
            {
                if (_queryParameterKeywords != value)
                {
                    _queryParameterKeywords = value;
                    RaisePropertyChanged(() => QueryParameterKeywords);

                    // The check reads the value just stored, so a whitespace-only entry clears the
                    // list just as null or empty does.
                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterKeywords))
                    {
                        QueueData_Keywords = null;
                        return;
                    }

                    var distinctKeyword = 
                        from message in Messages.Cast<Message>()
                        where message.Keywords != null
                        select message.Keywords;
                    var result = distinctKeyword.Distinct().OrderBy(x => x).ToList();
                    // Only a count of exactly one becomes null; if every message's field is null
                    // the query yields zero values and an empty list is assigned, not null.
                    QueueData_Keywords = result.Count == 1 ? null : result;
                }
            }
        }
        /// <summary>
        /// Same pattern as the keywords filter, reading ExamId into QueueData_ExamDoc.
        /// </summary>
        public string QueryParameterExamId
        {
            get { return _queryParameterExamId; }
            set
            {
                if (_queryParameterExamId != value)
                {
                    _queryParameterExamId = value;
                    RaisePropertyChanged(() => QueryParameterExamId);

                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterExamId))
                    {
                        QueueData_ExamDoc = null;
                        return;
                    }

                    var distinctKeyword =
                        from message in Messages.Cast<Message>()
                        where message.ExamId != null
                        select message.ExamId;
                    var result = distinctKeyword.Distinct().OrderBy(x => x).ToList();
                    QueueData_ExamDoc = result.Count == 1 ? null : result;
                }
            }
        }
        /// <summary>
        /// Same pattern, reading PatientId into QueueData_MRN.
        /// </summary>
        public string QueryParameterPatientId
        {
            get { return _queryParameterPatientId; }
            set
            {
                if (_queryParameterPatientId != value)
                {
                    _queryParameterPatientId = value;
                    RaisePropertyChanged(() => QueryParameterPatientId);

                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterPatientId))
                    {
                        QueueData_MRN = null;
                        return;
                    }

                    var distinctMrn =
                        from message in Messages.Cast<Message>()
                        where message.PatientId != null
                        select message.PatientId;
                    var result = distinctMrn.Distinct().OrderBy(x => x).ToList();
                    QueueData_MRN = result.Count == 1 ? null : result;
                }
            }
        }
        /// <summary>
        /// Same pattern, reading AccountNumber into QueueData_Account.
        /// </summary>
        public string QueryParameterAccountNumber
        {
            get { return _queryParameterAccountNumber; }
            set
            {
                if (_queryParameterAccountNumber != value)
                {
                    _queryParameterAccountNumber = value;
                    RaisePropertyChanged(() => QueryParameterAccountNumber);

                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterAccountNumber))
                    {
                        QueueData_Account = null;
                        return;
                    }

                    var distinctAccount =
                        from message in Messages.Cast<Message>()
                        where message.AccountNumber != null
                        select message.AccountNumber;
                    var result = distinctAccount.Distinct().OrderBy(x => x).ToList();
                    QueueData_Account = result.Count == 1 ? null : result;
                }
            }
        }
        /// <summary>
        /// Same pattern, reading MessageType into QueueData_MsgType.
        /// </summary>
        public string QueryParameterMessageType
        {
            get { return _queryParameterMessageType; }
            set
            {
                if (_queryParameterMessageType != value)
                {
                    _queryParameterMessageType = value;
                    RaisePropertyChanged(() => QueryParameterMessageType);

                    if (Messages == null || !Messages.Any() ||
                        string.IsNullOrWhiteSpace(QueryParameterMessageType))
                    {
                        QueueData_MsgType = null;
                        return;
                    }

                    var distinctMessageType =
                        from message in Messages.Cast<Message>()
                        where message.MessageType != null
                        select message.MessageType;
                    var result = distinctMessageType.Distinct().OrderBy(x => x).ToList();
                    QueueData_MsgType = result.Count == 1 ? null : result;
                }
            }
        }
        /// <summary>
        /// Same pattern, reading MessageIdentifier into QueueData_MsgId.
        /// </summary>
        public string QueryParameterMessageId
        {
            get { return _queryParameterMessageId; }
            set
            {
                if (_queryParameterMessageId != value)
                {
                    _queryParameterMessageId = value;
                    RaisePropertyChanged(() => QueryParameterMessageId);

                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterMessageId))
                    {
                        QueueData_MsgId = null;
                        return;
                    }

                    var distinctMessageId =
                        from message in Messages.Cast<Message>()
                        where message.MessageIdentifier != null
                        select  message.MessageIdentifier;
                    var result = distinctMessageId.Distinct().OrderBy(x => x).ToList();
                    QueueData_MsgId = result.Count == 1 ? null : result;
                }
            }
        }
        public string QueryParameterCorrId
        {
            get { return _queryParameterCorrId; }
            set
            {
                if (_queryParameterCorrId != value)
                {
                    _queryParameterCorrId = value;
                    RaisePropertyChanged(() => QueryParameterCorrId);

                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterCorrId))
                    {
                        QueueData_CorrId = null;
                        return;
                    }

                    // CorrelationKey is turned into text with ToString, so duplicates are removed
                    // and ordering is done on that text.
                    var distinctCorrelationId =
                        from message in Messages.Cast<Message>()
                        where message.CorrelationKey != null
                        select message.CorrelationKey.ToString();
                    var result = distinctCorrelationId.Distinct().OrderBy(x => x).ToList();
                    QueueData_CorrId = result.Count == 1 ? null : result;
                }
            }
        }
        public string QueryParameterDBKey
        {
            get { return _queryParameterDBKey; }
            set
            {
                if (_queryParameterDBKey != value)
                {
                    _queryParameterDBKey = value;
                    RaisePropertyChanged(() => QueryParameterDBKey);

                    if (Messages == null || !Messages.Any() || string.IsNullOrWhiteSpace(QueryParameterDBKey))
                    {
                        QueueData_DbKey = null;
                        return;
                    }

                    // Messages with a MessageId of zero are left out, and the ids are compared as
                    // strings. Example: ids 9, 10 and 0 give ["10", "9"], because "1" sorts before
                    // "9".
                    var distinctDbKey =
                        from message in Messages.Cast<Message>()
                        where message.MessageId != 0
                        select message.MessageId.ToString();
                    var result = distinctDbKey.Distinct().OrderBy(x => x).ToList();
                    QueueData_DbKey = result.Count == 1 ? null : result;
                }
            }
        }

        /// <summary>
        /// Acts only on a real change: true runs a host query for the exact total, and false
        /// restores the estimated paging text.
        /// </summary>
        public bool QueryIncludeCount
        {
            get { return _queryIncludeCount; }
            set
            {
                if (_queryIncludeCount != value)
                {
                    _queryIncludeCount = value;
                    RaisePropertyChanged(() => QueryIncludeCount);
                    if (value)
                        AccurateCount();
                    else
                        EstimateCount();
                }
            }
        }

        #region Query Sub Panel Properties
        private void EstimateCount()
        {
            // If no entry is flagged YES, nothing changes, PagingText included. Otherwise every
            // entry, the found one too, is set to NO, and the paging text comes from the found
            // entry's ToString. ForEach requires _queryEntries to be a List, and a null list
            // throws here with nothing to catch it.
            QueryInfoHolder2 queryInfoHolder = _queryEntries.FirstOrDefault(x => x.Estimate == EstimateFlag.YES);
            if (queryInfoHolder == null)
                return;
            _queryEntries.ForEach(x => x.Estimate = EstimateFlag.NO);
            PagingText = queryInfoHolder.ToString();
        }
        private void AccurateCount()
        {
            try
            {
                // Takes the first entry flagged NO and re-runs its stored request synchronously
                // from inside the property setter. Every entry then gets the same TotalMatches.
                // Any exception, from the host call or from a null response, goes to the error
                // dialog and leaves PagingText as it was.
                QueryInfoHolder2 queryInfoHolder = _queryEntries.FirstOrDefault(x => x.Estimate == EstimateFlag.NO);
                if (queryInfoHolder == null)
                    return;
                // This overwrites the options the stored request had, so any later reuse of that
                // request object also asks for the total count.
                queryInfoHolder.queryRequest.QueryOptions = QueryOptions.IncludeResults | QueryOptions.IncludeTotalCount;
                MessageQueryResponse messageQueryResponse = _host.QueryMessages(_deviceUIParams, queryInfoHolder.queryRequest);
                foreach (var entry in _queryEntries)
                {
                    entry.queryResponse.TotalMatches = messageQueryResponse.TotalMatches;
                }
                queryInfoHolder.queryResponse.TotalMatches = messageQueryResponse.TotalMatches;
                PagingText = queryInfoHolder.ToString();
            }
            catch (Exception exception)
            {
                DisplayErrorDialog(exception);
            }
        }
        /// <summary>
        /// Acts only when Messages is null; it then clears seven of the lists and leaves
        /// QueueData_Keywords untouched.
        /// </summary>
        private void LoadKeywords()
        {
            if (Messages != null)
                return;
            
            QueueData_MsgType = null;
            QueueData_MsgId = null;
            QueueData_DbKey = null;
            QueueData_MRN = null;
            QueueData_Account = null;
            QueueData_ExamDoc = null;
            QueueData_CorrId = null;
        }
        /// <summary>
        /// Equals on List&lt;string&gt; compares references, so assigning a new list with identical
        /// items still raises a change, while assigning null over null does not.
        /// </summary>
        public List<string> QueueData_Keywords
        {
            get { return _queueData_Keywords; }
            set
            {
                if (!Equals(_queueData_Keywords, value))
                {
                    _queueData_Keywords = value;
                    RaisePropertyChanged(() => QueueData_Keywords);
                }
            }
        }
        public List<string> QueueData_MsgType
        {
            get { return _queueData_MsgType; }
            set
            {
                if (!Equals(_queueData_MsgType, value))
                {
                    _queueData_MsgType = value;
                    RaisePropertyChanged(() => QueueData_MsgType);
                }
            }
        }
        
        public List<string> QueueData_DbKey
        {
            get { return _queueData_DbKey; }
            set
            {
                if (!Equals(_queueData_DbKey, value))
                {
                    _queueData_DbKey = value;
                    RaisePropertyChanged(() => QueueData_DbKey);
                }
            }
        }
        public List<string> QueueData_MsgId
        {
            get { return _queueData_MsgId; }
            set
            {
                if (!Equals(_queueData_MsgId, value))
                {
                    _queueData_MsgId = value;
                    RaisePropertyChanged(() => QueueData_MsgId);
                }
            }
        }
        public List<string> QueueData_MRN
        {
            get { return _queueData_MRN; }
            set
            {
                if (!Equals(_queueData_MRN, value))
                {
                    _queueData_MRN = value;
                    RaisePropertyChanged(() => QueueData_MRN);
                }
            }
        }
        public List<string> QueueData_Account
        {
            get { return _queueData_Account; }
            set
            {
                if (!Equals(_queueData_Account, value))
                {
                    _queueData_Account = value;
                    RaisePropertyChanged(() => QueueData_Account);
                }
            }
        }
        public List<string> QueueData_ExamDoc
        {
            get { return _queueData_ExamDoc; }
            set
            {
                if (!Equals(_queueData_ExamDoc, value))
                {
                    _queueData_ExamDoc = value;
                    RaisePropertyChanged(() => QueueData_ExamDoc);
                }
            }
        }
        public List<string> QueueData_CorrId
        {
            get { return _queueData_CorrId; }
            set
            {
                if (!Equals(_queueData_CorrId, value))
                {
                    _queueData_CorrId = value;
                    RaisePropertyChanged(() => QueueData_CorrId);
                }
            }
        }
        #endregion
        public ISerializableMessage SelectedMessage
        {
            get { return _selectedMessage; }
            set
            {
                // Re-assigning the instance already selected skips all of this and goes straight
                // to SetCustomMessage below.
                if (!ReferenceEquals(_selectedMessage, value))
                {
                    #region Clearing previous selected item
                    if (_selectedMessage != null)
                    {
                        // The handler reads the _selectedMessage field rather than sender, so a
                        // subscription left on the old message would run history handling against
                        // the new selection.
                        _selectedMessage.PropertyChanged -= _selectedMessage_PropertyChanged;
                        _selectedMessage.SelectedProcessingHistory = null;
                    }
                    #endregion
                    #region Setting selected item
                    // Any ISerializableMessage that is not a Message ends up as a cleared
                    // selection with MessageIndex -1; the old message has already been detached by
                    // then.
                    _selectedMessage = value as Message;
                    if (_selectedMessage == null)
                    {
                        MessageIndex = -1;
                        return;
                    }
                    _selectedMessage.PropertyChanged += _selectedMessage_PropertyChanged;
                    // Messages must be non-null here; IndexOf gives -1 if the message is not in
                    // the list.
                    MessageIndex = Messages.IndexOf(_selectedMessage);
                    #endregion
                    // The task is not awaited, so the setter returns before the queue data is
                    // loaded; the empty continuation does nothing with the outcome.
                    FetchQueueData(_selectedMessage).ContinueWith(t => { });
                    return;
                }

                // Reached only when value is the same reference as the current selection,
                // including null when nothing is selected.
                _deviceUIParams.ClientChannelDeviceContext.SetCustomMessage(value);
            }
        }

        /// <summary>
        /// Matches on the literal property name, so renaming SelectedProcessingHistory would
        /// silently stop this handler. It passes the current field, not the sender.
        /// </summary>
        void _selectedMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedProcessingHistory")
                HandleHistorySelectionChanged(_selectedMessage);
        }
    }
}

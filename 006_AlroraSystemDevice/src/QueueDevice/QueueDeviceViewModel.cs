/*
 * Declares the asynchronous message operations a queue device offers, namely inserting, querying,
 * reading details and processing histories, changing status, purging and copying, plus synchronous
 * get and set calls for message retention. It also names the two queue views, messages and
 * settings.
 */
using Alrora.Core;
using Alrora.Share;
using Alrora.Queue.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Alrora.Device;
using Alrora.License;

namespace Alrora.SystemDevice.QueueDevice
{
    public interface IQueueDeviceInvocable
    {
        Task InsertMessagesAsync(List<Message> messages);

        Task<MessageQueryResponse> QueryMessagesAsync(MessageQueryRequest query);

        Task<Message> GetMessageDetailAsync(long messageId);

        Task<List<ProcessingHistory>> GetProcessingHistoriesAsync(List<long> messageIds);

        Task<int> ChangeMessageStatusAsync(IList<long> messages, QueueType status);

        /// <summary>
        /// Moves messages from one status to another, with optional start and end dates.
        /// </summary>
        Task BulkChangeMessageStatusAsync(QueueType fromStatus, DateTime? startDate, DateTime? endDate, QueueType toStatus);

        /// <summary>
        /// Purges by status and age, while the method below purges an explicit list of ids.
        /// </summary>
        Task PurgeMessagesAsync(IList<QueueType> status, int olderThanXDays);

        Task PurgeMessageListAsync(IList<long> messageIds);

        /// <summary>
        /// Copies the messages that a query selects, while the method below copies by explicit ids.
        /// </summary>
        Task CopyQueueMessagesByQueryAsync(MessageQueryRequest queryParameters, Guid destinationQueueKey);

        Task CopyQueueMessagesByMessageIdAsync(IList<long> messageIds, Guid destinationDeviceKey);

        Tuple<int, bool> GetDeviceMessageRetentionInDays();

        void UpdateDeviceMessageRetentionInDays(int? numberOfDays);
    }

    public enum QueueView
    {
        Messages,
        Settings
    }
}

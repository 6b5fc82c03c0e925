using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.MappingViews;

namespace Edm_EntityMappingGeneratedViews
{
    /// <summary>
    /// Precomputed mapping views for the queue database model.
    /// </summary>
    [GeneratedCode("Entity Framework Power Tools", "0.9.0.0")]
    internal sealed class ViewsForBaseEntitySets8b7d07382ef71911adacca83d3c4533ba77f79165c3e9149f5ea295fca104190 : DbMappingViewCache
    {
        public override string MappingHashValue
        {
            get { return "8b7d07382ef71911adacca83d3c4533ba77f79165c3e9149f5ea295fca104190"; }
        }

        public override DbMappingView GetView(EntitySetBase extent)
        {
            if (extent == null)
            {
                throw new ArgumentNullException("extent");
            }

            var extentName = extent.EntityContainer.Name + "." + extent.Name;

            switch (extentName)
            {
                case "ELDETOR_DefaultModelStoreContainer.ExternalDevice":
                    return GetView0();
                case "ELDETOR_DefaultModelStoreContainer.MessageData":
                    return GetView1();
                case "ELDETOR_DefaultModelStoreContainer.MessageStatisticHistory":
                    return GetView2();
                case "ELDETOR_DefaultModelStoreContainer.Message":
                    return GetView3();
                case "ELDETOR_DefaultModelStoreContainer.MessageStatistic":
                    return GetView4();
                case "QueueContext.ExternalDevices":
                    return GetView5();
                case "QueueContext.MessageDatas":
                    return GetView6();
                case "QueueContext.MessageStatisticHistories":
                    return GetView7();
                case "QueueContext.Messages":
                    return GetView8();
                case "QueueContext.MessageStatistics":
                    return GetView9();
                case "ELDETOR_DefaultModelStoreContainer.QueueConfiguration":
                    return GetView10();
                case "QueueContext.QueueConfigurations":
                    return GetView11();
                case "ELDETOR_DefaultModelStoreContainer.ProcessingHistory":
                    return GetView12();
                case "QueueContext.ProcessingHistories":
                    return GetView13();
                default:
                    return null;
            }
        }

        private static DbMappingView GetView0()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing ExternalDevice\r\n        [ELDETOR_DefaultModel.Store.ExternalDevice](T1.ExternalDevice_ExternalDeviceId, T1.ExternalDevice_DeviceKey, T1.ExternalDevice_ChannelKey, T1.ExternalDevice_MessageRetentionInDays, T1.ExternalDevice_IsDeleted, T1.ExternalDevice_CreatedDateTime, T1.ExternalDevice_ModifiedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.ExternalDeviceId AS ExternalDevice_ExternalDeviceId, \r\n            T.DeviceKey AS ExternalDevice_DeviceKey, \r\n            T.ChannelKey AS ExternalDevice_ChannelKey, \r\n            T.MessageRetentionInDays AS ExternalDevice_MessageRetentionInDays, \r\n            T.IsDeleted AS ExternalDevice_IsDeleted, \r\n            T.CreatedDateTime AS ExternalDevice_CreatedDateTime, \r\n            T.ModifiedDateTime AS ExternalDevice_ModifiedDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.ExternalDevices AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView1()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing MessageData\r\n        [ELDETOR_DefaultModel.Store.MessageData](T1.MessageData_MessageDataId, T1.MessageData_PluginClassName, T1.MessageData_DataStorageFormat, T1.MessageData_MessageDataBytes, T1.MessageData_AttachmentDataBytes, T1.MessageData_CreatedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.MessageDataId AS MessageData_MessageDataId, \r\n            T.PluginClassName AS MessageData_PluginClassName, \r\n            T.DataStorageFormat AS MessageData_DataStorageFormat, \r\n            T.MessageDataBytes AS MessageData_MessageDataBytes, \r\n            T.AttachmentDataBytes AS MessageData_AttachmentDataBytes, \r\n            T.CreatedDateTime AS MessageData_CreatedDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.MessageDatas AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView2()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing MessageStatisticHistory\r\n        [ELDETOR_DefaultModel.Store.MessageStatisticHistory](T1.MessageStatisticHistory_MessageStatisticHistoryId, T1.MessageStatisticHistory_ExternalDeviceId, T1.MessageStatisticHistory_Queued, T1.MessageStatisticHistory_Processed, T1.MessageStatisticHistory_Errors, T1.MessageStatisticHistory_Filtered, T1.MessageStatisticHistory_QueuedDeleted, T1.MessageStatisticHistory_ErrorsDeleted, T1.MessageStatisticHistory_FilteredDeleted, T1.MessageStatisticHistory_ProcessedDeleted, T1.MessageStatisticHistory_MeasurementDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.MessageStatisticHistoryId AS MessageStatisticHistory_MessageStatisticHistoryId, \r\n            T.ExternalDeviceId AS MessageStatisticHistory_ExternalDeviceId, \r\n            T.Queued AS MessageStatisticHistory_Queued, \r\n            T.Processed AS MessageStatisticHistory_Processed, \r\n            T.Errors AS MessageStatisticHistory_Errors, \r\n            T.Filtered AS MessageStatisticHistory_Filtered, \r\n            T.QueuedDeleted AS MessageStatisticHistory_QueuedDeleted, \r\n            T.ErrorsDeleted AS MessageStatisticHistory_ErrorsDeleted, \r\n            T.FilteredDeleted AS MessageStatisticHistory_FilteredDeleted, \r\n            T.ProcessedDeleted AS MessageStatisticHistory_ProcessedDeleted, \r\n            T.MeasurementDateTime AS MessageStatisticHistory_MeasurementDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.MessageStatisticHistories AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView3()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing Message\r\n        [ELDETOR_DefaultModel.Store.Message](T1.Message_MessageId, T1.Message_ExternalDeviceId, T1.Message_MessageDataId, T1.Message_QueueTypeCode, T1.Message_CorrelationKey, T1.Message_HasProcessingHistory, T1.Message_SourceUri, T1.Message_MessageType, T1.Message_MessageIdentifier, T1.Message_MessageDateTime, T1.Message_PatientId, T1.Message_AccountNumber, T1.Message_ExamId, T1.Message_Keywords, T1.Message_MessageSize, T1.Message_AttachmentSize, T1.Message_CreatedDateTime, T1.Message_ModifiedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.MessageId AS Message_MessageId, \r\n            T.ExternalDeviceId AS Message_ExternalDeviceId, \r\n            T.MessageDataId AS Message_MessageDataId, \r\n            T.QueueTypeCode AS Message_QueueTypeCode, \r\n            T.CorrelationKey AS Message_CorrelationKey, \r\n            T.HasProcessingHistory AS Message_HasProcessingHistory, \r\n            T.SourceUri AS Message_SourceUri, \r\n            T.MessageType AS Message_MessageType, \r\n            T.MessageIdentifier AS Message_MessageIdentifier, \r\n            T.MessageDateTime AS Message_MessageDateTime, \r\n            T.PatientId AS Message_PatientId, \r\n            T.AccountNumber AS Message_AccountNumber, \r\n            T.ExamId AS Message_ExamId, \r\n            T.Keywords AS Message_Keywords, \r\n            T.MessageSize AS Message_MessageSize, \r\n            T.AttachmentSize AS Message_AttachmentSize, \r\n            T.CreatedDateTime AS Message_CreatedDateTime, \r\n            T.ModifiedDateTime AS Message_ModifiedDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.Messages AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView4()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing MessageStatistic\r\n        [ELDETOR_DefaultModel.Store.MessageStatistic](T1.MessageStatistic_ExternalDeviceId, T1.MessageStatistic_Queued, T1.MessageStatistic_Processed, T1.MessageStatistic_Errors, T1.MessageStatistic_Filtered, T1.MessageStatistic_QueuedDeleted, T1.MessageStatistic_ProcessedDeleted, T1.MessageStatistic_ErrorsDeleted, T1.MessageStatistic_FilteredDeleted, T1.MessageStatistic_LastQueuedDateTime, T1.MessageStatistic_LastProcessedDateTime, T1.MessageStatistic_LastErrorDateTime, T1.MessageStatistic_QueuedToday, T1.MessageStatistic_ProcessedToday, T1.MessageStatistic_ErrorsToday, T1.MessageStatistic_FilteredToday, T1.MessageStatistic_TodayDayOfYear, T1.MessageStatistic_MeasurementDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.ExternalDeviceId AS MessageStatistic_ExternalDeviceId, \r\n            T.Queued AS MessageStatistic_Queued, \r\n            T.Processed AS MessageStatistic_Processed, \r\n            T.Errors AS MessageStatistic_Errors, \r\n            T.Filtered AS MessageStatistic_Filtered, \r\n            T.QueuedDeleted AS MessageStatistic_QueuedDeleted, \r\n            T.ProcessedDeleted AS MessageStatistic_ProcessedDeleted, \r\n            T.ErrorsDeleted AS MessageStatistic_ErrorsDeleted, \r\n            T.FilteredDeleted AS MessageStatistic_FilteredDeleted, \r\n            T.LastQueuedDateTime AS MessageStatistic_LastQueuedDateTime, \r\n            T.LastProcessedDateTime AS MessageStatistic_LastProcessedDateTime, \r\n            T.LastErrorDateTime AS MessageStatistic_LastErrorDateTime, \r\n            T.QueuedToday AS MessageStatistic_QueuedToday, \r\n            T.ProcessedToday AS MessageStatistic_ProcessedToday, \r\n            T.ErrorsToday AS MessageStatistic_ErrorsToday, \r\n            T.FilteredToday AS MessageStatistic_FilteredToday, \r\n            T.TodayDayOfYear AS MessageStatistic_TodayDayOfYear, \r\n            T.MeasurementDateTime AS MessageStatistic_MeasurementDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.MessageStatistics AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView5()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing ExternalDevices\r\n        [Alrora.Queue.ExternalDevice](T1.ExternalDevice_ExternalDeviceId, T1.ExternalDevice_DeviceKey, T1.ExternalDevice_ChannelKey, T1.ExternalDevice_MessageRetentionInDays, T1.ExternalDevice_IsDeleted, T1.ExternalDevice_CreatedDateTime, T1.ExternalDevice_ModifiedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.ExternalDeviceId AS ExternalDevice_ExternalDeviceId, \r\n            T.DeviceKey AS ExternalDevice_DeviceKey, \r\n            T.ChannelKey AS ExternalDevice_ChannelKey, \r\n            T.MessageRetentionInDays AS ExternalDevice_MessageRetentionInDays, \r\n            T.IsDeleted AS ExternalDevice_IsDeleted, \r\n            T.CreatedDateTime AS ExternalDevice_CreatedDateTime, \r\n            T.ModifiedDateTime AS ExternalDevice_ModifiedDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.ExternalDevice AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView6()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing MessageDatas\r\n        [Alrora.Queue.MessageData](T1.MessageData_MessageDataId, T1.MessageData_PluginClassName, T1.MessageData_DataStorageFormat, T1.MessageData_MessageDataBytes, T1.MessageData_AttachmentDataBytes, T1.MessageData_CreatedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.MessageDataId AS MessageData_MessageDataId, \r\n            T.PluginClassName AS MessageData_PluginClassName, \r\n            T.DataStorageFormat AS MessageData_DataStorageFormat, \r\n            T.MessageDataBytes AS MessageData_MessageDataBytes, \r\n            T.AttachmentDataBytes AS MessageData_AttachmentDataBytes, \r\n            T.CreatedDateTime AS MessageData_CreatedDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.MessageData AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView7()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing MessageStatisticHistories\r\n        [Alrora.Queue.MessageStatisticHistory](T1.MessageStatisticHistory_MessageStatisticHistoryId, T1.MessageStatisticHistory_ExternalDeviceId, T1.MessageStatisticHistory_Queued, T1.MessageStatisticHistory_Processed, T1.MessageStatisticHistory_Errors, T1.MessageStatisticHistory_Filtered, T1.MessageStatisticHistory_QueuedDeleted, T1.MessageStatisticHistory_ErrorsDeleted, T1.MessageStatisticHistory_FilteredDeleted, T1.MessageStatisticHistory_ProcessedDeleted, T1.MessageStatisticHistory_MeasurementDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.MessageStatisticHistoryId AS MessageStatisticHistory_MessageStatisticHistoryId, \r\n            T.ExternalDeviceId AS MessageStatisticHistory_ExternalDeviceId, \r\n            T.Queued AS MessageStatisticHistory_Queued, \r\n            T.Processed AS MessageStatisticHistory_Processed, \r\n            T.Errors AS MessageStatisticHistory_Errors, \r\n            T.Filtered AS MessageStatisticHistory_Filtered, \r\n            T.QueuedDeleted AS MessageStatisticHistory_QueuedDeleted, \r\n            T.ErrorsDeleted AS MessageStatisticHistory_ErrorsDeleted, \r\n            T.FilteredDeleted AS MessageStatisticHistory_FilteredDeleted, \r\n            T.ProcessedDeleted AS MessageStatisticHistory_ProcessedDeleted, \r\n            T.MeasurementDateTime AS MessageStatisticHistory_MeasurementDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.MessageStatisticHistory AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView8()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing Messages\r\n        [Alrora.Queue.Message](T1.Message_MessageId, T1.Message_ExternalDeviceId, T1.Message_MessageDataId, T1.Message_QueueTypeCode, T1.Message_CorrelationKey, T1.Message_HasProcessingHistory, T1.Message_SourceUri, T1.Message_MessageType, T1.Message_MessageIdentifier, T1.Message_MessageDateTime, T1.Message_PatientId, T1.Message_AccountNumber, T1.Message_ExamId, T1.Message_Keywords, T1.Message_MessageSize, T1.Message_AttachmentSize, T1.Message_CreatedDateTime, T1.Message_ModifiedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.MessageId AS Message_MessageId, \r\n            T.ExternalDeviceId AS Message_ExternalDeviceId, \r\n            T.MessageDataId AS Message_MessageDataId, \r\n            T.QueueTypeCode AS Message_QueueTypeCode, \r\n            T.CorrelationKey AS Message_CorrelationKey, \r\n            T.HasProcessingHistory AS Message_HasProcessingHistory, \r\n            T.SourceUri AS Message_SourceUri, \r\n            T.MessageType AS Message_MessageType, \r\n            T.MessageIdentifier AS Message_MessageIdentifier, \r\n            T.MessageDateTime AS Message_MessageDateTime, \r\n            T.PatientId AS Message_PatientId, \r\n            T.AccountNumber AS Message_AccountNumber, \r\n            T.ExamId AS Message_ExamId, \r\n            T.Keywords AS Message_Keywords, \r\n            T.MessageSize AS Message_MessageSize, \r\n            T.AttachmentSize AS Message_AttachmentSize, \r\n            T.CreatedDateTime AS Message_CreatedDateTime, \r\n            T.ModifiedDateTime AS Message_ModifiedDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.Message AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView9()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing MessageStatistics\r\n        [Alrora.Queue.MessageStatistic](T1.MessageStatistic_ExternalDeviceId, T1.MessageStatistic_Queued, T1.MessageStatistic_Processed, T1.MessageStatistic_Errors, T1.MessageStatistic_Filtered, T1.MessageStatistic_QueuedDeleted, T1.MessageStatistic_ProcessedDeleted, T1.MessageStatistic_ErrorsDeleted, T1.MessageStatistic_FilteredDeleted, T1.MessageStatistic_LastQueuedDateTime, T1.MessageStatistic_LastProcessedDateTime, T1.MessageStatistic_LastErrorDateTime, T1.MessageStatistic_QueuedToday, T1.MessageStatistic_ProcessedToday, T1.MessageStatistic_ErrorsToday, T1.MessageStatistic_FilteredToday, T1.MessageStatistic_TodayDayOfYear, T1.MessageStatistic_MeasurementDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.ExternalDeviceId AS MessageStatistic_ExternalDeviceId, \r\n            T.Queued AS MessageStatistic_Queued, \r\n            T.Processed AS MessageStatistic_Processed, \r\n            T.Errors AS MessageStatistic_Errors, \r\n            T.Filtered AS MessageStatistic_Filtered, \r\n            T.QueuedDeleted AS MessageStatistic_QueuedDeleted, \r\n            T.ProcessedDeleted AS MessageStatistic_ProcessedDeleted, \r\n            T.ErrorsDeleted AS MessageStatistic_ErrorsDeleted, \r\n            T.FilteredDeleted AS MessageStatistic_FilteredDeleted, \r\n            T.LastQueuedDateTime AS MessageStatistic_LastQueuedDateTime, \r\n            T.LastProcessedDateTime AS MessageStatistic_LastProcessedDateTime, \r\n            T.LastErrorDateTime AS MessageStatistic_LastErrorDateTime, \r\n            T.QueuedToday AS MessageStatistic_QueuedToday, \r\n            T.ProcessedToday AS MessageStatistic_ProcessedToday, \r\n            T.ErrorsToday AS MessageStatistic_ErrorsToday, \r\n            T.FilteredToday AS MessageStatistic_FilteredToday, \r\n            T.TodayDayOfYear AS MessageStatistic_TodayDayOfYear, \r\n            T.MeasurementDateTime AS MessageStatistic_MeasurementDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.MessageStatistic AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView10()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing QueueConfiguration\r\n        [ELDETOR_DefaultModel.Store.QueueConfiguration](T1.QueueConfiguration_Name, T1.QueueConfiguration_UserInt, T1.QueueConfiguration_ConfigurationBytes, T1.QueueConfiguration_Rowversion, T1.QueueConfiguration_CreatedDateTime, T1.QueueConfiguration_ModifiedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.Name AS QueueConfiguration_Name, \r\n            T.UserInt AS QueueConfiguration_UserInt, \r\n            T.ConfigurationBytes AS QueueConfiguration_ConfigurationBytes, \r\n            T.Rowversion AS QueueConfiguration_Rowversion, \r\n            T.CreatedDateTime AS QueueConfiguration_CreatedDateTime, \r\n            T.ModifiedDateTime AS QueueConfiguration_ModifiedDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.QueueConfigurations AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView11()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing QueueConfigurations\r\n        [Alrora.Queue.QueueConfiguration](T1.QueueConfiguration_Name, T1.QueueConfiguration_UserInt, T1.QueueConfiguration_ConfigurationBytes, T1.QueueConfiguration_Rowversion, T1.QueueConfiguration_CreatedDateTime, T1.QueueConfiguration_ModifiedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.Name AS QueueConfiguration_Name, \r\n            T.UserInt AS QueueConfiguration_UserInt, \r\n            T.ConfigurationBytes AS QueueConfiguration_ConfigurationBytes, \r\n            T.Rowversion AS QueueConfiguration_Rowversion, \r\n            T.CreatedDateTime AS QueueConfiguration_CreatedDateTime, \r\n            T.ModifiedDateTime AS QueueConfiguration_ModifiedDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.QueueConfiguration AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView12()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing ProcessingHistory\r\n        [ELDETOR_DefaultModel.Store.ProcessingHistory](T1.ProcessingHistory_ProcessingHistoryId, T1.ProcessingHistory_MessageId, T1.ProcessingHistory_DataStorageFormat, T1.ProcessingHistory_MessageSize, T1.ProcessingHistory_MessageDataBytes, T1.ProcessingHistory_ProcessingTime, T1.ProcessingHistory_CreatedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.ProcessingHistoryId AS ProcessingHistory_ProcessingHistoryId, \r\n            T.MessageId AS ProcessingHistory_MessageId, \r\n            T.DataStorageFormat AS ProcessingHistory_DataStorageFormat, \r\n            T.MessageSize AS ProcessingHistory_MessageSize, \r\n            T.MessageDataBytes AS ProcessingHistory_MessageDataBytes, \r\n            T.ProcessingTime AS ProcessingHistory_ProcessingTime, \r\n            T.CreatedDateTime AS ProcessingHistory_CreatedDateTime, \r\n            True AS _from0\r\n        FROM QueueContext.ProcessingHistories AS T\r\n    ) AS T1");
        }

        private static DbMappingView GetView13()
        {
            return new DbMappingView("\r\n    SELECT VALUE -- Constructing ProcessingHistories\r\n        [Alrora.Queue.ProcessingHistory](T1.ProcessingHistory_ProcessingHistoryId, T1.ProcessingHistory_MessageId, T1.ProcessingHistory_DataStorageFormat, T1.ProcessingHistory_MessageSize, T1.ProcessingHistory_MessageDataBytes, T1.ProcessingHistory_ProcessingTime, T1.ProcessingHistory_CreatedDateTime)\r\n    FROM (\r\n        SELECT \r\n            T.ProcessingHistoryId AS ProcessingHistory_ProcessingHistoryId, \r\n            T.MessageId AS ProcessingHistory_MessageId, \r\n            T.DataStorageFormat AS ProcessingHistory_DataStorageFormat, \r\n            T.MessageSize AS ProcessingHistory_MessageSize, \r\n            T.MessageDataBytes AS ProcessingHistory_MessageDataBytes, \r\n            T.ProcessingTime AS ProcessingHistory_ProcessingTime, \r\n            T.CreatedDateTime AS ProcessingHistory_CreatedDateTime, \r\n            True AS _from0\r\n        FROM ELDETOR_DefaultModelStoreContainer.ProcessingHistory AS T\r\n    ) AS T1");
        }
    }
}

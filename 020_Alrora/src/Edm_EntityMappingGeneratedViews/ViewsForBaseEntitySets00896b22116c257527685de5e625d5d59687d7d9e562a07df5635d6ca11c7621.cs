namespace Edm_EntityMappingGeneratedViews
{
    using System.Data.Entity;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Infrastructure.MappingViews;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Entity Framework Power Tools", "0.9.0.0")]
    internal sealed class ViewsForBaseEntitySets00896b22116c257527685de5e625d5d59687d7d9e562a07df5635d6ca11c7621 : DbMappingViewCache
    {
        public override string MappingHashValue
        {
            get { return "00896b22116c257527685de5e625d5d59687d7d9e562a07df5635d6ca11c7621"; }
        }
    
        public override DbMappingView GetView(EntitySetBase extent)
        {
            if (extent == null)
            {
                throw new System.ArgumentNullException("extent");
            }
        
            string extentName = extent.EntityContainer.Name + "." + extent.Name;
        
            if (extentName == "ELDETOR_DefaultModelStoreContainer.ExternalDevice")
            {
                return GetView0();
            }
            if (extentName == "ELDETOR_DefaultModelStoreContainer.MessageData")
            {
                return GetView1();
            }
            if (extentName == "ELDETOR_DefaultModelStoreContainer.MessageStatisticHistory")
            {
                return GetView2();
            }
            if (extentName == "ELDETOR_DefaultModelStoreContainer.Message")
            {
                return GetView3();
            }
            if (extentName == "ELDETOR_DefaultModelStoreContainer.MessageStatistic")
            {
                return GetView4();
            }
            if (extentName == "QueueContext.ExternalDevices")
            {
                return GetView5();
            }
            if (extentName == "QueueContext.MessageDatas")
            {
                return GetView6();
            }
            if (extentName == "QueueContext.MessageStatisticHistories")
            {
                return GetView7();
            }
            if (extentName == "QueueContext.Messages")
            {
                return GetView8();
            }
            if (extentName == "QueueContext.MessageStatistics")
            {
                return GetView9();
            }
            if (extentName == "ELDETOR_DefaultModelStoreContainer.QueueConfiguration")
            {
                return GetView10();
            }
            if (extentName == "QueueContext.QueueConfigurations")
            {
                return GetView11();
            }
            if (extentName == "ELDETOR_DefaultModelStoreContainer.ProcessingHistory")
            {
                return GetView12();
            }
            if (extentName == "QueueContext.ProcessingHistories")
            {
                return GetView13();
            }
            return null;
        }
    
        private static DbMappingView GetView0()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing ExternalDevice
        [ELDETOR_DefaultModel.Store.ExternalDevice](T1.ExternalDevice_ExternalDeviceId, T1.ExternalDevice_DeviceKey, T1.ExternalDevice_ChannelKey, T1.ExternalDevice_MessageRetentionInDays, T1.ExternalDevice_IsDeleted, T1.ExternalDevice_CreatedDateTime, T1.ExternalDevice_ModifiedDateTime)
    FROM (
        SELECT 
            T.ExternalDeviceId AS ExternalDevice_ExternalDeviceId, 
            T.DeviceKey AS ExternalDevice_DeviceKey, 
            T.ChannelKey AS ExternalDevice_ChannelKey, 
            T.MessageRetentionInDays AS ExternalDevice_MessageRetentionInDays, 
            T.IsDeleted AS ExternalDevice_IsDeleted, 
            T.CreatedDateTime AS ExternalDevice_CreatedDateTime, 
            T.ModifiedDateTime AS ExternalDevice_ModifiedDateTime, 
            True AS _from0
        FROM QueueContext.ExternalDevices AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView1()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing MessageData
        [ELDETOR_DefaultModel.Store.MessageData](T1.MessageData_MessageDataId, T1.MessageData_PluginClassName, T1.MessageData_DataStorageFormat, T1.MessageData_MessageDataBytes, T1.MessageData_CreatedDateTime)
    FROM (
        SELECT 
            T.MessageDataId AS MessageData_MessageDataId, 
            T.PluginClassName AS MessageData_PluginClassName, 
            T.DataStorageFormat AS MessageData_DataStorageFormat, 
            T.MessageDataBytes AS MessageData_MessageDataBytes, 
            T.CreatedDateTime AS MessageData_CreatedDateTime, 
            True AS _from0
        FROM QueueContext.MessageDatas AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView2()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing MessageStatisticHistory
        [ELDETOR_DefaultModel.Store.MessageStatisticHistory](T1.MessageStatisticHistory_MessageStatisticHistoryId, T1.MessageStatisticHistory_ExternalDeviceId, T1.MessageStatisticHistory_Queued, T1.MessageStatisticHistory_Processed, T1.MessageStatisticHistory_Errors, T1.MessageStatisticHistory_Filtered, T1.MessageStatisticHistory_QueuedDeleted, T1.MessageStatisticHistory_ErrorsDeleted, T1.MessageStatisticHistory_FilteredDeleted, T1.MessageStatisticHistory_ProcessedDeleted, T1.MessageStatisticHistory_MeasurementDateTime)
    FROM (
        SELECT 
            T.MessageStatisticHistoryId AS MessageStatisticHistory_MessageStatisticHistoryId, 
            T.ExternalDeviceId AS MessageStatisticHistory_ExternalDeviceId, 
            T.Queued AS MessageStatisticHistory_Queued, 
            T.Processed AS MessageStatisticHistory_Processed, 
            T.Errors AS MessageStatisticHistory_Errors, 
            T.Filtered AS MessageStatisticHistory_Filtered, 
            T.QueuedDeleted AS MessageStatisticHistory_QueuedDeleted, 
            T.ErrorsDeleted AS MessageStatisticHistory_ErrorsDeleted, 
            T.FilteredDeleted AS MessageStatisticHistory_FilteredDeleted, 
            T.ProcessedDeleted AS MessageStatisticHistory_ProcessedDeleted, 
            T.MeasurementDateTime AS MessageStatisticHistory_MeasurementDateTime, 
            True AS _from0
        FROM QueueContext.MessageStatisticHistories AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView3()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Message
        [ELDETOR_DefaultModel.Store.Message](T1.Message_MessageId, T1.Message_ExternalDeviceId, T1.Message_MessageDataId, T1.Message_QueueTypeCode, T1.Message_CorrelationKey, T1.Message_HasProcessingHistory, T1.Message_SourceUri, T1.Message_MessageType, T1.Message_MessageIdentifier, T1.Message_MessageDateTime, T1.Message_PatientId, T1.Message_AccountNumber, T1.Message_ExamId, T1.Message_Keywords, T1.Message_MessageSize, T1.Message_AttachmentSize, T1.Message_CreatedDateTime, T1.Message_ModifiedDateTime, T1.Message_AttachmentDataBytes)
    FROM (
        SELECT 
            T.MessageId AS Message_MessageId, 
            T.ExternalDeviceId AS Message_ExternalDeviceId, 
            T.MessageDataId AS Message_MessageDataId, 
            T.QueueTypeCode AS Message_QueueTypeCode, 
            T.CorrelationKey AS Message_CorrelationKey, 
            T.HasProcessingHistory AS Message_HasProcessingHistory, 
            T.SourceUri AS Message_SourceUri, 
            T.MessageType AS Message_MessageType, 
            T.MessageIdentifier AS Message_MessageIdentifier, 
            T.MessageDateTime AS Message_MessageDateTime, 
            T.PatientId AS Message_PatientId, 
            T.AccountNumber AS Message_AccountNumber, 
            T.ExamId AS Message_ExamId, 
            T.Keywords AS Message_Keywords, 
            T.MessageSize AS Message_MessageSize, 
            T.AttachmentSize AS Message_AttachmentSize, 
            T.CreatedDateTime AS Message_CreatedDateTime, 
            T.ModifiedDateTime AS Message_ModifiedDateTime, 
            T.AttachmentDataBytes AS Message_AttachmentDataBytes, 
            True AS _from0
        FROM QueueContext.Messages AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView4()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing MessageStatistic
        [ELDETOR_DefaultModel.Store.MessageStatistic](T1.MessageStatistic_ExternalDeviceId, T1.MessageStatistic_Queued, T1.MessageStatistic_Processed, T1.MessageStatistic_Errors, T1.MessageStatistic_Filtered, T1.MessageStatistic_QueuedDeleted, T1.MessageStatistic_ProcessedDeleted, T1.MessageStatistic_ErrorsDeleted, T1.MessageStatistic_FilteredDeleted, T1.MessageStatistic_LastQueuedDateTime, T1.MessageStatistic_LastProcessedDateTime, T1.MessageStatistic_LastErrorDateTime, T1.MessageStatistic_QueuedToday, T1.MessageStatistic_ProcessedToday, T1.MessageStatistic_ErrorsToday, T1.MessageStatistic_FilteredToday, T1.MessageStatistic_TodayDayOfYear, T1.MessageStatistic_MeasurementDateTime)
    FROM (
        SELECT 
            T.ExternalDeviceId AS MessageStatistic_ExternalDeviceId, 
            T.Queued AS MessageStatistic_Queued, 
            T.Processed AS MessageStatistic_Processed, 
            T.Errors AS MessageStatistic_Errors, 
            T.Filtered AS MessageStatistic_Filtered, 
            T.QueuedDeleted AS MessageStatistic_QueuedDeleted, 
            T.ProcessedDeleted AS MessageStatistic_ProcessedDeleted, 
            T.ErrorsDeleted AS MessageStatistic_ErrorsDeleted, 
            T.FilteredDeleted AS MessageStatistic_FilteredDeleted, 
            T.LastQueuedDateTime AS MessageStatistic_LastQueuedDateTime, 
            T.LastProcessedDateTime AS MessageStatistic_LastProcessedDateTime, 
            T.LastErrorDateTime AS MessageStatistic_LastErrorDateTime, 
            T.QueuedToday AS MessageStatistic_QueuedToday, 
            T.ProcessedToday AS MessageStatistic_ProcessedToday, 
            T.ErrorsToday AS MessageStatistic_ErrorsToday, 
            T.FilteredToday AS MessageStatistic_FilteredToday, 
            T.TodayDayOfYear AS MessageStatistic_TodayDayOfYear, 
            T.MeasurementDateTime AS MessageStatistic_MeasurementDateTime, 
            True AS _from0
        FROM QueueContext.MessageStatistics AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView5()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing ExternalDevices
        [Alrora.Queue.ExternalDevice](T1.ExternalDevice_ExternalDeviceId, T1.ExternalDevice_DeviceKey, T1.ExternalDevice_ChannelKey, T1.ExternalDevice_MessageRetentionInDays, T1.ExternalDevice_IsDeleted, T1.ExternalDevice_CreatedDateTime, T1.ExternalDevice_ModifiedDateTime)
    FROM (
        SELECT 
            T.ExternalDeviceId AS ExternalDevice_ExternalDeviceId, 
            T.DeviceKey AS ExternalDevice_DeviceKey, 
            T.ChannelKey AS ExternalDevice_ChannelKey, 
            T.MessageRetentionInDays AS ExternalDevice_MessageRetentionInDays, 
            T.IsDeleted AS ExternalDevice_IsDeleted, 
            T.CreatedDateTime AS ExternalDevice_CreatedDateTime, 
            T.ModifiedDateTime AS ExternalDevice_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.ExternalDevice AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView6()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing MessageDatas
        [Alrora.Queue.MessageData](T1.MessageData_MessageDataId, T1.MessageData_PluginClassName, T1.MessageData_DataStorageFormat, T1.MessageData_MessageDataBytes, T1.MessageData_CreatedDateTime)
    FROM (
        SELECT 
            T.MessageDataId AS MessageData_MessageDataId, 
            T.PluginClassName AS MessageData_PluginClassName, 
            T.DataStorageFormat AS MessageData_DataStorageFormat, 
            T.MessageDataBytes AS MessageData_MessageDataBytes, 
            T.CreatedDateTime AS MessageData_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.MessageData AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView7()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing MessageStatisticHistories
        [Alrora.Queue.MessageStatisticHistory](T1.MessageStatisticHistory_MessageStatisticHistoryId, T1.MessageStatisticHistory_ExternalDeviceId, T1.MessageStatisticHistory_Queued, T1.MessageStatisticHistory_Processed, T1.MessageStatisticHistory_Errors, T1.MessageStatisticHistory_Filtered, T1.MessageStatisticHistory_QueuedDeleted, T1.MessageStatisticHistory_ErrorsDeleted, T1.MessageStatisticHistory_FilteredDeleted, T1.MessageStatisticHistory_ProcessedDeleted, T1.MessageStatisticHistory_MeasurementDateTime)
    FROM (
        SELECT 
            T.MessageStatisticHistoryId AS MessageStatisticHistory_MessageStatisticHistoryId, 
            T.ExternalDeviceId AS MessageStatisticHistory_ExternalDeviceId, 
            T.Queued AS MessageStatisticHistory_Queued, 
            T.Processed AS MessageStatisticHistory_Processed, 
            T.Errors AS MessageStatisticHistory_Errors, 
            T.Filtered AS MessageStatisticHistory_Filtered, 
            T.QueuedDeleted AS MessageStatisticHistory_QueuedDeleted, 
            T.ErrorsDeleted AS MessageStatisticHistory_ErrorsDeleted, 
            T.FilteredDeleted AS MessageStatisticHistory_FilteredDeleted, 
            T.ProcessedDeleted AS MessageStatisticHistory_ProcessedDeleted, 
            T.MeasurementDateTime AS MessageStatisticHistory_MeasurementDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.MessageStatisticHistory AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView8()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Messages
        [Alrora.Queue.Message](T1.Message_MessageId, T1.Message_ExternalDeviceId, T1.Message_MessageDataId, T1.Message_QueueTypeCode, T1.Message_CorrelationKey, T1.Message_HasProcessingHistory, T1.Message_SourceUri, T1.Message_MessageType, T1.Message_MessageIdentifier, T1.Message_MessageDateTime, T1.Message_PatientId, T1.Message_AccountNumber, T1.Message_ExamId, T1.Message_Keywords, T1.Message_MessageSize, T1.Message_AttachmentSize, T1.Message_AttachmentDataBytes, T1.Message_CreatedDateTime, T1.Message_ModifiedDateTime)
    FROM (
        SELECT 
            T.MessageId AS Message_MessageId, 
            T.ExternalDeviceId AS Message_ExternalDeviceId, 
            T.MessageDataId AS Message_MessageDataId, 
            T.QueueTypeCode AS Message_QueueTypeCode, 
            T.CorrelationKey AS Message_CorrelationKey, 
            T.HasProcessingHistory AS Message_HasProcessingHistory, 
            T.SourceUri AS Message_SourceUri, 
            T.MessageType AS Message_MessageType, 
            T.MessageIdentifier AS Message_MessageIdentifier, 
            T.MessageDateTime AS Message_MessageDateTime, 
            T.PatientId AS Message_PatientId, 
            T.AccountNumber AS Message_AccountNumber, 
            T.ExamId AS Message_ExamId, 
            T.Keywords AS Message_Keywords, 
            T.MessageSize AS Message_MessageSize, 
            T.AttachmentSize AS Message_AttachmentSize, 
            T.AttachmentDataBytes AS Message_AttachmentDataBytes, 
            T.CreatedDateTime AS Message_CreatedDateTime, 
            T.ModifiedDateTime AS Message_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.Message AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView9()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing MessageStatistics
        [Alrora.Queue.MessageStatistic](T1.MessageStatistic_ExternalDeviceId, T1.MessageStatistic_Queued, T1.MessageStatistic_Processed, T1.MessageStatistic_Errors, T1.MessageStatistic_Filtered, T1.MessageStatistic_QueuedDeleted, T1.MessageStatistic_ProcessedDeleted, T1.MessageStatistic_ErrorsDeleted, T1.MessageStatistic_FilteredDeleted, T1.MessageStatistic_LastQueuedDateTime, T1.MessageStatistic_LastProcessedDateTime, T1.MessageStatistic_LastErrorDateTime, T1.MessageStatistic_QueuedToday, T1.MessageStatistic_ProcessedToday, T1.MessageStatistic_ErrorsToday, T1.MessageStatistic_FilteredToday, T1.MessageStatistic_TodayDayOfYear, T1.MessageStatistic_MeasurementDateTime)
    FROM (
        SELECT 
            T.ExternalDeviceId AS MessageStatistic_ExternalDeviceId, 
            T.Queued AS MessageStatistic_Queued, 
            T.Processed AS MessageStatistic_Processed, 
            T.Errors AS MessageStatistic_Errors, 
            T.Filtered AS MessageStatistic_Filtered, 
            T.QueuedDeleted AS MessageStatistic_QueuedDeleted, 
            T.ProcessedDeleted AS MessageStatistic_ProcessedDeleted, 
            T.ErrorsDeleted AS MessageStatistic_ErrorsDeleted, 
            T.FilteredDeleted AS MessageStatistic_FilteredDeleted, 
            T.LastQueuedDateTime AS MessageStatistic_LastQueuedDateTime, 
            T.LastProcessedDateTime AS MessageStatistic_LastProcessedDateTime, 
            T.LastErrorDateTime AS MessageStatistic_LastErrorDateTime, 
            T.QueuedToday AS MessageStatistic_QueuedToday, 
            T.ProcessedToday AS MessageStatistic_ProcessedToday, 
            T.ErrorsToday AS MessageStatistic_ErrorsToday, 
            T.FilteredToday AS MessageStatistic_FilteredToday, 
            T.TodayDayOfYear AS MessageStatistic_TodayDayOfYear, 
            T.MeasurementDateTime AS MessageStatistic_MeasurementDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.MessageStatistic AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView10()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing QueueConfiguration
        [ELDETOR_DefaultModel.Store.QueueConfiguration](T1.QueueConfiguration_Name, T1.QueueConfiguration_UserInt, T1.QueueConfiguration_ConfigurationBytes, T1.QueueConfiguration_Rowversion, T1.QueueConfiguration_CreatedDateTime, T1.QueueConfiguration_ModifiedDateTime)
    FROM (
        SELECT 
            T.Name AS QueueConfiguration_Name, 
            T.UserInt AS QueueConfiguration_UserInt, 
            T.ConfigurationBytes AS QueueConfiguration_ConfigurationBytes, 
            T.Rowversion AS QueueConfiguration_Rowversion, 
            T.CreatedDateTime AS QueueConfiguration_CreatedDateTime, 
            T.ModifiedDateTime AS QueueConfiguration_ModifiedDateTime, 
            True AS _from0
        FROM QueueContext.QueueConfigurations AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView11()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing QueueConfigurations
        [Alrora.Queue.QueueConfiguration](T1.QueueConfiguration_Name, T1.QueueConfiguration_UserInt, T1.QueueConfiguration_ConfigurationBytes, T1.QueueConfiguration_Rowversion, T1.QueueConfiguration_CreatedDateTime, T1.QueueConfiguration_ModifiedDateTime)
    FROM (
        SELECT 
            T.Name AS QueueConfiguration_Name, 
            T.UserInt AS QueueConfiguration_UserInt, 
            T.ConfigurationBytes AS QueueConfiguration_ConfigurationBytes, 
            T.Rowversion AS QueueConfiguration_Rowversion, 
            T.CreatedDateTime AS QueueConfiguration_CreatedDateTime, 
            T.ModifiedDateTime AS QueueConfiguration_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.QueueConfiguration AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView12()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing ProcessingHistory
        [ELDETOR_DefaultModel.Store.ProcessingHistory](T1.ProcessingHistory_ProcessingHistoryId, T1.ProcessingHistory_MessageId, T1.ProcessingHistory_DataStorageFormat, T1.ProcessingHistory_MessageSize, T1.ProcessingHistory_MessageDataBytes, T1.ProcessingHistory_ProcessingTime, T1.ProcessingHistory_CreatedDateTime)
    FROM (
        SELECT 
            T.ProcessingHistoryId AS ProcessingHistory_ProcessingHistoryId, 
            T.MessageId AS ProcessingHistory_MessageId, 
            T.DataStorageFormat AS ProcessingHistory_DataStorageFormat, 
            T.MessageSize AS ProcessingHistory_MessageSize, 
            T.MessageDataBytes AS ProcessingHistory_MessageDataBytes, 
            T.ProcessingTime AS ProcessingHistory_ProcessingTime, 
            T.CreatedDateTime AS ProcessingHistory_CreatedDateTime, 
            True AS _from0
        FROM QueueContext.ProcessingHistories AS T
    ) AS T1");
        }
    
        private static DbMappingView GetView13()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing ProcessingHistories
        [Alrora.Queue.ProcessingHistory](T1.ProcessingHistory_ProcessingHistoryId, T1.ProcessingHistory_MessageId, T1.ProcessingHistory_DataStorageFormat, T1.ProcessingHistory_MessageSize, T1.ProcessingHistory_MessageDataBytes, T1.ProcessingHistory_ProcessingTime, T1.ProcessingHistory_CreatedDateTime)
    FROM (
        SELECT 
            T.ProcessingHistoryId AS ProcessingHistory_ProcessingHistoryId, 
            T.MessageId AS ProcessingHistory_MessageId, 
            T.DataStorageFormat AS ProcessingHistory_DataStorageFormat, 
            T.MessageSize AS ProcessingHistory_MessageSize, 
            T.MessageDataBytes AS ProcessingHistory_MessageDataBytes, 
            T.ProcessingTime AS ProcessingHistory_ProcessingTime, 
            T.CreatedDateTime AS ProcessingHistory_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_DefaultModelStoreContainer.ProcessingHistory AS T
    ) AS T1");
        }
    }
}

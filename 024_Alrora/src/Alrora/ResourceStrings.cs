using System.Globalization;
using System.Resources;

namespace Alrora
{
    /// <summary>
    /// The server's message texts (ResourceStrings.resx) and its hidden strings.
    /// </summary>
    internal static class ResourceStrings
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new ResourceManager("Alrora.ResourceStrings", typeof(ResourceStrings).Assembly));

        internal static CultureInfo Culture { get; set; }

        /// <summary>Hidden string number <paramref name="id"/>: stands in as the number itself.</summary>
        internal static string vh(int id) => id.ToString(CultureInfo.InvariantCulture);

        internal static string ChannelService_AddChannelGroup_Added_new_channel_group__0_ => ResourceManager.GetString("ChannelService_AddChannelGroup_Added_new_channel_group__0_", Culture);
        internal static string ChannelService_AddChannelsToChannelGroup_Added_channels_to_channel_group__0_ => ResourceManager.GetString("ChannelService_AddChannelsToChannelGroup_Added_channels_to_channel_group__0_", Culture);
        internal static string ChannelService_AddForwardingMessage_user___0____message____1_ => ResourceManager.GetString("ChannelService_AddForwardingMessage_user___0____message____1_", Culture);
        internal static string ChannelService_BulkChangeMessageStatus_message_movement_completed__0____Device_key____1___Change_from__2__to__3___Query_parameters__StartDate___4__EndDate___5__ => ResourceManager.GetString("ChannelService_BulkChangeMessageStatus_message_movement_completed__0____Device_key____1___Change_from__2__to__3___Query_parameters__StartDate___4__EndDate___5__", Culture);
        internal static string ChannelService_ChangeMessageStatus_Change_messages_for_device__0___1__to__2_ => ResourceManager.GetString("ChannelService_ChangeMessageStatus_Change_messages_for_device__0___1__to__2_", Culture);
        internal static string ChannelService_ChangePluginVisibility_Plugin____0____visibility_changed_to__1__ => ResourceManager.GetString("ChannelService_ChangePluginVisibility_Plugin____0____visibility_changed_to__1__", Culture);
        internal static string ChannelService_ClearEvents_Client_event_history_cleared_in__0__ms_with_criteria___1__ => ResourceManager.GetString("ChannelService_ClearEvents_Client_event_history_cleared_in__0__ms_with_criteria___1__", Culture);
        internal static string ChannelService_CopyQueueMessagesByMessageId_CopyQueueMessagesByMessageId___deviceKey___0____copy__1__messages_into_new_queue___deviceKey____2__ => ResourceManager.GetString("ChannelService_CopyQueueMessagesByMessageId_CopyQueueMessagesByMessageId___deviceKey___0____copy__1__messages_into_new_queue___deviceKey____2__", Culture);
        internal static string ChannelService_CopyQueueMessagesByQuery_copying_messages_completed__0__ => ResourceManager.GetString("ChannelService_CopyQueueMessagesByQuery_copying_messages_completed__0__", Culture);
        internal static string ChannelService_CreateOrAttachDatabase_Adding_or_updating_repository__0_____repository_key____1___with_elevated_credentials => ResourceManager.GetString("ChannelService_CreateOrAttachDatabase_Adding_or_updating_repository__0_____repository_key____1___with_elevated_credentials", Culture);
        internal static string ChannelService_DeleteApplicationServer_Application_server__0__removed_from_configuration => ResourceManager.GetString("ChannelService_DeleteApplicationServer_Application_server__0__removed_from_configuration", Culture);
        internal static string ChannelService_DeleteChannelGroup_Deleted_channel_group__0_ => ResourceManager.GetString("ChannelService_DeleteChannelGroup_Deleted_channel_group__0_", Culture);
        internal static string ChannelService_DeleteChannels_Channel__0__could_not_be_exported_with_the_following_exception_message___1_ => ResourceManager.GetString("ChannelService_DeleteChannels_Channel__0__could_not_be_exported_with_the_following_exception_message___1_", Culture);
        internal static string ChannelService_DeleteChannels_Channel__0__exported_to___1_ => ResourceManager.GetString("ChannelService_DeleteChannels_Channel__0__exported_to___1_", Culture);
        internal static string ChannelService_DeletePlugin_Plugin_deleted___0__ => ResourceManager.GetString("ChannelService_DeletePlugin_Plugin_deleted___0__", Culture);
        internal static string ChannelService_ExecuteNonQuerySQL_Query_completed__0____milliseconds__Query______1__ => ResourceManager.GetString("ChannelService_ExecuteNonQuerySQL_Query_completed__0____milliseconds__Query______1__", Culture);
        internal static string ChannelService_ExecuteQuerySQL_Query_completed__0____milliseconds__Query______1__ => ResourceManager.GetString("ChannelService_ExecuteQuerySQL_Query_completed__0____milliseconds__Query______1__", Culture);
        internal static string ChannelService_GetBugReportData_Generated_bug_report_for_user__0__on__1_ => ResourceManager.GetString("ChannelService_GetBugReportData_Generated_bug_report_for_user__0__on__1_", Culture);
        internal static string ChannelService_GetBugReportData_Serving_bug_report__0__bytes => ResourceManager.GetString("ChannelService_GetBugReportData_Serving_bug_report__0__bytes", Culture);
        internal static string ChannelService_GetConnectionString_System_Data_SqlClient => ResourceManager.GetString("ChannelService_GetConnectionString_System_Data_SqlClient", Culture);
        internal static string ChannelService_GetRepositoryDefaultMessageRetentionInDays_Unabled_to_locate_repository_0_ => ResourceManager.GetString("ChannelService_GetRepositoryDefaultMessageRetentionInDays_Unabled_to_locate_repository_0_", Culture);
        internal static string ChannelService_GetmessageDetail_messageId___0___PatientId___1___ => ResourceManager.GetString("ChannelService_GetmessageDetail_messageId___0___PatientId___1___", Culture);
        internal static string ChannelService_ImportPlugins_Completed => ResourceManager.GetString("ChannelService_ImportPlugins_Completed", Culture);
        internal static string ChannelService_InvokeDeviceMethod_response__0_ => ResourceManager.GetString("ChannelService_InvokeDeviceMethod_response__0_", Culture);
        internal static string ChannelService_LogClientEvents_log_event_by_client__user______0__Remote_IP_____1____Event_message______2_ => ResourceManager.GetString("ChannelService_LogClientEvents_log_event_by_client__user______0__Remote_IP_____1____Event_message______2_", Culture);
        internal static string ChannelService_PurgeChangeTrackingHistory_Removing_change_tracking_history_complete => ResourceManager.GetString("ChannelService_PurgeChangeTrackingHistory_Removing_change_tracking_history_complete", Culture);
        internal static string ChannelService_PurgeMessageList__0___messages_purged_From_queue__1__ => ResourceManager.GetString("ChannelService_PurgeMessageList__0___messages_purged_From_queue__1__", Culture);
        internal static string ChannelService_PurgeMessages_Message_removal_completed__0____deviceKey___1___Status___2___Age__older_than_X_days______3__ => ResourceManager.GetString("ChannelService_PurgeMessages_Message_removal_completed__0____deviceKey___1___Status___2___Age__older_than_X_days______3__", Culture);
        internal static string ChannelService_QueryMessages_User__0__query__1__ms => ResourceManager.GetString("ChannelService_QueryMessages_User__0__query__1__ms", Culture);
        internal static string ChannelService_QueryMessages_movement_completed__0__ => ResourceManager.GetString("ChannelService_QueryMessages_movement_completed__0__", Culture);
        internal static string ChannelService_QueueMessage_QueueMessage___deviceKey___0___ExternalMessageId__ => ResourceManager.GetString("ChannelService_QueueMessage_QueueMessage___deviceKey___0___ExternalMessageId__", Culture);
        internal static string ChannelService_Register_Unexpected_request_type => ResourceManager.GetString("ChannelService_Register_Unexpected_request_type", Culture);
        internal static string ChannelService_RestartExecutionGroup_Restarted_execution_group__0__successfully => ResourceManager.GetString("ChannelService_RestartExecutionGroup_Restarted_execution_group__0__successfully", Culture);
        internal static string ChannelService_RunDatabaseOperation_Another_database_operation_is_already_in_progress => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Another_database_operation_is_already_in_progress", Culture);
        internal static string ChannelService_RunDatabaseOperation_Could_not_retrieve_enterprise_settings => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Could_not_retrieve_enterprise_settings", Culture);
        internal static string ChannelService_RunDatabaseOperation_Database_maintenance_job__0___1__Security_context___2__ => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Database_maintenance_job__0___1__Security_context___2__", Culture);
        internal static string ChannelService_RunDatabaseOperation_Database_maintenance_job_completed_with_the_following_output__0__________1_ => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Database_maintenance_job_completed_with_the_following_output__0__________1_", Culture);
        internal static string ChannelService_RunDatabaseOperation_Database_maintenance_job_returned_with_error____0____1_ => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Database_maintenance_job_returned_with_error____0____1_", Culture);
        internal static string ChannelService_RunDatabaseOperation_Failed => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Failed", Culture);
        internal static string ChannelService_RunDatabaseOperation_Job_resulted_in_the_folloiwing_error___0____Exception_message______1_ => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Job_resulted_in_the_folloiwing_error___0____Exception_message______1_", Culture);
        internal static string ChannelService_RunDatabaseOperation_Successful => ResourceManager.GetString("ChannelService_RunDatabaseOperation_Successful", Culture);
        internal static string ChannelService_SaveChannel_Canceled_due_to_existing => ResourceManager.GetString("ChannelService_SaveChannel_Canceled_due_to_existing", Culture);
        internal static string ChannelService_SaveChannel_Error_refreshing_repository => ResourceManager.GetString("ChannelService_SaveChannel_Error_refreshing_repository", Culture);
        internal static string ChannelService_SaveChannel_Was_null_after_adding_updating__channelKey_0_ => ResourceManager.GetString("ChannelService_SaveChannel_Was_null_after_adding_updating__channelKey_0_", Culture);
        internal static string ChannelService_SaveChannel_completed_ => ResourceManager.GetString("ChannelService_SaveChannel_completed_", Culture);
        internal static string ChannelService_SaveConfiguration_Cannot_write_configuration_without_configurationKey => ResourceManager.GetString("ChannelService_SaveConfiguration_Cannot_write_configuration_without_configurationKey", Culture);
        internal static string ChannelService_SendEmail_Alrora_Bug_Report_ => ResourceManager.GetString("ChannelService_SendEmail_Alrora_Bug_Report_", Culture);
        internal static string ChannelService_SendFile_File_already_exists_on_disk___0__ => ResourceManager.GetString("ChannelService_SendFile_File_already_exists_on_disk___0__", Culture);
        internal static string ChannelService_SetActiveApplicationServer_Forcing_new_master_application_server_to_be__0__ => ResourceManager.GetString("ChannelService_SetActiveApplicationServer_Forcing_new_master_application_server_to_be__0__", Culture);
        internal static string ChannelService_StartStopChannels_StartStopChannels_completed__0__ => ResourceManager.GetString("ChannelService_StartStopChannels_StartStopChannels_completed__0__", Culture);
        internal static string ChannelService_TestDatabaseConnection_Could_not_find_an_ADO_NET_provider_called__0_ => ResourceManager.GetString("ChannelService_TestDatabaseConnection_Could_not_find_an_ADO_NET_provider_called__0_", Culture);
        internal static string ChannelService_UpdateDeviceMessageRetentionInDays_Device_key___0____was_not_found_in_repository__1__ => ResourceManager.GetString("ChannelService_UpdateDeviceMessageRetentionInDays_Device_key___0____was_not_found_in_repository__1__", Culture);
        internal static string ChannelService_UpdateDeviceMessageRetentionInDays_Repository_for_device___0___not_found => ResourceManager.GetString("ChannelService_UpdateDeviceMessageRetentionInDays_Repository_for_device___0___not_found", Culture);
        internal static string ChannelService_UpdateDeviceMessageRetentionInDays_The_value__0__is_not_valid_for_updating_the_message_retention_in_days => ResourceManager.GetString("ChannelService_UpdateDeviceMessageRetentionInDays_The_value__0__is_not_valid_for_updating_the_message_retention_in_days", Culture);
        internal static string ChannelService_UpdateDeviceMessageRetentionInDays_Updated_message_retention_in_days_for__0__to__1_ => ResourceManager.GetString("ChannelService_UpdateDeviceMessageRetentionInDays_Updated_message_retention_in_days_for__0__to__1_", Culture);
        internal static string ChannelService_UpdateDevice_Starting_deviceKey__0_ => ResourceManager.GetString("ChannelService_UpdateDevice_Starting_deviceKey__0_", Culture);
        internal static string ChannelService_UpdateDevice_Stopping_deviceKey__0_ => ResourceManager.GetString("ChannelService_UpdateDevice_Stopping_deviceKey__0_", Culture);
        internal static string ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_The_value__0__is_not_valid_for_updating_the_message_retention_in_days => ResourceManager.GetString("ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_The_value__0__is_not_valid_for_updating_the_message_retention_in_days", Culture);
        internal static string ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_Updated_default_message_retention_in_days_for__0__to__1_ => ResourceManager.GetString("ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_Updated_default_message_retention_in_days_for__0__to__1_", Culture);
        internal static string ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_numberOfDays => ResourceManager.GetString("ChannelService_UpdateRepositoryDefaultMessageRetentionInDays_numberOfDays", Culture);
    }
}

namespace Edm_EntityMappingGeneratedViews
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.MappingViews;

    [GeneratedCode("Entity Framework Power Tools", "0.9.0.0")]
    internal sealed class ViewsForBaseEntitySets4a794f45a21a5dcb1e688a116d0e613878026a2c308aa83e2627a5422cb982f4 : DbMappingViewCache
    {
        public override string MappingHashValue
        {
            get { return "4a794f45a21a5dcb1e688a116d0e613878026a2c308aa83e2627a5422cb982f4"; }
        }

        public override DbMappingView GetView(global::System.Data.Entity.Core.Metadata.Edm.EntitySetBase extent)
        {
            if (extent == null)
            {
                throw new global::System.ArgumentNullException("extent");
            }
    
            string extentName = extent.EntityContainer.Name + "." + extent.Name;
    
            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.Alert")
            {
                return GetView0();
            }

            if (extentName == "AdvancedServiceContext.Alerts")
            {
                return GetView1();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.Channel")
            {
                return GetView2();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.ChannelConfiguration")
            {
                return GetView3();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.Contact")
            {
                return GetView4();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.Hub")
            {
                return GetView5();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.Note")
            {
                return GetView6();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.RemoteAgent")
            {
                return GetView7();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.Route")
            {
                return GetView8();
            }

            if (extentName == "AdvancedServiceContext.Channels")
            {
                return GetView9();
            }

            if (extentName == "AdvancedServiceContext.ChannelConfigurations")
            {
                return GetView10();
            }

            if (extentName == "AdvancedServiceContext.Contacts")
            {
                return GetView11();
            }

            if (extentName == "AdvancedServiceContext.Hubs")
            {
                return GetView12();
            }

            if (extentName == "AdvancedServiceContext.Notes")
            {
                return GetView13();
            }

            if (extentName == "AdvancedServiceContext.RemoteAgents")
            {
                return GetView14();
            }

            if (extentName == "AdvancedServiceContext.Routes")
            {
                return GetView15();
            }

            if (extentName == "ELDETOR_AdvancedServicesModelStoreContainer.SoftwareVersion")
            {
                return GetView16();
            }

            if (extentName == "AdvancedServiceContext.SoftwareVersions")
            {
                return GetView17();
            }

            return null;
        }

        // Store commands view for Alert
        private static DbMappingView GetView0()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Alert
        [ELDETOR_AdvancedServicesModel.Store.Alert](T1.Alert_AlertId, T1.Alert_RemoteAgentKey, T1.Alert_ChannelKey, T1.Alert_DeviceKey, T1.Alert_EventSeverity, T1.Alert_EventId, T1.Alert_AlertText, T1.Alert_EventDateTime, T1.Alert_CreatedDateTime)
    FROM (
        SELECT 
            T.AlertId AS Alert_AlertId, 
            T.RemoteAgentKey AS Alert_RemoteAgentKey, 
            T.ChannelKey AS Alert_ChannelKey, 
            T.DeviceKey AS Alert_DeviceKey, 
            T.EventSeverity AS Alert_EventSeverity, 
            T.EventId AS Alert_EventId, 
            T.AlertText AS Alert_AlertText, 
            T.EventDateTime AS Alert_EventDateTime, 
            T.CreatedDateTime AS Alert_CreatedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Alerts AS T
    ) AS T1");
        }

        // Query and Store commands view for Alerts
        private static DbMappingView GetView1()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Alerts
        [Alrora.Integrator.Alert](T1.Alert_AlertId, T1.Alert_RemoteAgentKey, T1.Alert_ChannelKey, T1.Alert_DeviceKey, T1.Alert_EventSeverity, T1.Alert_EventId, T1.Alert_AlertText, T1.Alert_EventDateTime, T1.Alert_CreatedDateTime)
    FROM (
        SELECT 
            T.AlertId AS Alert_AlertId, 
            T.RemoteAgentKey AS Alert_RemoteAgentKey, 
            T.ChannelKey AS Alert_ChannelKey, 
            T.DeviceKey AS Alert_DeviceKey, 
            T.EventSeverity AS Alert_EventSeverity, 
            T.EventId AS Alert_EventId, 
            T.AlertText AS Alert_AlertText, 
            T.EventDateTime AS Alert_EventDateTime, 
            T.CreatedDateTime AS Alert_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Alert AS T
    ) AS T1");
        }

        // Store commands view for Channel
        private static DbMappingView GetView2()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Channel
        [ELDETOR_AdvancedServicesModel.Store.Channel](T1.Channel_ChannelKey, T1.Channel_RemoteAgentKey, T1.Channel_ChannelName, T1.Channel_ActiveChannelConfigurationKey, T1.Channel_ConfigurationKeyAtRemoteAgent, T1.Channel_IsProduction, T1.Channel_RequestedStateTypeCode, T1.Channel_ActualStateTypeCode, T1.Channel_Queued, T1.Channel_Processed, T1.Channel_Errored, T1.Channel_AlertCount, T1.Channel_LastQueuedDateTime, T1.Channel_LastProcessedDateTime, T1.Channel_LastErroredDateTime, T1.Channel_LastAlertDateTime, T1.Channel_IsDeleted, T1.Channel_Rowversion, T1.Channel_ConfigurationModifiedDateTime, T1.Channel_CreatedDateTime, T1.Channel_ModifiedDateTime)
    FROM (
        SELECT 
            T.ChannelKey AS Channel_ChannelKey, 
            T.RemoteAgentKey AS Channel_RemoteAgentKey, 
            T.ChannelName AS Channel_ChannelName, 
            T.ActiveChannelConfigurationKey AS Channel_ActiveChannelConfigurationKey, 
            T.ConfigurationKeyAtRemoteAgent AS Channel_ConfigurationKeyAtRemoteAgent, 
            T.IsProduction AS Channel_IsProduction, 
            T.RequestedStateTypeCode AS Channel_RequestedStateTypeCode, 
            T.ActualStateTypeCode AS Channel_ActualStateTypeCode, 
            T.Queued AS Channel_Queued, 
            T.Processed AS Channel_Processed, 
            T.Errored AS Channel_Errored, 
            T.AlertCount AS Channel_AlertCount, 
            T.LastQueuedDateTime AS Channel_LastQueuedDateTime, 
            T.LastProcessedDateTime AS Channel_LastProcessedDateTime, 
            T.LastErroredDateTime AS Channel_LastErroredDateTime, 
            T.LastAlertDateTime AS Channel_LastAlertDateTime, 
            T.IsDeleted AS Channel_IsDeleted, 
            T.Rowversion AS Channel_Rowversion, 
            T.ConfigurationModifiedDateTime AS Channel_ConfigurationModifiedDateTime, 
            T.CreatedDateTime AS Channel_CreatedDateTime, 
            T.ModifiedDateTime AS Channel_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Channels AS T
    ) AS T1");
        }

        // Query and Store commands view for Channels
        private static DbMappingView GetView9()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Channels
        [Alrora.Integrator.Channel](T1.Channel_ChannelKey, T1.Channel_RemoteAgentKey, T1.Channel_ChannelName, T1.Channel_ActiveChannelConfigurationKey, T1.Channel_ConfigurationKeyAtRemoteAgent, T1.Channel_IsProduction, T1.Channel_RequestedStateTypeCode, T1.Channel_ActualStateTypeCode, T1.Channel_Queued, T1.Channel_Processed, T1.Channel_Errored, T1.Channel_AlertCount, T1.Channel_LastQueuedDateTime, T1.Channel_LastProcessedDateTime, T1.Channel_LastErroredDateTime, T1.Channel_LastAlertDateTime, T1.Channel_IsDeleted, T1.Channel_Rowversion, T1.Channel_ConfigurationModifiedDateTime, T1.Channel_CreatedDateTime, T1.Channel_ModifiedDateTime)
    FROM (
        SELECT 
            T.ChannelKey AS Channel_ChannelKey, 
            T.RemoteAgentKey AS Channel_RemoteAgentKey, 
            T.ChannelName AS Channel_ChannelName, 
            T.ActiveChannelConfigurationKey AS Channel_ActiveChannelConfigurationKey, 
            T.ConfigurationKeyAtRemoteAgent AS Channel_ConfigurationKeyAtRemoteAgent, 
            T.IsProduction AS Channel_IsProduction, 
            T.RequestedStateTypeCode AS Channel_RequestedStateTypeCode, 
            T.ActualStateTypeCode AS Channel_ActualStateTypeCode, 
            T.Queued AS Channel_Queued, 
            T.Processed AS Channel_Processed, 
            T.Errored AS Channel_Errored, 
            T.AlertCount AS Channel_AlertCount, 
            T.LastQueuedDateTime AS Channel_LastQueuedDateTime, 
            T.LastProcessedDateTime AS Channel_LastProcessedDateTime, 
            T.LastErroredDateTime AS Channel_LastErroredDateTime, 
            T.LastAlertDateTime AS Channel_LastAlertDateTime, 
            T.IsDeleted AS Channel_IsDeleted, 
            T.Rowversion AS Channel_Rowversion, 
            T.ConfigurationModifiedDateTime AS Channel_ConfigurationModifiedDateTime, 
            T.CreatedDateTime AS Channel_CreatedDateTime, 
            T.ModifiedDateTime AS Channel_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Channel AS T
    ) AS T1");
        }

        // Store commands view for ChannelConfiguration
        private static DbMappingView GetView3()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing ChannelConfiguration
        [ELDETOR_AdvancedServicesModel.Store.ChannelConfiguration](T1.ChannelConfiguration_ChannelConfigurationKey, T1.ChannelConfiguration_ChannelKey, T1.ChannelConfiguration_ChannelBytes, T1.ChannelConfiguration_Description, T1.ChannelConfiguration_IsDeleted, T1.ChannelConfiguration_ExportedModifiedDateTime, T1.ChannelConfiguration_CreatedByUser, T1.ChannelConfiguration_CreatedDateTime)
    FROM (
        SELECT 
            T.ChannelConfigurationKey AS ChannelConfiguration_ChannelConfigurationKey, 
            T.ChannelKey AS ChannelConfiguration_ChannelKey, 
            T.ChannelBytes AS ChannelConfiguration_ChannelBytes, 
            T.Description AS ChannelConfiguration_Description, 
            T.IsDeleted AS ChannelConfiguration_IsDeleted, 
            T.ExportedModifiedDateTime AS ChannelConfiguration_ExportedModifiedDateTime, 
            T.CreatedByUser AS ChannelConfiguration_CreatedByUser, 
            T.CreatedDateTime AS ChannelConfiguration_CreatedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.ChannelConfigurations AS T
    ) AS T1");
        }

        // Query and Store commands view for ChannelConfigurations
        private static DbMappingView GetView10()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing ChannelConfigurations
        [Alrora.Integrator.ChannelConfiguration](T1.ChannelConfiguration_ChannelConfigurationKey, T1.ChannelConfiguration_ChannelKey, T1.ChannelConfiguration_ChannelBytes, T1.ChannelConfiguration_Description, T1.ChannelConfiguration_IsDeleted, T1.ChannelConfiguration_ExportedModifiedDateTime, T1.ChannelConfiguration_CreatedByUser, T1.ChannelConfiguration_CreatedDateTime)
    FROM (
        SELECT 
            T.ChannelConfigurationKey AS ChannelConfiguration_ChannelConfigurationKey, 
            T.ChannelKey AS ChannelConfiguration_ChannelKey, 
            T.ChannelBytes AS ChannelConfiguration_ChannelBytes, 
            T.Description AS ChannelConfiguration_Description, 
            T.IsDeleted AS ChannelConfiguration_IsDeleted, 
            T.ExportedModifiedDateTime AS ChannelConfiguration_ExportedModifiedDateTime, 
            T.CreatedByUser AS ChannelConfiguration_CreatedByUser, 
            T.CreatedDateTime AS ChannelConfiguration_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.ChannelConfiguration AS T
    ) AS T1");
        }

        // Store commands view for Contact
        private static DbMappingView GetView4()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Contact
        [ELDETOR_AdvancedServicesModel.Store.Contact](T1.Contact_ContactKey, T1.Contact_RemoteAgentKey, T1.Contact_IsPrimaryContact, T1.Contact_FirstName, T1.Contact_LastName, T1.Contact_EmailAddress, T1.Contact_Note, T1.Contact_CreatedDateTime, T1.Contact_ModifiedDateTime)
    FROM (
        SELECT 
            T.ContactKey AS Contact_ContactKey, 
            T.RemoteAgentKey AS Contact_RemoteAgentKey, 
            T.IsPrimaryContact AS Contact_IsPrimaryContact, 
            T.FirstName AS Contact_FirstName, 
            T.LastName AS Contact_LastName, 
            T.EmailAddress AS Contact_EmailAddress, 
            T.Note AS Contact_Note, 
            T.CreatedDateTime AS Contact_CreatedDateTime, 
            T.ModifiedDateTime AS Contact_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Contacts AS T
    ) AS T1");
        }

        // Query and Store commands view for Contacts
        private static DbMappingView GetView11()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Contacts
        [Alrora.Integrator.Contact](T1.Contact_ContactKey, T1.Contact_RemoteAgentKey, T1.Contact_IsPrimaryContact, T1.Contact_FirstName, T1.Contact_LastName, T1.Contact_EmailAddress, T1.Contact_Note, T1.Contact_CreatedDateTime, T1.Contact_ModifiedDateTime)
    FROM (
        SELECT 
            T.ContactKey AS Contact_ContactKey, 
            T.RemoteAgentKey AS Contact_RemoteAgentKey, 
            T.IsPrimaryContact AS Contact_IsPrimaryContact, 
            T.FirstName AS Contact_FirstName, 
            T.LastName AS Contact_LastName, 
            T.EmailAddress AS Contact_EmailAddress, 
            T.Note AS Contact_Note, 
            T.CreatedDateTime AS Contact_CreatedDateTime, 
            T.ModifiedDateTime AS Contact_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Contact AS T
    ) AS T1");
        }

        // Store commands view for Hub
        private static DbMappingView GetView5()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Hub
        [ELDETOR_AdvancedServicesModel.Store.Hub](T1.Hub_HubKey, T1.Hub_Hostname, T1.Hub_InternalUri, T1.Hub_ExternalUri, T1.Hub_HubSecurityType, T1.Hub_CertificateName, T1.Hub_CertificateIssuer, T1.Hub_CertificateExpiryDate, T1.Hub_CertificateKeyLength, T1.Hub_LastError, T1.Hub_CreatedDateTime, T1.Hub_ModifiedDateTime)
    FROM (
        SELECT 
            T.HubKey AS Hub_HubKey, 
            T.Hostname AS Hub_Hostname, 
            T.InternalUri AS Hub_InternalUri, 
            T.ExternalUri AS Hub_ExternalUri, 
            T.HubSecurityType AS Hub_HubSecurityType, 
            T.CertificateName AS Hub_CertificateName, 
            T.CertificateIssuer AS Hub_CertificateIssuer, 
            T.CertificateExpiryDate AS Hub_CertificateExpiryDate, 
            T.CertificateKeyLength AS Hub_CertificateKeyLength, 
            T.LastError AS Hub_LastError, 
            T.CreatedDateTime AS Hub_CreatedDateTime, 
            T.ModifiedDateTime AS Hub_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Hubs AS T
    ) AS T1");
        }

        // Query and Store commands view for Hubs
        private static DbMappingView GetView12()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Hubs
        [Alrora.Integrator.Hub](T1.Hub_HubKey, T1.Hub_Hostname, T1.Hub_InternalUri, T1.Hub_ExternalUri, T1.Hub_HubSecurityType, T1.Hub_CertificateName, T1.Hub_CertificateIssuer, T1.Hub_CertificateExpiryDate, T1.Hub_CertificateKeyLength, T1.Hub_LastError, T1.Hub_CreatedDateTime, T1.Hub_ModifiedDateTime)
    FROM (
        SELECT 
            T.HubKey AS Hub_HubKey, 
            T.Hostname AS Hub_Hostname, 
            T.InternalUri AS Hub_InternalUri, 
            T.ExternalUri AS Hub_ExternalUri, 
            T.HubSecurityType AS Hub_HubSecurityType, 
            T.CertificateName AS Hub_CertificateName, 
            T.CertificateIssuer AS Hub_CertificateIssuer, 
            T.CertificateExpiryDate AS Hub_CertificateExpiryDate, 
            T.CertificateKeyLength AS Hub_CertificateKeyLength, 
            T.LastError AS Hub_LastError, 
            T.CreatedDateTime AS Hub_CreatedDateTime, 
            T.ModifiedDateTime AS Hub_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Hub AS T
    ) AS T1");
        }

        // Store commands view for Note
        private static DbMappingView GetView6()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Note
        [ELDETOR_AdvancedServicesModel.Store.Note](T1.Note_NoteKey, T1.Note_RemoteAgentKey, T1.Note_Text, T1.Note_IsDeleted, T1.Note_CreatedBy, T1.Note_ModifiedBy, T1.Note_CreatedDateTime, T1.Note_ModifiedDateTime)
    FROM (
        SELECT 
            T.NoteKey AS Note_NoteKey, 
            T.RemoteAgentKey AS Note_RemoteAgentKey, 
            T.Text AS Note_Text, 
            T.IsDeleted AS Note_IsDeleted, 
            T.CreatedBy AS Note_CreatedBy, 
            T.ModifiedBy AS Note_ModifiedBy, 
            T.CreatedDateTime AS Note_CreatedDateTime, 
            T.ModifiedDateTime AS Note_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Notes AS T
    ) AS T1");
        }

        // Query and Store commands view for Notes
        private static DbMappingView GetView13()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Notes
        [Alrora.Integrator.Note](T1.Note_NoteKey, T1.Note_RemoteAgentKey, T1.Note_Text, T1.Note_IsDeleted, T1.Note_CreatedBy, T1.Note_ModifiedBy, T1.Note_CreatedDateTime, T1.Note_ModifiedDateTime)
    FROM (
        SELECT 
            T.NoteKey AS Note_NoteKey, 
            T.RemoteAgentKey AS Note_RemoteAgentKey, 
            T.Text AS Note_Text, 
            T.IsDeleted AS Note_IsDeleted, 
            T.CreatedBy AS Note_CreatedBy, 
            T.ModifiedBy AS Note_ModifiedBy, 
            T.CreatedDateTime AS Note_CreatedDateTime, 
            T.ModifiedDateTime AS Note_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Note AS T
    ) AS T1");
        }

        // Store commands view for RemoteAgent
        private static DbMappingView GetView7()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing RemoteAgent
        [ELDETOR_AdvancedServicesModel.Store.RemoteAgent](T1.RemoteAgent_RemoteAgentKey, T1.RemoteAgent_InstallationKey, T1.RemoteAgent_InstallationThumbprint, T1.RemoteAgent_HubKey, T1.RemoteAgent_IsAuthorized, T1.RemoteAgent_AuthorizedByUser, T1.RemoteAgent_AuthorizedDateTime, T1.RemoteAgent_SiteName, T1.RemoteAgent_Keywords, T1.RemoteAgent_IsProduction, T1.RemoteAgent_MachineName, T1.RemoteAgent_IPAddress, T1.RemoteAgent_City, T1.RemoteAgent_State, T1.RemoteAgent_Country, T1.RemoteAgent_SoftwareVersion, T1.RemoteAgent_Queued, T1.RemoteAgent_Processed, T1.RemoteAgent_Errored, T1.RemoteAgent_AlertCount, T1.RemoteAgent_ChannelCount, T1.RemoteAgent_ChannelRunningCount, T1.RemoteAgent_InvalidChannelStateCount, T1.RemoteAgent_LastQueuedDateTime, T1.RemoteAgent_LastProcessedDateTime, T1.RemoteAgent_LastErroredDateTime, T1.RemoteAgent_LastAlertDateTime, T1.RemoteAgent_LastConnectionDateTime, T1.RemoteAgent_LastHeartbeatDateTime, T1.RemoteAgent_RemoteDateTimeOffset, T1.RemoteAgent_LastStatsReceiveRateInBytesPerSecond, T1.RemoteAgent_NetworkRateInBytesPerSecond, T1.RemoteAgent_IsDeleted, T1.RemoteAgent_Rowversion, T1.RemoteAgent_CreatedByUser, T1.RemoteAgent_CreatedDateTime, T1.RemoteAgent_ModifiedDateTime)
    FROM (
        SELECT 
            T.RemoteAgentKey AS RemoteAgent_RemoteAgentKey, 
            T.InstallationKey AS RemoteAgent_InstallationKey, 
            T.InstallationThumbprint AS RemoteAgent_InstallationThumbprint, 
            T.HubKey AS RemoteAgent_HubKey, 
            T.IsAuthorized AS RemoteAgent_IsAuthorized, 
            T.AuthorizedByUser AS RemoteAgent_AuthorizedByUser, 
            T.AuthorizedDateTime AS RemoteAgent_AuthorizedDateTime, 
            T.SiteName AS RemoteAgent_SiteName, 
            T.Keywords AS RemoteAgent_Keywords, 
            T.IsProduction AS RemoteAgent_IsProduction, 
            T.MachineName AS RemoteAgent_MachineName, 
            T.IPAddress AS RemoteAgent_IPAddress, 
            T.City AS RemoteAgent_City, 
            T.State AS RemoteAgent_State, 
            T.Country AS RemoteAgent_Country, 
            T.SoftwareVersion AS RemoteAgent_SoftwareVersion, 
            T.Queued AS RemoteAgent_Queued, 
            T.Processed AS RemoteAgent_Processed, 
            T.Errored AS RemoteAgent_Errored, 
            T.AlertCount AS RemoteAgent_AlertCount, 
            T.ChannelCount AS RemoteAgent_ChannelCount, 
            T.ChannelRunningCount AS RemoteAgent_ChannelRunningCount, 
            T.InvalidChannelStateCount AS RemoteAgent_InvalidChannelStateCount, 
            T.LastQueuedDateTime AS RemoteAgent_LastQueuedDateTime, 
            T.LastProcessedDateTime AS RemoteAgent_LastProcessedDateTime, 
            T.LastErroredDateTime AS RemoteAgent_LastErroredDateTime, 
            T.LastAlertDateTime AS RemoteAgent_LastAlertDateTime, 
            T.LastConnectionDateTime AS RemoteAgent_LastConnectionDateTime, 
            T.LastHeartbeatDateTime AS RemoteAgent_LastHeartbeatDateTime, 
            T.RemoteDateTimeOffset AS RemoteAgent_RemoteDateTimeOffset, 
            T.LastStatsReceiveRateInBytesPerSecond AS RemoteAgent_LastStatsReceiveRateInBytesPerSecond, 
            T.NetworkRateInBytesPerSecond AS RemoteAgent_NetworkRateInBytesPerSecond, 
            T.IsDeleted AS RemoteAgent_IsDeleted, 
            T.Rowversion AS RemoteAgent_Rowversion, 
            T.CreatedByUser AS RemoteAgent_CreatedByUser, 
            T.CreatedDateTime AS RemoteAgent_CreatedDateTime, 
            T.ModifiedDateTime AS RemoteAgent_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.RemoteAgents AS T
    ) AS T1");
        }

        // Query and Store commands view for RemoteAgents
        private static DbMappingView GetView14()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing RemoteAgents
        [Alrora.Integrator.RemoteAgent](T1.RemoteAgent_RemoteAgentKey, T1.RemoteAgent_InstallationKey, T1.RemoteAgent_InstallationThumbprint, T1.RemoteAgent_HubKey, T1.RemoteAgent_IsAuthorized, T1.RemoteAgent_AuthorizedByUser, T1.RemoteAgent_AuthorizedDateTime, T1.RemoteAgent_SiteName, T1.RemoteAgent_Keywords, T1.RemoteAgent_IsProduction, T1.RemoteAgent_MachineName, T1.RemoteAgent_IPAddress, T1.RemoteAgent_City, T1.RemoteAgent_State, T1.RemoteAgent_Country, T1.RemoteAgent_SoftwareVersion, T1.RemoteAgent_Queued, T1.RemoteAgent_Processed, T1.RemoteAgent_Errored, T1.RemoteAgent_AlertCount, T1.RemoteAgent_ChannelCount, T1.RemoteAgent_ChannelRunningCount, T1.RemoteAgent_InvalidChannelStateCount, T1.RemoteAgent_LastQueuedDateTime, T1.RemoteAgent_LastProcessedDateTime, T1.RemoteAgent_LastErroredDateTime, T1.RemoteAgent_LastAlertDateTime, T1.RemoteAgent_LastConnectionDateTime, T1.RemoteAgent_LastHeartbeatDateTime, T1.RemoteAgent_RemoteDateTimeOffset, T1.RemoteAgent_LastStatsReceiveRateInBytesPerSecond, T1.RemoteAgent_NetworkRateInBytesPerSecond, T1.RemoteAgent_IsDeleted, T1.RemoteAgent_Rowversion, T1.RemoteAgent_CreatedByUser, T1.RemoteAgent_CreatedDateTime, T1.RemoteAgent_ModifiedDateTime)
    FROM (
        SELECT 
            T.RemoteAgentKey AS RemoteAgent_RemoteAgentKey, 
            T.InstallationKey AS RemoteAgent_InstallationKey, 
            T.InstallationThumbprint AS RemoteAgent_InstallationThumbprint, 
            T.HubKey AS RemoteAgent_HubKey, 
            T.IsAuthorized AS RemoteAgent_IsAuthorized, 
            T.AuthorizedByUser AS RemoteAgent_AuthorizedByUser, 
            T.AuthorizedDateTime AS RemoteAgent_AuthorizedDateTime, 
            T.SiteName AS RemoteAgent_SiteName, 
            T.Keywords AS RemoteAgent_Keywords, 
            T.IsProduction AS RemoteAgent_IsProduction, 
            T.MachineName AS RemoteAgent_MachineName, 
            T.IPAddress AS RemoteAgent_IPAddress, 
            T.City AS RemoteAgent_City, 
            T.State AS RemoteAgent_State, 
            T.Country AS RemoteAgent_Country, 
            T.SoftwareVersion AS RemoteAgent_SoftwareVersion, 
            T.Queued AS RemoteAgent_Queued, 
            T.Processed AS RemoteAgent_Processed, 
            T.Errored AS RemoteAgent_Errored, 
            T.AlertCount AS RemoteAgent_AlertCount, 
            T.ChannelCount AS RemoteAgent_ChannelCount, 
            T.ChannelRunningCount AS RemoteAgent_ChannelRunningCount, 
            T.InvalidChannelStateCount AS RemoteAgent_InvalidChannelStateCount, 
            T.LastQueuedDateTime AS RemoteAgent_LastQueuedDateTime, 
            T.LastProcessedDateTime AS RemoteAgent_LastProcessedDateTime, 
            T.LastErroredDateTime AS RemoteAgent_LastErroredDateTime, 
            T.LastAlertDateTime AS RemoteAgent_LastAlertDateTime, 
            T.LastConnectionDateTime AS RemoteAgent_LastConnectionDateTime, 
            T.LastHeartbeatDateTime AS RemoteAgent_LastHeartbeatDateTime, 
            T.RemoteDateTimeOffset AS RemoteAgent_RemoteDateTimeOffset, 
            T.LastStatsReceiveRateInBytesPerSecond AS RemoteAgent_LastStatsReceiveRateInBytesPerSecond, 
            T.NetworkRateInBytesPerSecond AS RemoteAgent_NetworkRateInBytesPerSecond, 
            T.IsDeleted AS RemoteAgent_IsDeleted, 
            T.Rowversion AS RemoteAgent_Rowversion, 
            T.CreatedByUser AS RemoteAgent_CreatedByUser, 
            T.CreatedDateTime AS RemoteAgent_CreatedDateTime, 
            T.ModifiedDateTime AS RemoteAgent_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.RemoteAgent AS T
    ) AS T1");
        }

        // Store commands view for Route
        private static DbMappingView GetView8()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Route
        [ELDETOR_AdvancedServicesModel.Store.Route](T1.Route_RouteKey, T1.Route_RemoteAgentChannelKey, T1.Route_AlroraChannelKey, T1.Route_AlroraChannelName, T1.Route_RouteDirection, T1.Route_DestinationQueueKey, T1.Route_IsDeleted, T1.Route_Rowversion, T1.Route_CreatedByUser, T1.Route_CreatedDateTime)
    FROM (
        SELECT 
            T.RouteKey AS Route_RouteKey, 
            T.RemoteAgentChannelKey AS Route_RemoteAgentChannelKey, 
            T.AlroraChannelKey AS Route_AlroraChannelKey, 
            T.AlroraChannelName AS Route_AlroraChannelName, 
            T.RouteDirection AS Route_RouteDirection, 
            T.DestinationQueueKey AS Route_DestinationQueueKey, 
            T.IsDeleted AS Route_IsDeleted, 
            T.Rowversion AS Route_Rowversion, 
            T.CreatedByUser AS Route_CreatedByUser, 
            T.CreatedDateTime AS Route_CreatedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Routes AS T
    ) AS T1");
        }

        // Query and Store commands view for Routes
        private static DbMappingView GetView15()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing Routes
        [Alrora.Integrator.Route](T1.Route_RouteKey, T1.Route_RemoteAgentChannelKey, T1.Route_AlroraChannelKey, T1.Route_AlroraChannelName, T1.Route_RouteDirection, T1.Route_DestinationQueueKey, T1.Route_IsDeleted, T1.Route_Rowversion, T1.Route_CreatedByUser, T1.Route_CreatedDateTime)
    FROM (
        SELECT 
            T.RouteKey AS Route_RouteKey, 
            T.RemoteAgentChannelKey AS Route_RemoteAgentChannelKey, 
            T.AlroraChannelKey AS Route_AlroraChannelKey, 
            T.AlroraChannelName AS Route_AlroraChannelName, 
            T.RouteDirection AS Route_RouteDirection, 
            T.DestinationQueueKey AS Route_DestinationQueueKey, 
            T.IsDeleted AS Route_IsDeleted, 
            T.Rowversion AS Route_Rowversion, 
            T.CreatedByUser AS Route_CreatedByUser, 
            T.CreatedDateTime AS Route_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Route AS T
    ) AS T1");
        }

        // Store commands view for SoftwareVersion
        private static DbMappingView GetView16()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing SoftwareVersion
        [ELDETOR_AdvancedServicesModel.Store.SoftwareVersion](T1.SoftwareVersion_Version, T1.SoftwareVersion_SoftwareBytes, T1.SoftwareVersion_CreatedDateTime)
    FROM (
        SELECT 
            T.Version AS SoftwareVersion_Version, 
            T.SoftwareBytes AS SoftwareVersion_SoftwareBytes, 
            T.CreatedDateTime AS SoftwareVersion_CreatedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.SoftwareVersions AS T
    ) AS T1");
        }

        // Query and Store commands view for SoftwareVersions
        private static DbMappingView GetView17()
        {
            return new DbMappingView(@"
    SELECT VALUE -- Constructing SoftwareVersions
        [Alrora.Integrator.SoftwareVersion](T1.SoftwareVersion_Version, T1.SoftwareVersion_SoftwareBytes, T1.SoftwareVersion_CreatedDateTime)
    FROM (
        SELECT 
            T.Version AS SoftwareVersion_Version, 
            T.SoftwareBytes AS SoftwareVersion_SoftwareBytes, 
            T.CreatedDateTime AS SoftwareVersion_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.SoftwareVersion AS T
    ) AS T1");
        }
    }
}

namespace Edm_EntityMappingGeneratedViews
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Data.Entity.Infrastructure.MappingViews;
    
    [GeneratedCodeAttribute("Entity Framework Power Tools", "0.9.0.0")]
    internal sealed class ViewsForBaseEntitySets830f891b4b06e3aac7052a11535ac70424095d5bdebdf85fc7ea912e2ec965ff : DbMappingViewCache
    {
        public override string MappingHashValue
        {
            get { return "830f891b4b06e3aac7052a11535ac70424095d5bdebdf85fc7ea912e2ec965ff"; }
        }
    
        public override DbMappingView GetView(EntitySetBase extent)
        {
            if (extent == null)
            {
                 throw new ArgumentNullException("extent");
            }
    
            var key = extent.EntityContainer.Name + "." + extent.Name;
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.Channel")
            {
                return GetView0();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.ChannelConfiguration")
            {
                return GetView1();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.Contact")
            {
                return GetView2();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.Hub")
            {
                return GetView3();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.RemoteAgent")
            {
                return GetView4();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.RemoteAgentStatus")
            {
                return GetView5();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.Route")
            {
                return GetView6();
            }
            if (key == "AdvancedServiceContext.Channels")
            {
                return GetView7();
            }
            if (key == "AdvancedServiceContext.ChannelConfigurations")
            {
                return GetView8();
            }
            if (key == "AdvancedServiceContext.Contacts")
            {
                return GetView9();
            }
            if (key == "AdvancedServiceContext.Hubs")
            {
                return GetView10();
            }
            if (key == "AdvancedServiceContext.RemoteAgents")
            {
                return GetView11();
            }
            if (key == "AdvancedServiceContext.RemoteAgentStatus")
            {
                return GetView12();
            }
            if (key == "AdvancedServiceContext.Routes")
            {
                return GetView13();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.SoftwareVersion")
            {
                return GetView14();
            }
            if (key == "AdvancedServiceContext.SoftwareVersions")
            {
                return GetView15();
            }
            if (key == "ELDETOR_AdvancedServicesModelStoreContainer.Alert")
            {
                return GetView16();
            }
            if (key == "AdvancedServiceContext.Alerts")
            {
                return GetView17();
            }
            return null;
        }
    
        private static DbMappingView GetView0()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Channel
        [ELDETOR_AdvancedServicesModel.Store.Channel](T1.Channel_ChannelKey, T1.Channel_RemoteAgentKey, T1.Channel_ChannelName, T1.Channel_ActiveChannelConfigurationKey, T1.Channel_IsProduction, T1.Channel_RequestedStateTypeCode, T1.Channel_ActualStateTypeCode, T1.Channel_IsDeleted, T1.Channel_Rowversion, T1.Channel_ConfigurationModifiedDateTime, T1.Channel_CreatedDateTime, T1.Channel_ModifiedDateTime)
    FROM (
        SELECT 
            T.ChannelKey AS Channel_ChannelKey, 
            T.RemoteAgentKey AS Channel_RemoteAgentKey, 
            T.ChannelName AS Channel_ChannelName, 
            T.ActiveChannelConfigurationKey AS Channel_ActiveChannelConfigurationKey, 
            T.IsProduction AS Channel_IsProduction, 
            T.RequestedStateTypeCode AS Channel_RequestedStateTypeCode, 
            T.ActualStateTypeCode AS Channel_ActualStateTypeCode, 
            T.IsDeleted AS Channel_IsDeleted, 
            T.Rowversion AS Channel_Rowversion, 
            T.ConfigurationModifiedDateTime AS Channel_ConfigurationModifiedDateTime, 
            T.CreatedDateTime AS Channel_CreatedDateTime, 
            T.ModifiedDateTime AS Channel_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Channels AS T
    ) AS T1");
        }
        private static DbMappingView GetView1()
        {
            return new DbMappingView(
                @"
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
        private static DbMappingView GetView2()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Contact
        [ELDETOR_AdvancedServicesModel.Store.Contact](T1.Contact_ContactKey, T1.Contact_RemoteAgentKey, T1.Contact_IsPrimaryContact, T1.Contact_FirstName, T1.Contact_LastName, T1.Contact_EmailAddress, T1.Contact_Note, T1.Contact_CreatedDateTime)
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
            True AS _from0
        FROM AdvancedServiceContext.Contacts AS T
    ) AS T1");
        }
        private static DbMappingView GetView3()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Hub
        [ELDETOR_AdvancedServicesModel.Store.Hub](T1.Hub_HubKey, T1.Hub_Hostname, T1.Hub_InternalUri, T1.Hub_ExternalUri, T1.Hub_CreatedDateTime, T1.Hub_ModifiedDateTime)
    FROM (
        SELECT 
            T.HubKey AS Hub_HubKey, 
            T.Hostname AS Hub_Hostname, 
            T.InternalUri AS Hub_InternalUri, 
            T.ExternalUri AS Hub_ExternalUri, 
            T.CreatedDateTime AS Hub_CreatedDateTime, 
            T.ModifiedDateTime AS Hub_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Hubs AS T
    ) AS T1");
        }
        private static DbMappingView GetView4()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing RemoteAgent
        [ELDETOR_AdvancedServicesModel.Store.RemoteAgent](T1.RemoteAgent_RemoteAgentKey, T1.RemoteAgent_InstallationKey, T1.RemoteAgent_InstallationThumbprint, T1.RemoteAgent_HubKey, T1.RemoteAgent_SiteName, T1.RemoteAgent_Keywords, T1.RemoteAgent_IsProduction, T1.RemoteAgent_MachineName, T1.RemoteAgent_IPAddress, T1.RemoteAgent_City, T1.RemoteAgent_State, T1.RemoteAgent_Country, T1.RemoteAgent_Timezone, T1.RemoteAgent_SoftwareVersion, T1.RemoteAgent_HubCertificate, T1.RemoteAgent_Note, T1.RemoteAgent_IsDeleted, T1.RemoteAgent_Rowversion, T1.RemoteAgent_AuthorizedByUser, T1.RemoteAgent_AuthorizedDateTime, T1.RemoteAgent_CreatedByUser, T1.RemoteAgent_CreatedDateTime, T1.RemoteAgent_ModifiedDateTime)
    FROM (
        SELECT 
            T.RemoteAgentKey AS RemoteAgent_RemoteAgentKey, 
            T.InstallationKey AS RemoteAgent_InstallationKey, 
            T.InstallationThumbprint AS RemoteAgent_InstallationThumbprint, 
            T.HubKey AS RemoteAgent_HubKey, 
            T.SiteName AS RemoteAgent_SiteName, 
            T.Keywords AS RemoteAgent_Keywords, 
            T.IsProduction AS RemoteAgent_IsProduction, 
            T.MachineName AS RemoteAgent_MachineName, 
            T.IPAddress AS RemoteAgent_IPAddress, 
            T.City AS RemoteAgent_City, 
            T.State AS RemoteAgent_State, 
            T.Country AS RemoteAgent_Country, 
            T.Timezone AS RemoteAgent_Timezone, 
            T.SoftwareVersion AS RemoteAgent_SoftwareVersion, 
            T.HubCertificate AS RemoteAgent_HubCertificate, 
            T.Note AS RemoteAgent_Note, 
            T.IsDeleted AS RemoteAgent_IsDeleted, 
            T.Rowversion AS RemoteAgent_Rowversion, 
            T.AuthorizedByUser AS RemoteAgent_AuthorizedByUser, 
            T.AuthorizedDateTime AS RemoteAgent_AuthorizedDateTime, 
            T.CreatedByUser AS RemoteAgent_CreatedByUser, 
            T.CreatedDateTime AS RemoteAgent_CreatedDateTime, 
            T.ModifiedDateTime AS RemoteAgent_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.RemoteAgents AS T
    ) AS T1");
        }
        private static DbMappingView GetView5()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing RemoteAgentStatus
        [ELDETOR_AdvancedServicesModel.Store.RemoteAgentStatus](T1.RemoteAgentStatus_RemoteAgentKey, T1.RemoteAgentStatus_ChannelCount, T1.RemoteAgentStatus_ChannelRunningCount, T1.RemoteAgentStatus_ChannelErrorCount, T1.RemoteAgentStatus_LastConnectionDateTime, T1.RemoteAgentStatus_LastHeatbeatDateTime, T1.RemoteAgentStatus_LastErrorDateTime, T1.RemoteAgentStatus_LastChannelStatisticsJson, T1.RemoteAgentStatus_RemoteDateTime, T1.RemoteAgentStatus_Rowversion, T1.RemoteAgentStatus_ModifiedDateTime)
    FROM (
        SELECT 
            T.RemoteAgentKey AS RemoteAgentStatus_RemoteAgentKey, 
            T.ChannelCount AS RemoteAgentStatus_ChannelCount, 
            T.ChannelRunningCount AS RemoteAgentStatus_ChannelRunningCount, 
            T.ChannelErrorCount AS RemoteAgentStatus_ChannelErrorCount, 
            T.LastConnectionDateTime AS RemoteAgentStatus_LastConnectionDateTime, 
            T.LastHeatbeatDateTime AS RemoteAgentStatus_LastHeatbeatDateTime, 
            T.LastErrorDateTime AS RemoteAgentStatus_LastErrorDateTime, 
            T.LastChannelStatisticsJson AS RemoteAgentStatus_LastChannelStatisticsJson, 
            T.RemoteDateTime AS RemoteAgentStatus_RemoteDateTime, 
            T.Rowversion AS RemoteAgentStatus_Rowversion, 
            T.ModifiedDateTime AS RemoteAgentStatus_ModifiedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.RemoteAgentStatus AS T
    ) AS T1");
        }
        private static DbMappingView GetView6()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Route
        [ELDETOR_AdvancedServicesModel.Store.Route](T1.Route_RouteKey, T1.Route_RemoteAgentChannelKey, T1.Route_RemoteAgentQueueKey, T1.Route_AlroraChannelKey, T1.Route_AlroraQueueKey, T1.Route_AlroraChannelName, T1.Route_RouteDirection, T1.Route_CreatedByUser, T1.Route_CreatedDateTime)
    FROM (
        SELECT 
            T.RouteKey AS Route_RouteKey, 
            T.RemoteAgentChannelKey AS Route_RemoteAgentChannelKey, 
            T.RemoteAgentQueueKey AS Route_RemoteAgentQueueKey, 
            T.AlroraChannelKey AS Route_AlroraChannelKey, 
            T.AlroraQueueKey AS Route_AlroraQueueKey, 
            T.AlroraChannelName AS Route_AlroraChannelName, 
            T.RouteDirection AS Route_RouteDirection, 
            T.CreatedByUser AS Route_CreatedByUser, 
            T.CreatedDateTime AS Route_CreatedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Routes AS T
    ) AS T1");
        }
        private static DbMappingView GetView7()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Channels
        [Alrora.RemoteAgent.Channel](T1.Channel_ChannelKey, T1.Channel_RemoteAgentKey, T1.Channel_ChannelName, T1.Channel_ActiveChannelConfigurationKey, T1.Channel_IsProduction, T1.Channel_RequestedStateTypeCode, T1.Channel_ActualStateTypeCode, T1.Channel_IsDeleted, T1.Channel_Rowversion, T1.Channel_ConfigurationModifiedDateTime, T1.Channel_CreatedDateTime, T1.Channel_ModifiedDateTime)
    FROM (
        SELECT 
            T.ChannelKey AS Channel_ChannelKey, 
            T.RemoteAgentKey AS Channel_RemoteAgentKey, 
            T.ChannelName AS Channel_ChannelName, 
            T.ActiveChannelConfigurationKey AS Channel_ActiveChannelConfigurationKey, 
            T.IsProduction AS Channel_IsProduction, 
            T.RequestedStateTypeCode AS Channel_RequestedStateTypeCode, 
            T.ActualStateTypeCode AS Channel_ActualStateTypeCode, 
            T.IsDeleted AS Channel_IsDeleted, 
            T.Rowversion AS Channel_Rowversion, 
            T.ConfigurationModifiedDateTime AS Channel_ConfigurationModifiedDateTime, 
            T.CreatedDateTime AS Channel_CreatedDateTime, 
            T.ModifiedDateTime AS Channel_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Channel AS T
    ) AS T1");
        }
        private static DbMappingView GetView8()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing ChannelConfigurations
        [Alrora.RemoteAgent.ChannelConfiguration](T1.ChannelConfiguration_ChannelConfigurationKey, T1.ChannelConfiguration_ChannelKey, T1.ChannelConfiguration_ChannelBytes, T1.ChannelConfiguration_Description, T1.ChannelConfiguration_IsDeleted, T1.ChannelConfiguration_ExportedModifiedDateTime, T1.ChannelConfiguration_CreatedByUser, T1.ChannelConfiguration_CreatedDateTime)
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
        private static DbMappingView GetView9()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Contacts
        [Alrora.RemoteAgent.Contact](T1.Contact_ContactKey, T1.Contact_RemoteAgentKey, T1.Contact_IsPrimaryContact, T1.Contact_FirstName, T1.Contact_LastName, T1.Contact_EmailAddress, T1.Contact_Note, T1.Contact_CreatedDateTime)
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
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Contact AS T
    ) AS T1");
        }
        private static DbMappingView GetView10()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Hubs
        [Alrora.RemoteAgent.Hub](T1.Hub_HubKey, T1.Hub_Hostname, T1.Hub_InternalUri, T1.Hub_ExternalUri, T1.Hub_CreatedDateTime, T1.Hub_ModifiedDateTime)
    FROM (
        SELECT 
            T.HubKey AS Hub_HubKey, 
            T.Hostname AS Hub_Hostname, 
            T.InternalUri AS Hub_InternalUri, 
            T.ExternalUri AS Hub_ExternalUri, 
            T.CreatedDateTime AS Hub_CreatedDateTime, 
            T.ModifiedDateTime AS Hub_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Hub AS T
    ) AS T1");
        }
        private static DbMappingView GetView11()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing RemoteAgents
        [Alrora.RemoteAgent.RemoteAgent](T1.RemoteAgent_RemoteAgentKey, T1.RemoteAgent_InstallationKey, T1.RemoteAgent_InstallationThumbprint, T1.RemoteAgent_HubKey, T1.RemoteAgent_SiteName, T1.RemoteAgent_Keywords, T1.RemoteAgent_IsProduction, T1.RemoteAgent_MachineName, T1.RemoteAgent_IPAddress, T1.RemoteAgent_City, T1.RemoteAgent_State, T1.RemoteAgent_Country, T1.RemoteAgent_Timezone, T1.RemoteAgent_SoftwareVersion, T1.RemoteAgent_HubCertificate, T1.RemoteAgent_Note, T1.RemoteAgent_IsDeleted, T1.RemoteAgent_Rowversion, T1.RemoteAgent_AuthorizedByUser, T1.RemoteAgent_AuthorizedDateTime, T1.RemoteAgent_CreatedByUser, T1.RemoteAgent_CreatedDateTime, T1.RemoteAgent_ModifiedDateTime)
    FROM (
        SELECT 
            T.RemoteAgentKey AS RemoteAgent_RemoteAgentKey, 
            T.InstallationKey AS RemoteAgent_InstallationKey, 
            T.InstallationThumbprint AS RemoteAgent_InstallationThumbprint, 
            T.HubKey AS RemoteAgent_HubKey, 
            T.SiteName AS RemoteAgent_SiteName, 
            T.Keywords AS RemoteAgent_Keywords, 
            T.IsProduction AS RemoteAgent_IsProduction, 
            T.MachineName AS RemoteAgent_MachineName, 
            T.IPAddress AS RemoteAgent_IPAddress, 
            T.City AS RemoteAgent_City, 
            T.State AS RemoteAgent_State, 
            T.Country AS RemoteAgent_Country, 
            T.Timezone AS RemoteAgent_Timezone, 
            T.SoftwareVersion AS RemoteAgent_SoftwareVersion, 
            T.HubCertificate AS RemoteAgent_HubCertificate, 
            T.Note AS RemoteAgent_Note, 
            T.IsDeleted AS RemoteAgent_IsDeleted, 
            T.Rowversion AS RemoteAgent_Rowversion, 
            T.AuthorizedByUser AS RemoteAgent_AuthorizedByUser, 
            T.AuthorizedDateTime AS RemoteAgent_AuthorizedDateTime, 
            T.CreatedByUser AS RemoteAgent_CreatedByUser, 
            T.CreatedDateTime AS RemoteAgent_CreatedDateTime, 
            T.ModifiedDateTime AS RemoteAgent_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.RemoteAgent AS T
    ) AS T1");
        }
        private static DbMappingView GetView12()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing RemoteAgentStatus
        [Alrora.RemoteAgent.RemoteAgentStatus](T1.RemoteAgentStatus_RemoteAgentKey, T1.RemoteAgentStatus_ChannelCount, T1.RemoteAgentStatus_ChannelRunningCount, T1.RemoteAgentStatus_ChannelErrorCount, T1.RemoteAgentStatus_LastConnectionDateTime, T1.RemoteAgentStatus_LastHeatbeatDateTime, T1.RemoteAgentStatus_LastErrorDateTime, T1.RemoteAgentStatus_LastChannelStatisticsJson, T1.RemoteAgentStatus_RemoteDateTime, T1.RemoteAgentStatus_Rowversion, T1.RemoteAgentStatus_ModifiedDateTime)
    FROM (
        SELECT 
            T.RemoteAgentKey AS RemoteAgentStatus_RemoteAgentKey, 
            T.ChannelCount AS RemoteAgentStatus_ChannelCount, 
            T.ChannelRunningCount AS RemoteAgentStatus_ChannelRunningCount, 
            T.ChannelErrorCount AS RemoteAgentStatus_ChannelErrorCount, 
            T.LastConnectionDateTime AS RemoteAgentStatus_LastConnectionDateTime, 
            T.LastHeatbeatDateTime AS RemoteAgentStatus_LastHeatbeatDateTime, 
            T.LastErrorDateTime AS RemoteAgentStatus_LastErrorDateTime, 
            T.LastChannelStatisticsJson AS RemoteAgentStatus_LastChannelStatisticsJson, 
            T.RemoteDateTime AS RemoteAgentStatus_RemoteDateTime, 
            T.Rowversion AS RemoteAgentStatus_Rowversion, 
            T.ModifiedDateTime AS RemoteAgentStatus_ModifiedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.RemoteAgentStatus AS T
    ) AS T1");
        }
        private static DbMappingView GetView13()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Routes
        [Alrora.RemoteAgent.Route](T1.Route_RouteKey, T1.Route_RemoteAgentChannelKey, T1.Route_RemoteAgentQueueKey, T1.Route_AlroraChannelKey, T1.Route_AlroraQueueKey, T1.Route_AlroraChannelName, T1.Route_RouteDirection, T1.Route_CreatedByUser, T1.Route_CreatedDateTime)
    FROM (
        SELECT 
            T.RouteKey AS Route_RouteKey, 
            T.RemoteAgentChannelKey AS Route_RemoteAgentChannelKey, 
            T.RemoteAgentQueueKey AS Route_RemoteAgentQueueKey, 
            T.AlroraChannelKey AS Route_AlroraChannelKey, 
            T.AlroraQueueKey AS Route_AlroraQueueKey, 
            T.AlroraChannelName AS Route_AlroraChannelName, 
            T.RouteDirection AS Route_RouteDirection, 
            T.CreatedByUser AS Route_CreatedByUser, 
            T.CreatedDateTime AS Route_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Route AS T
    ) AS T1");
        }
        private static DbMappingView GetView14()
        {
            return new DbMappingView(
                @"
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
        private static DbMappingView GetView15()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing SoftwareVersions
        [Alrora.RemoteAgent.SoftwareVersion](T1.SoftwareVersion_Version, T1.SoftwareVersion_SoftwareBytes, T1.SoftwareVersion_CreatedDateTime)
    FROM (
        SELECT 
            T.Version AS SoftwareVersion_Version, 
            T.SoftwareBytes AS SoftwareVersion_SoftwareBytes, 
            T.CreatedDateTime AS SoftwareVersion_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.SoftwareVersion AS T
    ) AS T1");
        }
        private static DbMappingView GetView16()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Alert
        [ELDETOR_AdvancedServicesModel.Store.Alert](T1.Alert_AlertId, T1.Alert_RemoteAgentKey, T1.Alert_ChannelKey, T1.Alert_DeviceKey, T1.Alert_EventSeverity, T1.Alert_Message, T1.Alert_CreatedDateTime)
    FROM (
        SELECT 
            T.AlertId AS Alert_AlertId, 
            T.RemoteAgentKey AS Alert_RemoteAgentKey, 
            T.ChannelKey AS Alert_ChannelKey, 
            T.DeviceKey AS Alert_DeviceKey, 
            T.EventSeverity AS Alert_EventSeverity, 
            T.Message AS Alert_Message, 
            T.CreatedDateTime AS Alert_CreatedDateTime, 
            True AS _from0
        FROM AdvancedServiceContext.Alerts AS T
    ) AS T1");
        }
        private static DbMappingView GetView17()
        {
            return new DbMappingView(
                @"
    SELECT VALUE -- Constructing Alerts
        [Alrora.RemoteAgent.Alert](T1.Alert_AlertId, T1.Alert_RemoteAgentKey, T1.Alert_ChannelKey, T1.Alert_DeviceKey, T1.Alert_EventSeverity, T1.Alert_Message, T1.Alert_CreatedDateTime)
    FROM (
        SELECT 
            T.AlertId AS Alert_AlertId, 
            T.RemoteAgentKey AS Alert_RemoteAgentKey, 
            T.ChannelKey AS Alert_ChannelKey, 
            T.DeviceKey AS Alert_DeviceKey, 
            T.EventSeverity AS Alert_EventSeverity, 
            T.Message AS Alert_Message, 
            T.CreatedDateTime AS Alert_CreatedDateTime, 
            True AS _from0
        FROM ELDETOR_AdvancedServicesModelStoreContainer.Alert AS T
    ) AS T1");
        }
    }
}

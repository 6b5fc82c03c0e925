namespace Edm_EntityMappingGeneratedViews
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Data.Entity.Infrastructure.MappingViews;

    /// <summary>
    /// EDM Mapping view cache for entity sets and relationship sets of the following types:
    /// AlroraModel.ApplicationServer, AlroraModel.AssemblyFile, AlroraModel.Attachment,
    /// AlroraModel.Channel, AlroraModel.ChannelGroup, AlroraModel.ChannelStateTypeCode,
    /// AlroraModel.CompressionTypeCode, AlroraModel.Device, AlroraModel.Note,
    /// AlroraModel.Repository, AlroraModel.Plugin, AlroraModel.DeviceAssemblyFile,
    /// AlroraModel.DeviceAttachment, AlroraModel.PluginAssemblyFile, AlroraModel.ChangeTracking,
    /// AlroraModel.Configuration, AlroraModel.EventHistory, AlroraModel.EventSeverityType,
    /// AlroraModel.NugetRepository, AlroraModel.ChannelEventView, AlroraModel.ChannelStateView,
    /// AlroraModel.DeviceStateView, AlroraModel.ErrorsLast30Minutes
    /// </summary>
    [GeneratedCode("Entity Framework Power Tools", "0.9.0.0")]
    internal sealed class ViewsForBaseEntitySets36a0276d0d03650aa453941670bb52692feec37f4a47b8925c78deb6be955abd : DbMappingViewCache
    {
        public override string MappingHashValue
        {
            get { return "36a0276d0d03650aa453941670bb52692feec37f4a47b8925c78deb6be955abd"; }
        }

        public override DbMappingView GetView(EntitySetBase extent)
        {
            if (extent == null)
            {
                throw new ArgumentNullException("extent");
            }
        
            var key = extent.EntityContainer.Name + "." + extent.Name;
            if (key == "AlroraModelStoreContainer.ApplicationServer")
            {
                return GetView0();
            }

            if (key == "AlroraModelStoreContainer.AssemblyFile")
            {
                return GetView1();
            }

            if (key == "AlroraModelStoreContainer.Attachment")
            {
                return GetView2();
            }

            if (key == "AlroraModelStoreContainer.Channel")
            {
                return GetView3();
            }

            if (key == "AlroraModelStoreContainer.ChannelGroup")
            {
                return GetView4();
            }

            if (key == "AlroraModelStoreContainer.ChannelStateTypeCode")
            {
                return GetView5();
            }

            if (key == "AlroraModelStoreContainer.CompressionTypeCode")
            {
                return GetView6();
            }

            if (key == "AlroraModelStoreContainer.Device")
            {
                return GetView7();
            }

            if (key == "AlroraModelStoreContainer.Note")
            {
                return GetView8();
            }

            if (key == "AlroraModelStoreContainer.Repository")
            {
                return GetView9();
            }

            if (key == "AlroraModelStoreContainer.Plugin")
            {
                return GetView10();
            }

            if (key == "AlroraModelStoreContainer.DeviceAssemblyFile")
            {
                return GetView11();
            }

            if (key == "AlroraModelStoreContainer.DeviceAttachment")
            {
                return GetView12();
            }

            if (key == "AlroraModelStoreContainer.PluginAssemblyFile")
            {
                return GetView13();
            }

            if (key == "AlroraContext.ApplicationServers")
            {
                return GetView14();
            }

            if (key == "AlroraContext.AssemblyFiles")
            {
                return GetView15();
            }

            if (key == "AlroraContext.Attachments")
            {
                return GetView16();
            }

            if (key == "AlroraContext.Channels")
            {
                return GetView17();
            }

            if (key == "AlroraContext.ChannelGroups")
            {
                return GetView18();
            }

            if (key == "AlroraContext.ChannelStateTypeCodes")
            {
                return GetView19();
            }

            if (key == "AlroraContext.CompressionTypeCodes")
            {
                return GetView20();
            }

            if (key == "AlroraContext.Devices")
            {
                return GetView21();
            }

            if (key == "AlroraContext.Notes")
            {
                return GetView22();
            }

            if (key == "AlroraContext.Repositories")
            {
                return GetView23();
            }

            if (key == "AlroraContext.Plugins")
            {
                return GetView24();
            }

            if (key == "AlroraContext.DeviceAssemblyFile")
            {
                return GetView25();
            }

            if (key == "AlroraContext.DeviceAttachment")
            {
                return GetView26();
            }

            if (key == "AlroraContext.PluginAssemblyFile")
            {
                return GetView27();
            }

            if (key == "AlroraModelStoreContainer.ChangeTracking")
            {
                return GetView28();
            }

            if (key == "AlroraContext.ChangeTrackings")
            {
                return GetView29();
            }

            if (key == "AlroraModelStoreContainer.Configuration")
            {
                return GetView30();
            }

            if (key == "AlroraContext.Configurations")
            {
                return GetView31();
            }

            if (key == "AlroraModelStoreContainer.EventHistory")
            {
                return GetView32();
            }

            if (key == "AlroraModelStoreContainer.EventSeverityType")
            {
                return GetView33();
            }

            if (key == "AlroraContext.EventHistories")
            {
                return GetView34();
            }

            if (key == "AlroraContext.EventSeverityTypes")
            {
                return GetView35();
            }

            if (key == "AlroraModelStoreContainer.NugetRepository")
            {
                return GetView36();
            }

            if (key == "AlroraContext.NugetRepositories")
            {
                return GetView37();
            }

            if (key == "AlroraModelStoreContainer.ChannelEventView")
            {
                return GetView38();
            }

            if (key == "AlroraContext.ChannelEventViews")
            {
                return GetView39();
            }

            if (key == "AlroraModelStoreContainer.ChannelStateView")
            {
                return GetView40();
            }

            if (key == "AlroraContext.ChannelStateViews")
            {
                return GetView41();
            }

            if (key == "AlroraModelStoreContainer.DeviceStateView")
            {
                return GetView42();
            }

            if (key == "AlroraContext.DeviceStateViews")
            {
                return GetView43();
            }

            if (key == "AlroraModelStoreContainer.ErrorsLast30Minutes")
            {
                return GetView44();
            }

            if (key == "AlroraContext.ErrorsLast30Minutes")
            {
                return GetView45();
            }

            return null;
        }

        private static DbMappingView GetView0()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ApplicationServer\r\n" +
              "        [AlroraModel.Store.ApplicationServer](T1.ApplicationServer_ApplicationServerKey, T1.ApplicationServer_ClusterKey, T1.ApplicationServer_MachineName, T1.ApplicationServer_ServiceUser, T1.ApplicationServer_IsOwner, T1.ApplicationServer_IsDisabled, T1.ApplicationServer_LastTimeOwnershipTaken, T1.ApplicationServer_LastHeartBeatDateTime, T1.ApplicationServer_LastStartedDateTime, T1.ApplicationServer_Description, T1.ApplicationServer_NoteKey, T1.ApplicationServer_AlroraVersion, T1.ApplicationServer_MachineStatistics, T1.ApplicationServer_Rowversion, T1.ApplicationServer_CreatedDateTime, T1.ApplicationServer_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ApplicationServerKey AS ApplicationServer_ApplicationServerKey, \r\n" +
              "            T.ClusterKey AS ApplicationServer_ClusterKey, \r\n" +
              "            T.MachineName AS ApplicationServer_MachineName, \r\n" +
              "            T.ServiceUser AS ApplicationServer_ServiceUser, \r\n" +
              "            T.IsOwner AS ApplicationServer_IsOwner, \r\n" +
              "            T.IsDisabled AS ApplicationServer_IsDisabled, \r\n" +
              "            T.LastTimeOwnershipTaken AS ApplicationServer_LastTimeOwnershipTaken, \r\n" +
              "            T.LastHeartBeatDateTime AS ApplicationServer_LastHeartBeatDateTime, \r\n" +
              "            T.LastStartedDateTime AS ApplicationServer_LastStartedDateTime, \r\n" +
              "            T.Description AS ApplicationServer_Description, \r\n" +
              "            T.NoteKey AS ApplicationServer_NoteKey, \r\n" +
              "            T.AlroraVersion AS ApplicationServer_AlroraVersion, \r\n" +
              "            T.MachineStatistics AS ApplicationServer_MachineStatistics, \r\n" +
              "            T.Rowversion AS ApplicationServer_Rowversion, \r\n" +
              "            T.CreatedDateTime AS ApplicationServer_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS ApplicationServer_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ApplicationServers AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView1()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing AssemblyFile\r\n" +
              "        [AlroraModel.Store.AssemblyFile](T1.AssemblyFile_AssemblyFileKey, T1.AssemblyFile_Name, T1.AssemblyFile_AssemblyVersion, T1.AssemblyFile_FileVersion, T1.AssemblyFile_AssemblyNameString, T1.AssemblyFile_BuildDateTime, T1.AssemblyFile_IsDevice, T1.AssemblyFile_ProductName, T1.AssemblyFile_CompanyName, T1.AssemblyFile_Comments, T1.AssemblyFile_CompressionTypeCode, T1.AssemblyFile_CompressedFileBytes, T1.AssemblyFile_CompressedSize, T1.AssemblyFile_UncompressedSize, T1.AssemblyFile_Rowversion, T1.AssemblyFile_CreatedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.AssemblyFileKey AS AssemblyFile_AssemblyFileKey, \r\n" +
              "            T.Name AS AssemblyFile_Name, \r\n" +
              "            T.AssemblyVersion AS AssemblyFile_AssemblyVersion, \r\n" +
              "            T.FileVersion AS AssemblyFile_FileVersion, \r\n" +
              "            T.AssemblyNameString AS AssemblyFile_AssemblyNameString, \r\n" +
              "            T.BuildDateTime AS AssemblyFile_BuildDateTime, \r\n" +
              "            T.IsDevice AS AssemblyFile_IsDevice, \r\n" +
              "            T.ProductName AS AssemblyFile_ProductName, \r\n" +
              "            T.CompanyName AS AssemblyFile_CompanyName, \r\n" +
              "            T.Comments AS AssemblyFile_Comments, \r\n" +
              "            T.CompressionTypeCode AS AssemblyFile_CompressionTypeCode, \r\n" +
              "            T.CompressedFileBytes AS AssemblyFile_CompressedFileBytes, \r\n" +
              "            T.CompressedSize AS AssemblyFile_CompressedSize, \r\n" +
              "            T.UncompressedSize AS AssemblyFile_UncompressedSize, \r\n" +
              "            T.Rowversion AS AssemblyFile_Rowversion, \r\n" +
              "            T.CreatedDateTime AS AssemblyFile_CreatedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.AssemblyFiles AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView2()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Attachment\r\n" +
              "        [AlroraModel.Store.Attachment](T1.Attachment_AttachmentHashKey, T1.Attachment_Name, T1.Attachment_UncompressedSize, T1.Attachment_CompressedSize, T1.Attachment_CompressedFileBytes, T1.Attachment_CreatedDateTime, T1.Attachment_CompressionTypeCode)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.AttachmentHashKey AS Attachment_AttachmentHashKey, \r\n" +
              "            T.Name AS Attachment_Name, \r\n" +
              "            T.UncompressedSize AS Attachment_UncompressedSize, \r\n" +
              "            T.CompressedSize AS Attachment_CompressedSize, \r\n" +
              "            T.CompressedFileBytes AS Attachment_CompressedFileBytes, \r\n" +
              "            T.CreatedDateTime AS Attachment_CreatedDateTime, \r\n" +
              "            T.CompressionTypeCode AS Attachment_CompressionTypeCode, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Attachments AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView3()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Channel\r\n" +
              "        [AlroraModel.Store.Channel](T1.Channel_ChannelKey, T1.Channel_ChannelGroupKey, T1.Channel_Name, T1.Channel_Description, T1.Channel_Sequence, T1.Channel_ConfigurationVersion, T1.Channel_ConfigurationModifiedDateTime, T1.Channel_RequestedStateTypeCode, T1.Channel_ActualStateTypeCode, T1.Channel_ChangeTrackingMode, T1.Channel_LastError, T1.Channel_IsDeleted, T1.Channel_IsDisabled, T1.Channel_Flags, T1.Channel_LastBackupDateTime, T1.Channel_Keywords, T1.Channel_LockUser, T1.Channel_LockDateTime, T1.Channel_Rowversion, T1.Channel_CreatedDateTime, T1.Channel_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelKey AS Channel_ChannelKey, \r\n" +
              "            T.ChannelGroupKey AS Channel_ChannelGroupKey, \r\n" +
              "            T.Name AS Channel_Name, \r\n" +
              "            T.Description AS Channel_Description, \r\n" +
              "            T.Sequence AS Channel_Sequence, \r\n" +
              "            T.ConfigurationVersion AS Channel_ConfigurationVersion, \r\n" +
              "            T.ConfigurationModifiedDateTime AS Channel_ConfigurationModifiedDateTime, \r\n" +
              "            T.RequestedStateTypeCode AS Channel_RequestedStateTypeCode, \r\n" +
              "            T.ActualStateTypeCode AS Channel_ActualStateTypeCode, \r\n" +
              "            T.ChangeTrackingMode AS Channel_ChangeTrackingMode, \r\n" +
              "            T.LastError AS Channel_LastError, \r\n" +
              "            T.IsDeleted AS Channel_IsDeleted, \r\n" +
              "            T.IsDisabled AS Channel_IsDisabled, \r\n" +
              "            T.Flags AS Channel_Flags, \r\n" +
              "            T.LastBackupDateTime AS Channel_LastBackupDateTime, \r\n" +
              "            T.Keywords AS Channel_Keywords, \r\n" +
              "            T.LockUser AS Channel_LockUser, \r\n" +
              "            T.LockDateTime AS Channel_LockDateTime, \r\n" +
              "            T.Rowversion AS Channel_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Channel_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Channel_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Channels AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView4()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelGroup\r\n" +
              "        [AlroraModel.Store.ChannelGroup](T1.ChannelGroup_ChannelGroupKey, T1.ChannelGroup_ParentKey, T1.ChannelGroup_ApplicationServerKey, T1.ChannelGroup_RepositoryKey, T1.ChannelGroup_ExecutionGroupKey, T1.ChannelGroup_Sequence, T1.ChannelGroup_Name, T1.ChannelGroup_Keywords, T1.ChannelGroup_Description, T1.ChannelGroup_NoteKey, T1.ChannelGroup_IsDeleted, T1.ChannelGroup_Rowversion, T1.ChannelGroup_CreatedDateTime, T1.ChannelGroup_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelGroupKey AS ChannelGroup_ChannelGroupKey, \r\n" +
              "            T.ParentKey AS ChannelGroup_ParentKey, \r\n" +
              "            T.ApplicationServerKey AS ChannelGroup_ApplicationServerKey, \r\n" +
              "            T.RepositoryKey AS ChannelGroup_RepositoryKey, \r\n" +
              "            T.ExecutionGroupKey AS ChannelGroup_ExecutionGroupKey, \r\n" +
              "            T.Sequence AS ChannelGroup_Sequence, \r\n" +
              "            T.Name AS ChannelGroup_Name, \r\n" +
              "            T.Keywords AS ChannelGroup_Keywords, \r\n" +
              "            T.Description AS ChannelGroup_Description, \r\n" +
              "            T.NoteKey AS ChannelGroup_NoteKey, \r\n" +
              "            T.IsDeleted AS ChannelGroup_IsDeleted, \r\n" +
              "            T.Rowversion AS ChannelGroup_Rowversion, \r\n" +
              "            T.CreatedDateTime AS ChannelGroup_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS ChannelGroup_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ChannelGroups AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView5()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelStateTypeCode\r\n" +
              "        [AlroraModel.Store.ChannelStateTypeCode](T1.ChannelStateTypeCode_Code, T1.ChannelStateTypeCode_Description)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.Code AS ChannelStateTypeCode_Code, \r\n" +
              "            T.Description AS ChannelStateTypeCode_Description, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ChannelStateTypeCodes AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView6()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing CompressionTypeCode\r\n" +
              "        [AlroraModel.Store.CompressionTypeCode](T1.CompressionTypeCode_Code, T1.CompressionTypeCode_Description)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.Code AS CompressionTypeCode_Code, \r\n" +
              "            T.Description AS CompressionTypeCode_Description, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.CompressionTypeCodes AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView7()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Device\r\n" +
              "        [AlroraModel.Store.Device](T1.Device_DeviceKey, T1.Device_ChannelKey, T1.Device_PluginKey, T1.Device_Name, T1.Device_Sequence, T1.Device_ConfigurationBytes, T1.Device_ConfigurationVersion, T1.Device_ConfigurationModifiedDateTime, T1.Device_AttachmentCount, T1.Device_Status, T1.Device_Keywords, T1.Device_IsDeleted, T1.Device_IsPaused, T1.Device_Rowversion, T1.Device_CreatedDateTime, T1.Device_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.DeviceKey AS Device_DeviceKey, \r\n" +
              "            T.ChannelKey AS Device_ChannelKey, \r\n" +
              "            T.PluginKey AS Device_PluginKey, \r\n" +
              "            T.Name AS Device_Name, \r\n" +
              "            T.Sequence AS Device_Sequence, \r\n" +
              "            T.ConfigurationBytes AS Device_ConfigurationBytes, \r\n" +
              "            T.ConfigurationVersion AS Device_ConfigurationVersion, \r\n" +
              "            T.ConfigurationModifiedDateTime AS Device_ConfigurationModifiedDateTime, \r\n" +
              "            T.AttachmentCount AS Device_AttachmentCount, \r\n" +
              "            T.Status AS Device_Status, \r\n" +
              "            T.Keywords AS Device_Keywords, \r\n" +
              "            T.IsDeleted AS Device_IsDeleted, \r\n" +
              "            T.IsPaused AS Device_IsPaused, \r\n" +
              "            T.Rowversion AS Device_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Device_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Device_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Devices AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView8()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Note\r\n" +
              "        [AlroraModel.Store.Note](T1.Note_NoteKey, T1.Note_Data, T1.Note_AttachmentKey, T1.Note_CreatedBy, T1.Note_ModifiedBy, T1.Note_CreatedDateTime, T1.Note_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.NoteKey AS Note_NoteKey, \r\n" +
              "            T.Data AS Note_Data, \r\n" +
              "            T.AttachmentKey AS Note_AttachmentKey, \r\n" +
              "            T.CreatedBy AS Note_CreatedBy, \r\n" +
              "            T.ModifiedBy AS Note_ModifiedBy, \r\n" +
              "            T.CreatedDateTime AS Note_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Note_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Notes AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView9()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Repository\r\n" +
              "        [AlroraModel.Store.Repository](T1.Repository_RepositoryKey, T1.Repository_RepositoryTypeCode, T1.Repository_DataSource, T1.Repository_Catalog, T1.Repository_UserSettings, T1.Repository_IsBackupEnabled, T1.Repository_IsIndexMaintenanceEnabled, T1.Repository_IsIntegrityCheckEnabled, T1.Repository_IsNightlyCleanupScriptEnabled, T1.Repository_MaintenanceTime, T1.Repository_FullBackupDayOfWeek, T1.Repository_BackupPath, T1.Repository_RecoveryModel, T1.Repository_LastMaintenanceDateTimeUTC, T1.Repository_LastLogBackupDateTime, T1.Repository_LastDifferentialBackupDateTime, T1.Repository_LastFullBackupDateTime, T1.Repository_LastIndexMaintenanceDateTime, T1.Repository_LastIntegrityCheckDateTime, T1.Repository_LastNightlyCleanupDateTime, T1.Repository_NoteKey, T1.Repository_IsDisabled, T1.Repository_Rowversion, T1.Repository_CreatedDateTime, T1.Repository_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.RepositoryKey AS Repository_RepositoryKey, \r\n" +
              "            T.RepositoryTypeCode AS Repository_RepositoryTypeCode, \r\n" +
              "            T.DataSource AS Repository_DataSource, \r\n" +
              "            T.Catalog AS Repository_Catalog, \r\n" +
              "            T.UserSettings AS Repository_UserSettings, \r\n" +
              "            T.IsBackupEnabled AS Repository_IsBackupEnabled, \r\n" +
              "            T.IsIndexMaintenanceEnabled AS Repository_IsIndexMaintenanceEnabled, \r\n" +
              "            T.IsIntegrityCheckEnabled AS Repository_IsIntegrityCheckEnabled, \r\n" +
              "            T.IsNightlyCleanupScriptEnabled AS Repository_IsNightlyCleanupScriptEnabled, \r\n" +
              "            T.MaintenanceTime AS Repository_MaintenanceTime, \r\n" +
              "            T.FullBackupDayOfWeek AS Repository_FullBackupDayOfWeek, \r\n" +
              "            T.BackupPath AS Repository_BackupPath, \r\n" +
              "            T.RecoveryModel AS Repository_RecoveryModel, \r\n" +
              "            T.LastMaintenanceDateTimeUTC AS Repository_LastMaintenanceDateTimeUTC, \r\n" +
              "            T.LastLogBackupDateTime AS Repository_LastLogBackupDateTime, \r\n" +
              "            T.LastDifferentialBackupDateTime AS Repository_LastDifferentialBackupDateTime, \r\n" +
              "            T.LastFullBackupDateTime AS Repository_LastFullBackupDateTime, \r\n" +
              "            T.LastIndexMaintenanceDateTime AS Repository_LastIndexMaintenanceDateTime, \r\n" +
              "            T.LastIntegrityCheckDateTime AS Repository_LastIntegrityCheckDateTime, \r\n" +
              "            T.LastNightlyCleanupDateTime AS Repository_LastNightlyCleanupDateTime, \r\n" +
              "            T.NoteKey AS Repository_NoteKey, \r\n" +
              "            T.IsDisabled AS Repository_IsDisabled, \r\n" +
              "            T.Rowversion AS Repository_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Repository_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Repository_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Repositories AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView10()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Plugin\r\n" +
              "        [AlroraModel.Store.Plugin](T1.Plugin_PluginKey, T1.Plugin_PluginClassName, T1.Plugin_AssemblyVersion, T1.Plugin_DisplayName, T1.Plugin_Description, T1.Plugin_FileVersion, T1.Plugin_BuildDateTime, T1.Plugin_AssemblyHashKey, T1.Plugin_AssemblyNameString, T1.Plugin_PluginType, T1.Plugin_UserInterfaceTypeName, T1.Plugin_InDataTypeName, T1.Plugin_OutDataTypeName, T1.Plugin_Flags, T1.Plugin_IsDisabled, T1.Plugin_Rowversion, T1.Plugin_CreatedDateTime, T1.Plugin_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.PluginKey AS Plugin_PluginKey, \r\n" +
              "            T.PluginClassName AS Plugin_PluginClassName, \r\n" +
              "            T.AssemblyVersion AS Plugin_AssemblyVersion, \r\n" +
              "            T.DisplayName AS Plugin_DisplayName, \r\n" +
              "            T.Description AS Plugin_Description, \r\n" +
              "            T.FileVersion AS Plugin_FileVersion, \r\n" +
              "            T.BuildDateTime AS Plugin_BuildDateTime, \r\n" +
              "            T.AssemblyHashKey AS Plugin_AssemblyHashKey, \r\n" +
              "            T.AssemblyNameString AS Plugin_AssemblyNameString, \r\n" +
              "            T.PluginType AS Plugin_PluginType, \r\n" +
              "            T.UserInterfaceTypeName AS Plugin_UserInterfaceTypeName, \r\n" +
              "            T.InDataTypeName AS Plugin_InDataTypeName, \r\n" +
              "            T.OutDataTypeName AS Plugin_OutDataTypeName, \r\n" +
              "            T.Flags AS Plugin_Flags, \r\n" +
              "            T.IsDisabled AS Plugin_IsDisabled, \r\n" +
              "            T.Rowversion AS Plugin_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Plugin_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Plugin_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Plugins AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView11()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing DeviceAssemblyFile\r\n" +
              "        [AlroraModel.Store.DeviceAssemblyFile](T1.DeviceAssemblyFile_DeviceKey, T1.DeviceAssemblyFile_AssemblyFileKey)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            Key(T.Device).DeviceKey AS DeviceAssemblyFile_DeviceKey, \r\n" +
              "            Key(T.AssemblyFile).AssemblyFileKey AS DeviceAssemblyFile_AssemblyFileKey, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.DeviceAssemblyFile AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView12()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing DeviceAttachment\r\n" +
              "        [AlroraModel.Store.DeviceAttachment](T1.DeviceAttachment_AttachmentHashKey, T1.DeviceAttachment_DeviceKey)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            Key(T.Attachment).AttachmentHashKey AS DeviceAttachment_AttachmentHashKey, \r\n" +
              "            Key(T.Device).DeviceKey AS DeviceAttachment_DeviceKey, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.DeviceAttachment AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView13()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing PluginAssemblyFile\r\n" +
              "        [AlroraModel.Store.PluginAssemblyFile](T1.PluginAssemblyFile_PluginKey, T1.PluginAssemblyFile_AssemblyFileKey)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            Key(T.Plugin).PluginKey AS PluginAssemblyFile_PluginKey, \r\n" +
              "            Key(T.AssemblyFile).AssemblyFileKey AS PluginAssemblyFile_AssemblyFileKey, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.PluginAssemblyFile AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView14()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ApplicationServers\r\n" +
              "        [AlroraModel.ApplicationServer](T1.ApplicationServer_ApplicationServerKey, T1.ApplicationServer_ClusterKey, T1.ApplicationServer_MachineName, T1.ApplicationServer_ServiceUser, T1.ApplicationServer_IsOwner, T1.ApplicationServer_IsDisabled, T1.ApplicationServer_LastTimeOwnershipTaken, T1.ApplicationServer_LastHeartBeatDateTime, T1.ApplicationServer_LastStartedDateTime, T1.ApplicationServer_Description, T1.ApplicationServer_NoteKey, T1.ApplicationServer_AlroraVersion, T1.ApplicationServer_MachineStatistics, T1.ApplicationServer_Rowversion, T1.ApplicationServer_CreatedDateTime, T1.ApplicationServer_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ApplicationServerKey AS ApplicationServer_ApplicationServerKey, \r\n" +
              "            T.ClusterKey AS ApplicationServer_ClusterKey, \r\n" +
              "            T.MachineName AS ApplicationServer_MachineName, \r\n" +
              "            T.ServiceUser AS ApplicationServer_ServiceUser, \r\n" +
              "            T.IsOwner AS ApplicationServer_IsOwner, \r\n" +
              "            T.IsDisabled AS ApplicationServer_IsDisabled, \r\n" +
              "            T.LastTimeOwnershipTaken AS ApplicationServer_LastTimeOwnershipTaken, \r\n" +
              "            T.LastHeartBeatDateTime AS ApplicationServer_LastHeartBeatDateTime, \r\n" +
              "            T.LastStartedDateTime AS ApplicationServer_LastStartedDateTime, \r\n" +
              "            T.Description AS ApplicationServer_Description, \r\n" +
              "            T.NoteKey AS ApplicationServer_NoteKey, \r\n" +
              "            T.AlroraVersion AS ApplicationServer_AlroraVersion, \r\n" +
              "            T.MachineStatistics AS ApplicationServer_MachineStatistics, \r\n" +
              "            T.Rowversion AS ApplicationServer_Rowversion, \r\n" +
              "            T.CreatedDateTime AS ApplicationServer_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS ApplicationServer_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ApplicationServer AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView15()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing AssemblyFiles\r\n" +
              "        [AlroraModel.AssemblyFile](T1.AssemblyFile_AssemblyFileKey, T1.AssemblyFile_Name, T1.AssemblyFile_AssemblyVersion, T1.AssemblyFile_FileVersion, T1.AssemblyFile_AssemblyNameString, T1.AssemblyFile_BuildDateTime, T1.AssemblyFile_IsDevice, T1.AssemblyFile_ProductName, T1.AssemblyFile_CompanyName, T1.AssemblyFile_Comments, T1.AssemblyFile_CompressionTypeCode, T1.AssemblyFile_CompressedFileBytes, T1.AssemblyFile_CompressedSize, T1.AssemblyFile_UncompressedSize, T1.AssemblyFile_Rowversion, T1.AssemblyFile_CreatedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.AssemblyFileKey AS AssemblyFile_AssemblyFileKey, \r\n" +
              "            T.Name AS AssemblyFile_Name, \r\n" +
              "            T.AssemblyVersion AS AssemblyFile_AssemblyVersion, \r\n" +
              "            T.FileVersion AS AssemblyFile_FileVersion, \r\n" +
              "            T.AssemblyNameString AS AssemblyFile_AssemblyNameString, \r\n" +
              "            T.BuildDateTime AS AssemblyFile_BuildDateTime, \r\n" +
              "            T.IsDevice AS AssemblyFile_IsDevice, \r\n" +
              "            T.ProductName AS AssemblyFile_ProductName, \r\n" +
              "            T.CompanyName AS AssemblyFile_CompanyName, \r\n" +
              "            T.Comments AS AssemblyFile_Comments, \r\n" +
              "            T.CompressionTypeCode AS AssemblyFile_CompressionTypeCode, \r\n" +
              "            T.CompressedFileBytes AS AssemblyFile_CompressedFileBytes, \r\n" +
              "            T.CompressedSize AS AssemblyFile_CompressedSize, \r\n" +
              "            T.UncompressedSize AS AssemblyFile_UncompressedSize, \r\n" +
              "            T.Rowversion AS AssemblyFile_Rowversion, \r\n" +
              "            T.CreatedDateTime AS AssemblyFile_CreatedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.AssemblyFile AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView16()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Attachments\r\n" +
              "        [AlroraModel.Attachment](T1.Attachment_AttachmentHashKey, T1.Attachment_Name, T1.Attachment_UncompressedSize, T1.Attachment_CompressedSize, T1.Attachment_CompressedFileBytes, T1.Attachment_CreatedDateTime, T1.Attachment_CompressionTypeCode)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.AttachmentHashKey AS Attachment_AttachmentHashKey, \r\n" +
              "            T.Name AS Attachment_Name, \r\n" +
              "            T.UncompressedSize AS Attachment_UncompressedSize, \r\n" +
              "            T.CompressedSize AS Attachment_CompressedSize, \r\n" +
              "            T.CompressedFileBytes AS Attachment_CompressedFileBytes, \r\n" +
              "            T.CreatedDateTime AS Attachment_CreatedDateTime, \r\n" +
              "            T.CompressionTypeCode AS Attachment_CompressionTypeCode, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Attachment AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView17()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Channels\r\n" +
              "        [AlroraModel.Channel](T1.Channel_ChannelKey, T1.Channel_ChannelGroupKey, T1.Channel_Name, T1.Channel_Description, T1.Channel_Sequence, T1.Channel_ConfigurationVersion, T1.Channel_ConfigurationModifiedDateTime, T1.Channel_RequestedStateTypeCode, T1.Channel_ActualStateTypeCode, T1.Channel_ChangeTrackingMode, T1.Channel_LastError, T1.Channel_IsDeleted, T1.Channel_IsDisabled, T1.Channel_Flags, T1.Channel_LastBackupDateTime, T1.Channel_Keywords, T1.Channel_LockUser, T1.Channel_LockDateTime, T1.Channel_Rowversion, T1.Channel_CreatedDateTime, T1.Channel_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelKey AS Channel_ChannelKey, \r\n" +
              "            T.ChannelGroupKey AS Channel_ChannelGroupKey, \r\n" +
              "            T.Name AS Channel_Name, \r\n" +
              "            T.Description AS Channel_Description, \r\n" +
              "            T.Sequence AS Channel_Sequence, \r\n" +
              "            T.ConfigurationVersion AS Channel_ConfigurationVersion, \r\n" +
              "            T.ConfigurationModifiedDateTime AS Channel_ConfigurationModifiedDateTime, \r\n" +
              "            T.RequestedStateTypeCode AS Channel_RequestedStateTypeCode, \r\n" +
              "            T.ActualStateTypeCode AS Channel_ActualStateTypeCode, \r\n" +
              "            T.ChangeTrackingMode AS Channel_ChangeTrackingMode, \r\n" +
              "            T.LastError AS Channel_LastError, \r\n" +
              "            T.IsDeleted AS Channel_IsDeleted, \r\n" +
              "            T.IsDisabled AS Channel_IsDisabled, \r\n" +
              "            T.Flags AS Channel_Flags, \r\n" +
              "            T.LastBackupDateTime AS Channel_LastBackupDateTime, \r\n" +
              "            T.Keywords AS Channel_Keywords, \r\n" +
              "            T.LockUser AS Channel_LockUser, \r\n" +
              "            T.LockDateTime AS Channel_LockDateTime, \r\n" +
              "            T.Rowversion AS Channel_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Channel_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Channel_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Channel AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView18()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelGroups\r\n" +
              "        [AlroraModel.ChannelGroup](T1.ChannelGroup_ChannelGroupKey, T1.ChannelGroup_ParentKey, T1.ChannelGroup_ApplicationServerKey, T1.ChannelGroup_RepositoryKey, T1.ChannelGroup_ExecutionGroupKey, T1.ChannelGroup_Sequence, T1.ChannelGroup_Name, T1.ChannelGroup_Keywords, T1.ChannelGroup_Description, T1.ChannelGroup_NoteKey, T1.ChannelGroup_IsDeleted, T1.ChannelGroup_Rowversion, T1.ChannelGroup_CreatedDateTime, T1.ChannelGroup_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelGroupKey AS ChannelGroup_ChannelGroupKey, \r\n" +
              "            T.ParentKey AS ChannelGroup_ParentKey, \r\n" +
              "            T.ApplicationServerKey AS ChannelGroup_ApplicationServerKey, \r\n" +
              "            T.RepositoryKey AS ChannelGroup_RepositoryKey, \r\n" +
              "            T.ExecutionGroupKey AS ChannelGroup_ExecutionGroupKey, \r\n" +
              "            T.Sequence AS ChannelGroup_Sequence, \r\n" +
              "            T.Name AS ChannelGroup_Name, \r\n" +
              "            T.Keywords AS ChannelGroup_Keywords, \r\n" +
              "            T.Description AS ChannelGroup_Description, \r\n" +
              "            T.NoteKey AS ChannelGroup_NoteKey, \r\n" +
              "            T.IsDeleted AS ChannelGroup_IsDeleted, \r\n" +
              "            T.Rowversion AS ChannelGroup_Rowversion, \r\n" +
              "            T.CreatedDateTime AS ChannelGroup_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS ChannelGroup_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ChannelGroup AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView19()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelStateTypeCodes\r\n" +
              "        [AlroraModel.ChannelStateTypeCode](T1.ChannelStateTypeCode_Code, T1.ChannelStateTypeCode_Description)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.Code AS ChannelStateTypeCode_Code, \r\n" +
              "            T.Description AS ChannelStateTypeCode_Description, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ChannelStateTypeCode AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView20()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing CompressionTypeCodes\r\n" +
              "        [AlroraModel.CompressionTypeCode](T1.CompressionTypeCode_Code, T1.CompressionTypeCode_Description)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.Code AS CompressionTypeCode_Code, \r\n" +
              "            T.Description AS CompressionTypeCode_Description, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.CompressionTypeCode AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView21()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Devices\r\n" +
              "        [AlroraModel.Device](T1.Device_DeviceKey, T1.Device_ChannelKey, T1.Device_PluginKey, T1.Device_Name, T1.Device_Sequence, T1.Device_ConfigurationBytes, T1.Device_ConfigurationVersion, T1.Device_ConfigurationModifiedDateTime, T1.Device_AttachmentCount, T1.Device_Status, T1.Device_Keywords, T1.Device_IsDeleted, T1.Device_IsPaused, T1.Device_Rowversion, T1.Device_CreatedDateTime, T1.Device_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.DeviceKey AS Device_DeviceKey, \r\n" +
              "            T.ChannelKey AS Device_ChannelKey, \r\n" +
              "            T.PluginKey AS Device_PluginKey, \r\n" +
              "            T.Name AS Device_Name, \r\n" +
              "            T.Sequence AS Device_Sequence, \r\n" +
              "            T.ConfigurationBytes AS Device_ConfigurationBytes, \r\n" +
              "            T.ConfigurationVersion AS Device_ConfigurationVersion, \r\n" +
              "            T.ConfigurationModifiedDateTime AS Device_ConfigurationModifiedDateTime, \r\n" +
              "            T.AttachmentCount AS Device_AttachmentCount, \r\n" +
              "            T.Status AS Device_Status, \r\n" +
              "            T.Keywords AS Device_Keywords, \r\n" +
              "            T.IsDeleted AS Device_IsDeleted, \r\n" +
              "            T.IsPaused AS Device_IsPaused, \r\n" +
              "            T.Rowversion AS Device_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Device_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Device_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Device AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView22()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Notes\r\n" +
              "        [AlroraModel.Note](T1.Note_NoteKey, T1.Note_Data, T1.Note_AttachmentKey, T1.Note_CreatedBy, T1.Note_ModifiedBy, T1.Note_CreatedDateTime, T1.Note_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.NoteKey AS Note_NoteKey, \r\n" +
              "            T.Data AS Note_Data, \r\n" +
              "            T.AttachmentKey AS Note_AttachmentKey, \r\n" +
              "            T.CreatedBy AS Note_CreatedBy, \r\n" +
              "            T.ModifiedBy AS Note_ModifiedBy, \r\n" +
              "            T.CreatedDateTime AS Note_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Note_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Note AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView23()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Repositories\r\n" +
              "        [AlroraModel.Repository](T1.Repository_RepositoryKey, T1.Repository_RepositoryTypeCode, T1.Repository_DataSource, T1.Repository_Catalog, T1.Repository_UserSettings, T1.Repository_IsBackupEnabled, T1.Repository_IsIndexMaintenanceEnabled, T1.Repository_IsIntegrityCheckEnabled, T1.Repository_IsNightlyCleanupScriptEnabled, T1.Repository_MaintenanceTime, T1.Repository_FullBackupDayOfWeek, T1.Repository_BackupPath, T1.Repository_RecoveryModel, T1.Repository_LastMaintenanceDateTimeUTC, T1.Repository_LastLogBackupDateTime, T1.Repository_LastDifferentialBackupDateTime, T1.Repository_LastFullBackupDateTime, T1.Repository_LastIndexMaintenanceDateTime, T1.Repository_LastIntegrityCheckDateTime, T1.Repository_LastNightlyCleanupDateTime, T1.Repository_NoteKey, T1.Repository_IsDisabled, T1.Repository_Rowversion, T1.Repository_CreatedDateTime, T1.Repository_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.RepositoryKey AS Repository_RepositoryKey, \r\n" +
              "            T.RepositoryTypeCode AS Repository_RepositoryTypeCode, \r\n" +
              "            T.DataSource AS Repository_DataSource, \r\n" +
              "            T.Catalog AS Repository_Catalog, \r\n" +
              "            T.UserSettings AS Repository_UserSettings, \r\n" +
              "            T.IsBackupEnabled AS Repository_IsBackupEnabled, \r\n" +
              "            T.IsIndexMaintenanceEnabled AS Repository_IsIndexMaintenanceEnabled, \r\n" +
              "            T.IsIntegrityCheckEnabled AS Repository_IsIntegrityCheckEnabled, \r\n" +
              "            T.IsNightlyCleanupScriptEnabled AS Repository_IsNightlyCleanupScriptEnabled, \r\n" +
              "            T.MaintenanceTime AS Repository_MaintenanceTime, \r\n" +
              "            T.FullBackupDayOfWeek AS Repository_FullBackupDayOfWeek, \r\n" +
              "            T.BackupPath AS Repository_BackupPath, \r\n" +
              "            T.RecoveryModel AS Repository_RecoveryModel, \r\n" +
              "            T.LastMaintenanceDateTimeUTC AS Repository_LastMaintenanceDateTimeUTC, \r\n" +
              "            T.LastLogBackupDateTime AS Repository_LastLogBackupDateTime, \r\n" +
              "            T.LastDifferentialBackupDateTime AS Repository_LastDifferentialBackupDateTime, \r\n" +
              "            T.LastFullBackupDateTime AS Repository_LastFullBackupDateTime, \r\n" +
              "            T.LastIndexMaintenanceDateTime AS Repository_LastIndexMaintenanceDateTime, \r\n" +
              "            T.LastIntegrityCheckDateTime AS Repository_LastIntegrityCheckDateTime, \r\n" +
              "            T.LastNightlyCleanupDateTime AS Repository_LastNightlyCleanupDateTime, \r\n" +
              "            T.NoteKey AS Repository_NoteKey, \r\n" +
              "            T.IsDisabled AS Repository_IsDisabled, \r\n" +
              "            T.Rowversion AS Repository_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Repository_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Repository_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Repository AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView24()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Plugins\r\n" +
              "        [AlroraModel.Plugin](T1.Plugin_PluginKey, T1.Plugin_PluginClassName, T1.Plugin_AssemblyVersion, T1.Plugin_DisplayName, T1.Plugin_Description, T1.Plugin_FileVersion, T1.Plugin_BuildDateTime, T1.Plugin_AssemblyHashKey, T1.Plugin_AssemblyNameString, T1.Plugin_PluginType, T1.Plugin_UserInterfaceTypeName, T1.Plugin_InDataTypeName, T1.Plugin_OutDataTypeName, T1.Plugin_Flags, T1.Plugin_IsDisabled, T1.Plugin_Rowversion, T1.Plugin_CreatedDateTime, T1.Plugin_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.PluginKey AS Plugin_PluginKey, \r\n" +
              "            T.PluginClassName AS Plugin_PluginClassName, \r\n" +
              "            T.AssemblyVersion AS Plugin_AssemblyVersion, \r\n" +
              "            T.DisplayName AS Plugin_DisplayName, \r\n" +
              "            T.Description AS Plugin_Description, \r\n" +
              "            T.FileVersion AS Plugin_FileVersion, \r\n" +
              "            T.BuildDateTime AS Plugin_BuildDateTime, \r\n" +
              "            T.AssemblyHashKey AS Plugin_AssemblyHashKey, \r\n" +
              "            T.AssemblyNameString AS Plugin_AssemblyNameString, \r\n" +
              "            T.PluginType AS Plugin_PluginType, \r\n" +
              "            T.UserInterfaceTypeName AS Plugin_UserInterfaceTypeName, \r\n" +
              "            T.InDataTypeName AS Plugin_InDataTypeName, \r\n" +
              "            T.OutDataTypeName AS Plugin_OutDataTypeName, \r\n" +
              "            T.Flags AS Plugin_Flags, \r\n" +
              "            T.IsDisabled AS Plugin_IsDisabled, \r\n" +
              "            T.Rowversion AS Plugin_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Plugin_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Plugin_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Plugin AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView25()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing DeviceAssemblyFile\r\n" +
              "        [AlroraModel.DeviceAssemblyFile](T3.DeviceAssemblyFile_AssemblyFile, T3.DeviceAssemblyFile_Device)\r\n" +
              "    FROM (\r\n" +
              "        SELECT -- Constructing AssemblyFile\r\n" +
              "            CreateRef(AlroraContext.AssemblyFiles, row(T2.DeviceAssemblyFile_AssemblyFile_AssemblyFileKey), [AlroraModel.AssemblyFile]) AS DeviceAssemblyFile_AssemblyFile, \r\n" +
              "            T2.DeviceAssemblyFile_Device\r\n" +
              "        FROM (\r\n" +
              "            SELECT -- Constructing Device\r\n" +
              "                T1.DeviceAssemblyFile_AssemblyFile_AssemblyFileKey, \r\n" +
              "                CreateRef(AlroraContext.Devices, row(T1.DeviceAssemblyFile_Device_DeviceKey), [AlroraModel.Device]) AS DeviceAssemblyFile_Device\r\n" +
              "            FROM (\r\n" +
              "                SELECT \r\n" +
              "                    T.AssemblyFileKey AS DeviceAssemblyFile_AssemblyFile_AssemblyFileKey, \r\n" +
              "                    T.DeviceKey AS DeviceAssemblyFile_Device_DeviceKey, \r\n" +
              "                    True AS _from0\r\n" +
              "                FROM AlroraModelStoreContainer.DeviceAssemblyFile AS T\r\n" +
              "            ) AS T1\r\n" +
              "        ) AS T2\r\n" +
              "    ) AS T3"
            );
        }

        private static DbMappingView GetView26()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing DeviceAttachment\r\n" +
              "        [AlroraModel.DeviceAttachment](T3.DeviceAttachment_Attachment, T3.DeviceAttachment_Device)\r\n" +
              "    FROM (\r\n" +
              "        SELECT -- Constructing Attachment\r\n" +
              "            CreateRef(AlroraContext.Attachments, row(T2.DeviceAttachment_Attachment_AttachmentHashKey), [AlroraModel.Attachment]) AS DeviceAttachment_Attachment, \r\n" +
              "            T2.DeviceAttachment_Device\r\n" +
              "        FROM (\r\n" +
              "            SELECT -- Constructing Device\r\n" +
              "                T1.DeviceAttachment_Attachment_AttachmentHashKey, \r\n" +
              "                CreateRef(AlroraContext.Devices, row(T1.DeviceAttachment_Device_DeviceKey), [AlroraModel.Device]) AS DeviceAttachment_Device\r\n" +
              "            FROM (\r\n" +
              "                SELECT \r\n" +
              "                    T.AttachmentHashKey AS DeviceAttachment_Attachment_AttachmentHashKey, \r\n" +
              "                    T.DeviceKey AS DeviceAttachment_Device_DeviceKey, \r\n" +
              "                    True AS _from0\r\n" +
              "                FROM AlroraModelStoreContainer.DeviceAttachment AS T\r\n" +
              "            ) AS T1\r\n" +
              "        ) AS T2\r\n" +
              "    ) AS T3"
            );
        }

        private static DbMappingView GetView27()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing PluginAssemblyFile\r\n" +
              "        [AlroraModel.PluginAssemblyFile](T3.PluginAssemblyFile_AssemblyFile, T3.PluginAssemblyFile_Plugin)\r\n" +
              "    FROM (\r\n" +
              "        SELECT -- Constructing AssemblyFile\r\n" +
              "            CreateRef(AlroraContext.AssemblyFiles, row(T2.PluginAssemblyFile_AssemblyFile_AssemblyFileKey), [AlroraModel.AssemblyFile]) AS PluginAssemblyFile_AssemblyFile, \r\n" +
              "            T2.PluginAssemblyFile_Plugin\r\n" +
              "        FROM (\r\n" +
              "            SELECT -- Constructing Plugin\r\n" +
              "                T1.PluginAssemblyFile_AssemblyFile_AssemblyFileKey, \r\n" +
              "                CreateRef(AlroraContext.Plugins, row(T1.PluginAssemblyFile_Plugin_PluginKey), [AlroraModel.Plugin]) AS PluginAssemblyFile_Plugin\r\n" +
              "            FROM (\r\n" +
              "                SELECT \r\n" +
              "                    T.AssemblyFileKey AS PluginAssemblyFile_AssemblyFile_AssemblyFileKey, \r\n" +
              "                    T.PluginKey AS PluginAssemblyFile_Plugin_PluginKey, \r\n" +
              "                    True AS _from0\r\n" +
              "                FROM AlroraModelStoreContainer.PluginAssemblyFile AS T\r\n" +
              "            ) AS T1\r\n" +
              "        ) AS T2\r\n" +
              "    ) AS T3"
            );
        }

        private static DbMappingView GetView28()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChangeTracking\r\n" +
              "        [AlroraModel.Store.ChangeTracking](T1.ChangeTracking_ChangeTrackingId, T1.ChangeTracking_ChannelKey, T1.ChangeTracking_ConfigurationVersion, T1.ChangeTracking_ChannelName, T1.ChangeTracking_User, T1.ChangeTracking_Comments, T1.ChangeTracking_ChangeTrackingBytes, T1.ChangeTracking_CreatedDateTime, T1.ChangeTracking_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChangeTrackingId AS ChangeTracking_ChangeTrackingId, \r\n" +
              "            T.ChannelKey AS ChangeTracking_ChannelKey, \r\n" +
              "            T.ConfigurationVersion AS ChangeTracking_ConfigurationVersion, \r\n" +
              "            T.ChannelName AS ChangeTracking_ChannelName, \r\n" +
              "            T.User AS ChangeTracking_User, \r\n" +
              "            T.Comments AS ChangeTracking_Comments, \r\n" +
              "            T.ChangeTrackingBytes AS ChangeTracking_ChangeTrackingBytes, \r\n" +
              "            T.CreatedDateTime AS ChangeTracking_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS ChangeTracking_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ChangeTrackings AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView29()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChangeTrackings\r\n" +
              "        [AlroraModel.ChangeTracking](T1.ChangeTracking_ChangeTrackingId, T1.ChangeTracking_ChannelKey, T1.ChangeTracking_ConfigurationVersion, T1.ChangeTracking_ChannelName, T1.ChangeTracking_User, T1.ChangeTracking_Comments, T1.ChangeTracking_ChangeTrackingBytes, T1.ChangeTracking_CreatedDateTime, T1.ChangeTracking_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChangeTrackingId AS ChangeTracking_ChangeTrackingId, \r\n" +
              "            T.ChannelKey AS ChangeTracking_ChannelKey, \r\n" +
              "            T.ConfigurationVersion AS ChangeTracking_ConfigurationVersion, \r\n" +
              "            T.ChannelName AS ChangeTracking_ChannelName, \r\n" +
              "            T.User AS ChangeTracking_User, \r\n" +
              "            T.Comments AS ChangeTracking_Comments, \r\n" +
              "            T.ChangeTrackingBytes AS ChangeTracking_ChangeTrackingBytes, \r\n" +
              "            T.CreatedDateTime AS ChangeTracking_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS ChangeTracking_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ChangeTracking AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView30()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Configuration\r\n" +
              "        [AlroraModel.Store.Configuration](T1.Configuration_ConfigurationId, T1.Configuration_Namespace, T1.Configuration_ConfigurationKey, T1.Configuration_ConfigurationBytes, T1.Configuration_Rowversion, T1.Configuration_CreatedDateTime, T1.Configuration_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ConfigurationId AS Configuration_ConfigurationId, \r\n" +
              "            T.Namespace AS Configuration_Namespace, \r\n" +
              "            T.ConfigurationKey AS Configuration_ConfigurationKey, \r\n" +
              "            T.ConfigurationBytes AS Configuration_ConfigurationBytes, \r\n" +
              "            T.Rowversion AS Configuration_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Configuration_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Configuration_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.Configurations AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView31()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing Configurations\r\n" +
              "        [AlroraModel.Configuration](T1.Configuration_ConfigurationId, T1.Configuration_Namespace, T1.Configuration_ConfigurationKey, T1.Configuration_ConfigurationBytes, T1.Configuration_Rowversion, T1.Configuration_CreatedDateTime, T1.Configuration_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ConfigurationId AS Configuration_ConfigurationId, \r\n" +
              "            T.Namespace AS Configuration_Namespace, \r\n" +
              "            T.ConfigurationKey AS Configuration_ConfigurationKey, \r\n" +
              "            T.ConfigurationBytes AS Configuration_ConfigurationBytes, \r\n" +
              "            T.Rowversion AS Configuration_Rowversion, \r\n" +
              "            T.CreatedDateTime AS Configuration_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS Configuration_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.Configuration AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView32()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing EventHistory\r\n" +
              "        [AlroraModel.Store.EventHistory](T1.EventHistory_EventHistoryId, T1.EventHistory_ApplicationServerKey, T1.EventHistory_ChannelKey, T1.EventHistory_DeviceKey, T1.EventHistory_EventId, T1.EventHistory_EventSeverityId, T1.EventHistory_Event, T1.EventHistory_CreatedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.EventHistoryId AS EventHistory_EventHistoryId, \r\n" +
              "            T.ApplicationServerKey AS EventHistory_ApplicationServerKey, \r\n" +
              "            T.ChannelKey AS EventHistory_ChannelKey, \r\n" +
              "            T.DeviceKey AS EventHistory_DeviceKey, \r\n" +
              "            T.EventId AS EventHistory_EventId, \r\n" +
              "            T.EventSeverityId AS EventHistory_EventSeverityId, \r\n" +
              "            T.Event AS EventHistory_Event, \r\n" +
              "            T.CreatedDateTime AS EventHistory_CreatedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.EventHistories AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView33()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing EventSeverityType\r\n" +
              "        [AlroraModel.Store.EventSeverityType](T1.EventSeverityType_EventSeverityId, T1.EventSeverityType_Description)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.EventSeverityId AS EventSeverityType_EventSeverityId, \r\n" +
              "            T.Description AS EventSeverityType_Description, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.EventSeverityTypes AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView34()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing EventHistories\r\n" +
              "        [AlroraModel.EventHistory](T1.EventHistory_EventHistoryId, T1.EventHistory_ApplicationServerKey, T1.EventHistory_ChannelKey, T1.EventHistory_DeviceKey, T1.EventHistory_EventId, T1.EventHistory_EventSeverityId, T1.EventHistory_Event, T1.EventHistory_CreatedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.EventHistoryId AS EventHistory_EventHistoryId, \r\n" +
              "            T.ApplicationServerKey AS EventHistory_ApplicationServerKey, \r\n" +
              "            T.ChannelKey AS EventHistory_ChannelKey, \r\n" +
              "            T.DeviceKey AS EventHistory_DeviceKey, \r\n" +
              "            T.EventId AS EventHistory_EventId, \r\n" +
              "            T.EventSeverityId AS EventHistory_EventSeverityId, \r\n" +
              "            T.Event AS EventHistory_Event, \r\n" +
              "            T.CreatedDateTime AS EventHistory_CreatedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.EventHistory AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView35()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing EventSeverityTypes\r\n" +
              "        [AlroraModel.EventSeverityType](T1.EventSeverityType_EventSeverityId, T1.EventSeverityType_Description)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.EventSeverityId AS EventSeverityType_EventSeverityId, \r\n" +
              "            T.Description AS EventSeverityType_Description, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.EventSeverityType AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView36()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing NugetRepository\r\n" +
              "        [AlroraModel.Store.NugetRepository](T1.NugetRepository_NugetRepositoryKey, T1.NugetRepository_Name, T1.NugetRepository_Uri, T1.NugetRepository_User, T1.NugetRepository_Password, T1.NugetRepository_UseIntegratedSecurity, T1.NugetRepository_IsDisabled, T1.NugetRepository_CreatedDateTime, T1.NugetRepository_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.NugetRepositoryKey AS NugetRepository_NugetRepositoryKey, \r\n" +
              "            T.Name AS NugetRepository_Name, \r\n" +
              "            T.Uri AS NugetRepository_Uri, \r\n" +
              "            T.User AS NugetRepository_User, \r\n" +
              "            T.Password AS NugetRepository_Password, \r\n" +
              "            T.UseIntegratedSecurity AS NugetRepository_UseIntegratedSecurity, \r\n" +
              "            T.IsDisabled AS NugetRepository_IsDisabled, \r\n" +
              "            T.CreatedDateTime AS NugetRepository_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS NugetRepository_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.NugetRepositories AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView37()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing NugetRepositories\r\n" +
              "        [AlroraModel.NugetRepository](T1.NugetRepository_NugetRepositoryKey, T1.NugetRepository_Name, T1.NugetRepository_Uri, T1.NugetRepository_User, T1.NugetRepository_Password, T1.NugetRepository_UseIntegratedSecurity, T1.NugetRepository_IsDisabled, T1.NugetRepository_CreatedDateTime, T1.NugetRepository_ModifiedDateTime)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.NugetRepositoryKey AS NugetRepository_NugetRepositoryKey, \r\n" +
              "            T.Name AS NugetRepository_Name, \r\n" +
              "            T.Uri AS NugetRepository_Uri, \r\n" +
              "            T.User AS NugetRepository_User, \r\n" +
              "            T.Password AS NugetRepository_Password, \r\n" +
              "            T.UseIntegratedSecurity AS NugetRepository_UseIntegratedSecurity, \r\n" +
              "            T.IsDisabled AS NugetRepository_IsDisabled, \r\n" +
              "            T.CreatedDateTime AS NugetRepository_CreatedDateTime, \r\n" +
              "            T.ModifiedDateTime AS NugetRepository_ModifiedDateTime, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.NugetRepository AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView38()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelEventView\r\n" +
              "        [AlroraModel.Store.ChannelEventView](T1.ChannelEventView_ClusterKey, T1.ChannelEventView_ApplicationServerKey, T1.ChannelEventView_ChannelGroupKey, T1.ChannelEventView_ExecutionGroupKey, T1.ChannelEventView_ChannelKey, T1.ChannelEventView_Name, T1.ChannelEventView_ConfigurationVersion, T1.ChannelEventView_Sequence, T1.ChannelEventView_RequestedStateTypeCode, T1.ChannelEventView_ActualStateTypeCode, T1.ChannelEventView_IsDeleted, T1.ChannelEventView_IsDisabled, T1.ChannelEventView_Flags)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ClusterKey AS ChannelEventView_ClusterKey, \r\n" +
              "            T.ApplicationServerKey AS ChannelEventView_ApplicationServerKey, \r\n" +
              "            T.ChannelGroupKey AS ChannelEventView_ChannelGroupKey, \r\n" +
              "            T.ExecutionGroupKey AS ChannelEventView_ExecutionGroupKey, \r\n" +
              "            T.ChannelKey AS ChannelEventView_ChannelKey, \r\n" +
              "            T.Name AS ChannelEventView_Name, \r\n" +
              "            T.ConfigurationVersion AS ChannelEventView_ConfigurationVersion, \r\n" +
              "            T.Sequence AS ChannelEventView_Sequence, \r\n" +
              "            T.RequestedStateTypeCode AS ChannelEventView_RequestedStateTypeCode, \r\n" +
              "            T.ActualStateTypeCode AS ChannelEventView_ActualStateTypeCode, \r\n" +
              "            T.IsDeleted AS ChannelEventView_IsDeleted, \r\n" +
              "            T.IsDisabled AS ChannelEventView_IsDisabled, \r\n" +
              "            T.Flags AS ChannelEventView_Flags, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ChannelEventViews AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView39()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelEventViews\r\n" +
              "        [AlroraModel.ChannelEventView](T1.ChannelEventView_ClusterKey, T1.ChannelEventView_ApplicationServerKey, T1.ChannelEventView_ChannelGroupKey, T1.ChannelEventView_ExecutionGroupKey, T1.ChannelEventView_ChannelKey, T1.ChannelEventView_Name, T1.ChannelEventView_ConfigurationVersion, T1.ChannelEventView_Sequence, T1.ChannelEventView_RequestedStateTypeCode, T1.ChannelEventView_ActualStateTypeCode, T1.ChannelEventView_IsDeleted, T1.ChannelEventView_IsDisabled, T1.ChannelEventView_Flags)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ClusterKey AS ChannelEventView_ClusterKey, \r\n" +
              "            T.ApplicationServerKey AS ChannelEventView_ApplicationServerKey, \r\n" +
              "            T.ChannelGroupKey AS ChannelEventView_ChannelGroupKey, \r\n" +
              "            T.ExecutionGroupKey AS ChannelEventView_ExecutionGroupKey, \r\n" +
              "            T.ChannelKey AS ChannelEventView_ChannelKey, \r\n" +
              "            T.Name AS ChannelEventView_Name, \r\n" +
              "            T.ConfigurationVersion AS ChannelEventView_ConfigurationVersion, \r\n" +
              "            T.Sequence AS ChannelEventView_Sequence, \r\n" +
              "            T.RequestedStateTypeCode AS ChannelEventView_RequestedStateTypeCode, \r\n" +
              "            T.ActualStateTypeCode AS ChannelEventView_ActualStateTypeCode, \r\n" +
              "            T.IsDeleted AS ChannelEventView_IsDeleted, \r\n" +
              "            T.IsDisabled AS ChannelEventView_IsDisabled, \r\n" +
              "            T.Flags AS ChannelEventView_Flags, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ChannelEventView AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView40()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelStateView\r\n" +
              "        [AlroraModel.Store.ChannelStateView](T1.ChannelStateView_ChannelGroupKey, T1.ChannelStateView_ChannelKey, T1.ChannelStateView_ChannelName, T1.ChannelStateView_Sequence, T1.ChannelStateView_ConfigurationVersion, T1.ChannelStateView_RequestedStateTypeCode, T1.ChannelStateView_ActualStateTypeCode, T1.ChannelStateView_LastError, T1.ChannelStateView_IsDeleted, T1.ChannelStateView_Flags, T1.ChannelStateView_LockUser, T1.ChannelStateView_LockDateTime, T1.ChannelStateView_Rowversion)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelGroupKey AS ChannelStateView_ChannelGroupKey, \r\n" +
              "            T.ChannelKey AS ChannelStateView_ChannelKey, \r\n" +
              "            T.ChannelName AS ChannelStateView_ChannelName, \r\n" +
              "            T.Sequence AS ChannelStateView_Sequence, \r\n" +
              "            T.ConfigurationVersion AS ChannelStateView_ConfigurationVersion, \r\n" +
              "            T.RequestedStateTypeCode AS ChannelStateView_RequestedStateTypeCode, \r\n" +
              "            T.ActualStateTypeCode AS ChannelStateView_ActualStateTypeCode, \r\n" +
              "            T.LastError AS ChannelStateView_LastError, \r\n" +
              "            T.IsDeleted AS ChannelStateView_IsDeleted, \r\n" +
              "            T.Flags AS ChannelStateView_Flags, \r\n" +
              "            T.LockUser AS ChannelStateView_LockUser, \r\n" +
              "            T.LockDateTime AS ChannelStateView_LockDateTime, \r\n" +
              "            T.Rowversion AS ChannelStateView_Rowversion, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ChannelStateViews AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView41()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ChannelStateViews\r\n" +
              "        [AlroraModel.ChannelStateView](T1.ChannelStateView_ChannelGroupKey, T1.ChannelStateView_ChannelKey, T1.ChannelStateView_ChannelName, T1.ChannelStateView_Sequence, T1.ChannelStateView_ConfigurationVersion, T1.ChannelStateView_RequestedStateTypeCode, T1.ChannelStateView_ActualStateTypeCode, T1.ChannelStateView_LastError, T1.ChannelStateView_IsDeleted, T1.ChannelStateView_Flags, T1.ChannelStateView_LockUser, T1.ChannelStateView_LockDateTime, T1.ChannelStateView_Rowversion)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelGroupKey AS ChannelStateView_ChannelGroupKey, \r\n" +
              "            T.ChannelKey AS ChannelStateView_ChannelKey, \r\n" +
              "            T.ChannelName AS ChannelStateView_ChannelName, \r\n" +
              "            T.Sequence AS ChannelStateView_Sequence, \r\n" +
              "            T.ConfigurationVersion AS ChannelStateView_ConfigurationVersion, \r\n" +
              "            T.RequestedStateTypeCode AS ChannelStateView_RequestedStateTypeCode, \r\n" +
              "            T.ActualStateTypeCode AS ChannelStateView_ActualStateTypeCode, \r\n" +
              "            T.LastError AS ChannelStateView_LastError, \r\n" +
              "            T.IsDeleted AS ChannelStateView_IsDeleted, \r\n" +
              "            T.Flags AS ChannelStateView_Flags, \r\n" +
              "            T.LockUser AS ChannelStateView_LockUser, \r\n" +
              "            T.LockDateTime AS ChannelStateView_LockDateTime, \r\n" +
              "            T.Rowversion AS ChannelStateView_Rowversion, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ChannelStateView AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView42()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing DeviceStateView\r\n" +
              "        [AlroraModel.Store.DeviceStateView](T1.DeviceStateView_ChannelKey, T1.DeviceStateView_DeviceKey, T1.DeviceStateView_PluginKey, T1.DeviceStateView_DeviceName, T1.DeviceStateView_Keywords, T1.DeviceStateView_Status, T1.DeviceStateView_IsPaused, T1.DeviceStateView_IsDeleted, T1.DeviceStateView_Rowversion)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelKey AS DeviceStateView_ChannelKey, \r\n" +
              "            T.DeviceKey AS DeviceStateView_DeviceKey, \r\n" +
              "            T.PluginKey AS DeviceStateView_PluginKey, \r\n" +
              "            T.DeviceName AS DeviceStateView_DeviceName, \r\n" +
              "            T.Keywords AS DeviceStateView_Keywords, \r\n" +
              "            T.Status AS DeviceStateView_Status, \r\n" +
              "            T.IsPaused AS DeviceStateView_IsPaused, \r\n" +
              "            T.IsDeleted AS DeviceStateView_IsDeleted, \r\n" +
              "            T.Rowversion AS DeviceStateView_Rowversion, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.DeviceStateViews AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView43()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing DeviceStateViews\r\n" +
              "        [AlroraModel.DeviceStateView](T1.DeviceStateView_ChannelKey, T1.DeviceStateView_DeviceKey, T1.DeviceStateView_PluginKey, T1.DeviceStateView_DeviceName, T1.DeviceStateView_Keywords, T1.DeviceStateView_Status, T1.DeviceStateView_IsPaused, T1.DeviceStateView_IsDeleted, T1.DeviceStateView_Rowversion)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelKey AS DeviceStateView_ChannelKey, \r\n" +
              "            T.DeviceKey AS DeviceStateView_DeviceKey, \r\n" +
              "            T.PluginKey AS DeviceStateView_PluginKey, \r\n" +
              "            T.DeviceName AS DeviceStateView_DeviceName, \r\n" +
              "            T.Keywords AS DeviceStateView_Keywords, \r\n" +
              "            T.Status AS DeviceStateView_Status, \r\n" +
              "            T.IsPaused AS DeviceStateView_IsPaused, \r\n" +
              "            T.IsDeleted AS DeviceStateView_IsDeleted, \r\n" +
              "            T.Rowversion AS DeviceStateView_Rowversion, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.DeviceStateView AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView44()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ErrorsLast30Minutes\r\n" +
              "        [AlroraModel.Store.ErrorsLast30Minutes](T1.ErrorsLast30Minutes_ChannelKey, T1.ErrorsLast30Minutes_DeviceKey, T1.ErrorsLast30Minutes_ErrorCountLast30Min)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelKey AS ErrorsLast30Minutes_ChannelKey, \r\n" +
              "            T.DeviceKey AS ErrorsLast30Minutes_DeviceKey, \r\n" +
              "            T.ErrorCountLast30Min AS ErrorsLast30Minutes_ErrorCountLast30Min, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraContext.ErrorsLast30Minutes AS T\r\n" +
              "    ) AS T1"
            );
        }

        private static DbMappingView GetView45()
        {
            return new DbMappingView(
              "\r\n" +
              "    SELECT VALUE -- Constructing ErrorsLast30Minutes\r\n" +
              "        [AlroraModel.ErrorsLast30Minutes](T1.ErrorsLast30Minutes_ChannelKey, T1.ErrorsLast30Minutes_DeviceKey, T1.ErrorsLast30Minutes_ErrorCountLast30Min)\r\n" +
              "    FROM (\r\n" +
              "        SELECT \r\n" +
              "            T.ChannelKey AS ErrorsLast30Minutes_ChannelKey, \r\n" +
              "            T.DeviceKey AS ErrorsLast30Minutes_DeviceKey, \r\n" +
              "            T.ErrorCountLast30Min AS ErrorsLast30Minutes_ErrorCountLast30Min, \r\n" +
              "            True AS _from0\r\n" +
              "        FROM AlroraModelStoreContainer.ErrorsLast30Minutes AS T\r\n" +
              "    ) AS T1"
            );
        }
    }
}

namespace Alrora.Share.Properties {
    /// <summary>
    /// The texts of the expression language and of channel import/export (Resources.resx).
    /// </summary>
    internal partial class Resources {
        internal static string Evaluation_Common_DateTimeStdFormat {
            get { return ResourceManager.GetString("Evaluation_Common_DateTimeStdFormat", resourceCulture); }
        }

        internal static string Evaluation_Condition_Bool {
            get { return ResourceManager.GetString("Evaluation_Condition_Bool", resourceCulture); }
        }

        internal static string Evaluation_Decimal_Separator {
            get { return ResourceManager.GetString("Evaluation_Decimal_Separator", resourceCulture); }
        }

        internal static string Evaluation_Function_ABS {
            get { return ResourceManager.GetString("Evaluation_Function_ABS", resourceCulture); }
        }

        internal static string Evaluation_Function_ACOS {
            get { return ResourceManager.GetString("Evaluation_Function_ACOS", resourceCulture); }
        }

        internal static string Evaluation_Function_AFTER {
            get { return ResourceManager.GetString("Evaluation_Function_AFTER", resourceCulture); }
        }

        internal static string Evaluation_Function_ASIN {
            get { return ResourceManager.GetString("Evaluation_Function_ASIN", resourceCulture); }
        }

        internal static string Evaluation_Function_ATAN {
            get { return ResourceManager.GetString("Evaluation_Function_ATAN", resourceCulture); }
        }

        internal static string Evaluation_Function_BEFORE {
            get { return ResourceManager.GetString("Evaluation_Function_BEFORE", resourceCulture); }
        }

        internal static string Evaluation_Function_CEILING {
            get { return ResourceManager.GetString("Evaluation_Function_CEILING", resourceCulture); }
        }

        internal static string Evaluation_Function_COALESCE {
            get { return ResourceManager.GetString("Evaluation_Function_COALESCE", resourceCulture); }
        }

        internal static string Evaluation_Function_COS {
            get { return ResourceManager.GetString("Evaluation_Function_COS", resourceCulture); }
        }

        internal static string Evaluation_Function_EXP {
            get { return ResourceManager.GetString("Evaluation_Function_EXP", resourceCulture); }
        }

        internal static string Evaluation_Function_Exists {
            get { return ResourceManager.GetString("Evaluation_Function_Exists", resourceCulture); }
        }

        internal static string Evaluation_Function_Exists_HL7Path {
            get { return ResourceManager.GetString("Evaluation_Function_Exists_HL7Path", resourceCulture); }
        }

        internal static string Evaluation_Function_FLOOR {
            get { return ResourceManager.GetString("Evaluation_Function_FLOOR", resourceCulture); }
        }

        internal static string Evaluation_Function_FirstParam {
            get { return ResourceManager.GetString("Evaluation_Function_FirstParam", resourceCulture); }
        }

        internal static string Evaluation_Function_GETBYNAME {
            get { return ResourceManager.GetString("Evaluation_Function_GETBYNAME", resourceCulture); }
        }

        internal static string Evaluation_Function_GetByName_Path {
            get { return ResourceManager.GetString("Evaluation_Function_GetByName_Path", resourceCulture); }
        }

        internal static string Evaluation_Function_HL7_ESCAPE {
            get { return ResourceManager.GetString("Evaluation_Function_HL7_ESCAPE", resourceCulture); }
        }

        internal static string Evaluation_Function_HL7_UNESCAPE {
            get { return ResourceManager.GetString("Evaluation_Function_HL7_UNESCAPE", resourceCulture); }
        }

        internal static string Evaluation_Function_IEEERemainder {
            get { return ResourceManager.GetString("Evaluation_Function_IEEERemainder", resourceCulture); }
        }

        internal static string Evaluation_Function_IIF {
            get { return ResourceManager.GetString("Evaluation_Function_IIF", resourceCulture); }
        }

        internal static string Evaluation_Function_INDEXOF {
            get { return ResourceManager.GetString("Evaluation_Function_INDEXOF", resourceCulture); }
        }

        internal static string Evaluation_Function_KEEP {
            get { return ResourceManager.GetString("Evaluation_Function_KEEP", resourceCulture); }
        }

        internal static string Evaluation_Function_KEEPsecond {
            get { return ResourceManager.GetString("Evaluation_Function_KEEPsecond", resourceCulture); }
        }

        internal static string Evaluation_Function_LEN {
            get { return ResourceManager.GetString("Evaluation_Function_LEN", resourceCulture); }
        }

        internal static string Evaluation_Function_Log {
            get { return ResourceManager.GetString("Evaluation_Function_Log", resourceCulture); }
        }

        internal static string Evaluation_Function_Log10 {
            get { return ResourceManager.GetString("Evaluation_Function_Log10", resourceCulture); }
        }

        internal static string Evaluation_Function_MAX {
            get { return ResourceManager.GetString("Evaluation_Function_MAX", resourceCulture); }
        }

        internal static string Evaluation_Function_MIN {
            get { return ResourceManager.GetString("Evaluation_Function_MIN", resourceCulture); }
        }

        internal static string Evaluation_Function_NOW {
            get { return ResourceManager.GetString("Evaluation_Function_NOW", resourceCulture); }
        }

        internal static string Evaluation_Function_NotFound {
            get { return ResourceManager.GetString("Evaluation_Function_NotFound", resourceCulture); }
        }

        internal static string Evaluation_Function_POW {
            get { return ResourceManager.GetString("Evaluation_Function_POW", resourceCulture); }
        }

        internal static string Evaluation_Function_ParamNr {
            get { return ResourceManager.GetString("Evaluation_Function_ParamNr", resourceCulture); }
        }

        internal static string Evaluation_Function_REMOVE {
            get { return ResourceManager.GetString("Evaluation_Function_REMOVE", resourceCulture); }
        }

        internal static string Evaluation_Function_REPLACE {
            get { return ResourceManager.GetString("Evaluation_Function_REPLACE", resourceCulture); }
        }

        internal static string Evaluation_Function_Round {
            get { return ResourceManager.GetString("Evaluation_Function_Round", resourceCulture); }
        }

        internal static string Evaluation_Function_SIGN {
            get { return ResourceManager.GetString("Evaluation_Function_SIGN", resourceCulture); }
        }

        internal static string Evaluation_Function_SIN {
            get { return ResourceManager.GetString("Evaluation_Function_SIN", resourceCulture); }
        }

        internal static string Evaluation_Function_SPLIT {
            get { return ResourceManager.GetString("Evaluation_Function_SPLIT", resourceCulture); }
        }

        internal static string Evaluation_Function_SQRT {
            get { return ResourceManager.GetString("Evaluation_Function_SQRT", resourceCulture); }
        }

        internal static string Evaluation_Function_SUBSTR {
            get { return ResourceManager.GetString("Evaluation_Function_SUBSTR", resourceCulture); }
        }

        internal static string Evaluation_Function_SecondParam {
            get { return ResourceManager.GetString("Evaluation_Function_SecondParam", resourceCulture); }
        }

        internal static string Evaluation_Function_SetMSH {
            get { return ResourceManager.GetString("Evaluation_Function_SetMSH", resourceCulture); }
        }

        internal static string Evaluation_Function_SetMSH_Path {
            get { return ResourceManager.GetString("Evaluation_Function_SetMSH_Path", resourceCulture); }
        }

        internal static string Evaluation_Function_TAN {
            get { return ResourceManager.GetString("Evaluation_Function_TAN", resourceCulture); }
        }

        internal static string Evaluation_Function_TRIM {
            get { return ResourceManager.GetString("Evaluation_Function_TRIM", resourceCulture); }
        }

        internal static string Evaluation_Function_ThirdParam {
            get { return ResourceManager.GetString("Evaluation_Function_ThirdParam", resourceCulture); }
        }

        internal static string Evaluation_Function_ThirdParamSecondary {
            get { return ResourceManager.GetString("Evaluation_Function_ThirdParamSecondary", resourceCulture); }
        }

        internal static string Evaluation_In_String {
            get { return ResourceManager.GetString("Evaluation_In_String", resourceCulture); }
        }

        internal static string Evaluation_Map_String {
            get { return ResourceManager.GetString("Evaluation_Map_String", resourceCulture); }
        }

        internal static string Evaluation_Parameters_NotFound {
            get { return ResourceManager.GetString("Evaluation_Parameters_NotFound", resourceCulture); }
        }

        internal static string Evaluation_Write_Derive {
            get { return ResourceManager.GetString("Evaluation_Write_Derive", resourceCulture); }
        }

        internal static string ExportedChannelErrorUpdatingAfterImport {
            get { return ResourceManager.GetString("ExportedChannelErrorUpdatingAfterImport", resourceCulture); }
        }

        internal static string msgImportDevicesErrorCustomDevicePluginDeletedCrashRisk {
            get { return ResourceManager.GetString("msgImportDevicesErrorCustomDevicePluginDeletedCrashRisk", resourceCulture); }
        }

        internal static string msgfErrorExportingConfigutation {
            get { return ResourceManager.GetString("msgfErrorExportingConfigutation", resourceCulture); }
        }

        internal static string msgfExceptionInvalidZippedEquipmentConfigurationFile {
            get { return ResourceManager.GetString("msgfExceptionInvalidZippedEquipmentConfigurationFile", resourceCulture); }
        }

        internal static string msgfExceptionLoadingZippedEquipmentConfigurationFile {
            get { return ResourceManager.GetString("msgfExceptionLoadingZippedEquipmentConfigurationFile", resourceCulture); }
        }

        internal static string msgfExportExceptionAddingDeviceAssemblies {
            get { return ResourceManager.GetString("msgfExportExceptionAddingDeviceAssemblies", resourceCulture); }
        }

        internal static string msgfExportExceptionAddingDeviceAttachments {
            get { return ResourceManager.GetString("msgfExportExceptionAddingDeviceAttachments", resourceCulture); }
        }

        internal static string msgfExportExceptionAddingDevicePlugin {
            get { return ResourceManager.GetString("msgfExportExceptionAddingDevicePlugin", resourceCulture); }
        }

        internal static string msgfExportExceptionConfigurationNotFormatted {
            get { return ResourceManager.GetString("msgfExportExceptionConfigurationNotFormatted", resourceCulture); }
        }

        internal static string msgfExportExceptionDeviceNotFound {
            get { return ResourceManager.GetString("msgfExportExceptionDeviceNotFound", resourceCulture); }
        }

        internal static string msgfExportTrueErrorNoAssemblyFound {
            get { return ResourceManager.GetString("msgfExportTrueErrorNoAssemblyFound", resourceCulture); }
        }

        internal static string msgfFileNameChannel {
            get { return ResourceManager.GetString("msgfFileNameChannel", resourceCulture); }
        }

        internal static string msgfImportDevicesErrorCustomDevicePluginDeleted {
            get { return ResourceManager.GetString("msgfImportDevicesErrorCustomDevicePluginDeleted", resourceCulture); }
        }

        internal static string msgfImportExceptionImportingAttachment {
            get { return ResourceManager.GetString("msgfImportExceptionImportingAttachment", resourceCulture); }
        }

        internal static string msgfImportExceptionPluginAssemblyNotFound {
            get { return ResourceManager.GetString("msgfImportExceptionPluginAssemblyNotFound", resourceCulture); }
        }
        internal static string NotPresent {
            get { return ResourceManager.GetString("NotPresent", resourceCulture); }
        }

        internal static string DeviceComponentDescriptionUnknown {
            get { return ResourceManager.GetString("DeviceComponentDescriptionUnknown", resourceCulture); }
        }
    }
}

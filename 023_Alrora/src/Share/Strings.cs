namespace Alrora.Share
{
    /// <summary>
    /// Texts of the channel engine's device messages and log property names.
    /// </summary>
    internal static class Strings
    {
        internal const string Device_StartFailTimeout = "The device could not be locked for starting within 2 seconds.";
        internal const string Device_StartException = "The device failed to start: {0}";
        internal const string Device_StopFail = "The device could not be locked for stopping within 2 seconds; stopping anyway.";
        internal const string Device_StopException = "The device failed to stop: {0}";
        internal const string Device_DisposeFail = "The device could not be locked for its update.";
        internal const string Device_UpdateFailProp = "The device entity does not belong to this device (key or plug-in differs).";
        internal const string EventProperty_Dev = "Device";
        internal const string EventProperty_Channel = "Channel";
    }
}

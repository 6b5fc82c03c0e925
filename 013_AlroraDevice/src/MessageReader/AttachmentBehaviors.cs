/*
 * Three attachment presence rules: all required, at least one required, or optional.
 */
namespace Alrora.Device.MessageReader
{
    public enum AttachmentBehaviors
    {
        All_Must_Exist,
        At_Least_One_Exists,
        Optional
    }
}

/*
 * Holds a database name and MDF file path, settable only within this assembly.
 */
namespace Alrora.Provisioning
{
    public class DatabaseInfo
    {
        public string Name { get; internal set; }
        public string PathofMdfFile { get; internal set; }
    }
}

/*
 * Supplies fixed display names for device categories as read-only static properties. Each getter
 * returns a constant string literal and the class holds no state, so the values never change at
 * run time.
 */
namespace Alrora.Core
{
    public static class DeviceCategories
    {
        public static string HL7
        {
            get { return "HL7"; }
        }
        public static string XML
        {
            get { return "XML"; }
        }
        /// <summary>
        /// The returned text has spaces and an ampersand, so it differs from the property name.
        /// </summary>
        public static string Transform_CustomCode
        {
            get { return "Transforms & Custom Code"; }
        }
        public static string System
        {
            get { return "System"; }
        }
        /// <summary>
        /// The returned text has a space that the property name lacks.
        /// </summary>
        public static string FileIO
        {
            get { return "File IO"; }
        }
        public static string Branching
        {
            get { return "Branching"; }
        }
        public static string NetworkIO
        {
            get { return "Network IO"; }
        }
        public static string CDA
        {
            get { return "CDA"; }
        }
        public static string Database
        {
            get { return "Database"; }
        }
        public static string Templating
        {
            get { return "Templating"; }
        }
        /// <summary>
        /// The returned text has a space that the property name lacks.
        /// </summary>
        public static string RemoteAgent
        {
            get { return "Remote Agent"; }
        }
    }
}

/*
 * Converts each incoming HL7 message to XML, using either a profile loaded for the selected schema
 * or one of three fixed converters. Start loads the profile. ClientProcessMessage reloads it
 * whenever the active key or the legacy name has changed since the last load, then delegates to
 * ProcessMessage, which picks the converter and writes the result back to the context. The result
 * is either the XmlDocument itself or its markup string.
 */
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using HL7Spy.Profile;
using System;
using System.Linq;
using System.Xml;

// ReSharper disable once CheckNamespace
namespace Alrora.Device
{
    /// <summary>
    /// Converts an HL7 message into xml
    /// </summary>
    [DevicePluginAttribute("HL7 to XML Device", "Converts HL7 to XML", DeviceDefinitionFlags.None, typeof(HL7Message), typeof(object), typeof(HL7XmlConfigurationFactory))]
    public class HL7XmlDevice : VelreVanBaseDevice<HL7XmlConfiguration>
    {
        public override bool DeviceChangesMessage { get { return true; } }

        /// <summary>
        /// Stays null when one of the three fixed converter keys is selected; ProcessMessage then
        /// falls back to key comparison.
        /// </summary>
        HL7Profile profile;
        Guid lastSchemaKey;
        string lastBuiltInSchema;

        public override void Start()
        {
            LoadProfile();
        }

        void LoadProfile()
        {
			// The key is recorded and the old profile cleared before anything below can throw, so
			// a failed load is not retried for the same key and a stale profile is never used.
			lastSchemaKey = Configuration.ActiveSchemaKey;
			profile = null;

            // Check for the legacy built-in schemas
            if (Configuration.ActiveSchemaKey != HL7XmlConfiguration.LazyConverter &&
                Configuration.ActiveSchemaKey != HL7XmlConfiguration.SimplifiedConverter &&
                Configuration.ActiveSchemaKey != HL7XmlConfiguration.MirthConverter)
            {
                string profileName;
                
                // The empty key marks a legacy configuration that names its schema through
                // BuiltInSchema instead of a key.
                if (Configuration.ActiveSchemaKey == Guid.Empty)
                {
                    // Legacy built-in schemas use versions instead of guids
                    profileName = Configuration.BuiltInSchema;
                    // lastBuiltInSchema is only updated on this path, so a change to BuiltInSchema
                    // while a keyed schema is active still triggers a reload.
                    lastBuiltInSchema = profileName;
                }
                else
                {
                    // Look for the schema with the selected key
                    var schema = Configuration.Schemas.FirstOrDefault(s => s.SchemaKey == Configuration.ActiveSchemaKey);

                    if (schema == null)
                        throw new Exception(String.Format("No schema found with key {0}. Make sure a schema is selected.", Configuration.ActiveSchemaKey));

                    // InitDatabase returns a file path, which is registered under the schema name
                    // so the GetProfile lookup below can find it by that name.
                    var schemaFile = schema.InitDatabase();

                    ProfileFactory.AddProfile(schema.SchemaName, schemaFile);

                    profileName = schema.SchemaName;
                }

                if (String.IsNullOrEmpty(profileName))
                    throw new Exception("No schema has been configured. Please select a schema from the drop-down list in the HL7 to XML device.");

                profile = ProfileFactory.GetProfile(profileName);

                if (profile != null)
                    return;

                throw new Exception(String.Format("Failed to find profile corresponding to schema name {0} for directory {1}", profileName, ProfileFactory.DefaultProfileDirectory));
            }
        }

        public override void ClientProcessMessage(IMessageContext context)
        {
            // For example, switching the key from the Lazy converter to a custom schema's key
            // makes the two keys differ, which forces a reload before the message is converted.
            if (Configuration.ActiveSchemaKey != lastSchemaKey || Configuration.BuiltInSchema != lastBuiltInSchema)
            {
                LoadProfile();
            }
            ProcessMessage(context);
        }

        public override void ProcessMessage(IMessageContext context)
        {
            var message = context.GetAsHL7Message();

            XmlDocument xml;


            // A loaded profile takes precedence; the key comparisons are reached only when no
            // profile is loaded.
            if (profile != null)
            {
                xml = HL7Xml.Create(message, profile);
            }
            else if (Configuration.ActiveSchemaKey == HL7XmlConfiguration.LazyConverter)
            {
                xml = HL7ToLazyXml.Create(message, true);
            }
            else if (Configuration.ActiveSchemaKey == HL7XmlConfiguration.SimplifiedConverter)
            {
                xml = HL7ToSimplifiedXml.Create(message);
            }
            else if (Configuration.ActiveSchemaKey == HL7XmlConfiguration.MirthConverter)
            {
                xml = HL7ToMirthXml.Create(message);
            }
            else
            {
                throw new Exception(String.Format("Unknown Schema {0}", Configuration.ActiveSchemaKey));
            }

            // With OutputAsString the context receives OuterXml, otherwise the XmlDocument object.
            if (Configuration.OutputAsString)
            {
                context.Message = xml.OuterXml;
                return;
            }

            context.Message = xml;
        }
    }
}

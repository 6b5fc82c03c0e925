/*
 * Serializable settings for the HL7-to-XML device: the custom schemas, the key of the active
 * schema, a legacy schema name and whether output is a string. Setters raise change notifications
 * only when the value actually differs, and property changes on any tracked schema are re-raised
 * from this object. Three static keys identify the fixed converters, and IsBuiltInSchema treats
 * them and the empty key as built-in rather than sdf-backed.
 */
using System;
using System.Runtime.Serialization;
using Alrora.Core;

// ReSharper disable once CheckNamespace
namespace Alrora.Device
{
    [DataContract]
    public class HL7XmlConfiguration : NotifyBase
    {
        [DataMember]
        public Tracker<HL7SchemaConfiguration> Schemas
        {
            get
            {
                // The tracker is created lazily and the forwarding handler is attached once, at
                // creation.
                if (schemas != null) return schemas;

                schemas = new Tracker<HL7SchemaConfiguration>();
                schemas.MemberPropertyChanged += (_, e) => RaisePropertyChanged(e.PropertyName, true);

                return schemas;
            }
        }

        // These are guids for the bult-in XML Converters
        public static Guid LazyConverter;
        /// <summary>
        /// All three keys are assigned in the static constructor below.
        /// </summary>
        public static Guid SimplifiedConverter;
        public static Guid MirthConverter;

		[DataMember]
		public Guid ActiveSchemaKey
		{
			get
			{
				return schemaGuid;
			}
			set
			{
			    // The equality check keeps re-setting the same key from raising a notification.
			    if (schemaGuid != value)
			    {
			        schemaGuid = value;
			        RaisePropertyChanged("ActiveSchemaKey");
			    }
			}
		}

        /// <summary>
        /// Backs BuiltInSchema, the legacy schema name that the device uses when ActiveSchemaKey is
        /// empty.
        /// </summary>
        private string schemaCategory;
        [DataMember]
        public string BuiltInSchema
        {
            get
            {
                return schemaCategory;
            }
            set
            {
                if (schemaCategory != value)
                {
                    schemaCategory = value;
                    RaisePropertyChanged("BuiltInSchema");
                }
            }
		}

        private bool outputAsString;
        private Tracker<HL7SchemaConfiguration> schemas;
        private Guid schemaGuid;

        [DataMember]
        public bool OutputAsString
        {
            get
            {
                return outputAsString;
            }
            set
            {
                if (outputAsString != value)
                {
                    outputAsString = value;
                    RaisePropertyChanged("OutputAsString");
                }
            }
        }

        /// <summary>
        /// Lets callers raise a change for Schemas by hand, since the Schemas getter itself never
        /// raises one.
        /// </summary>
        public void RaiseChanged()
        {
            RaisePropertyChanged("Schemas");
        }

        static HL7XmlConfiguration()
        {
            LazyConverter = Guid.Parse("ff4b8ab4-cfd6-4f5b-b3e4-f718309cd93e");
            SimplifiedConverter = Guid.Parse("44fd82e2-71b3-46ed-9ea7-cd8442ae6cbd");
            MirthConverter = Guid.Parse("3c878518-779c-4e2b-bec1-1636527358ee");
        }

        public static bool IsBuiltInSchema(Guid schemaKey)
        {
            // If the guid is empty, it's because we're working with an older configuration.
            // In this case we're using the legacy built-in schemas using string names, and not using sdf files.
            return schemaKey == Guid.Empty || schemaKey == LazyConverter || schemaKey == SimplifiedConverter || schemaKey == MirthConverter;
        }
    }
}

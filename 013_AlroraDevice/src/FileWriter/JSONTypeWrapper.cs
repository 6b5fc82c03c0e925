/*
 * Holds an object as its type's full name plus JSON text so it can travel through data contract
 * serialization and be rebuilt later. Serialize fills both members; Deserialize resolves the type
 * name and gives the text back to the serializer.
 */
namespace Alrora.Device.FileWriter
{
    using System;
    using System.Runtime.Serialization;

    using Alrora.Share;

    [DataContract(IsReference = true)]
    public class JsonTypeWrapper
    {
        public JsonTypeWrapper()
        {
        }

        public JsonTypeWrapper(object wrappedObject)
        {
            this.Serialize(wrappedObject);
        }

        public JsonTypeWrapper(JsonConfigurationSerializer serializer, object wrappedObject)
        {
            this.serializer = serializer;
            this.Serialize(wrappedObject);
        }

        [DataMember]
        public string ObjectType { get; set; }

        [DataMember]
        public string Configuration { get; set; }

        public object Deserialize()
        {
            // The serializer is not a data member, so a wrapper restored from data gets a default
            // serializer created here.
            if (this.serializer == null)
            {
                this.serializer = new JsonConfigurationSerializer();
            }

            // Type.GetType with a name lacking assembly qualification searches only the calling
            // assembly and mscorlib, returning null otherwise.
            Type type = Type.GetType(this.ObjectType);

            return this.serializer.Deserialize(type, this.Configuration);
        }

        public void Serialize(object toSerialize)
        {
            if (this.serializer == null)
            {
                this.serializer = new JsonConfigurationSerializer();
            }
            this.ObjectType = toSerialize.GetType().FullName;
            this.Configuration = this.serializer.Serialize(toSerialize);
        }

        private JsonConfigurationSerializer serializer;
    }
}

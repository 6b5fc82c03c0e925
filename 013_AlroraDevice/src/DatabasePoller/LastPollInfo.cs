/*
 * Stores a polled value as a type name plus JSON text, the serialized members, and lazily rebuilds
 * and caches the object from them. Assigning Value fills both strings and the cache together.
 */
namespace Alrora.Device.DatabasePoller
{
    using System;
    using System.Runtime.Serialization;
    using Alrora.Share;

    [DataContract]
    public class LastPollInfo
    {
        /// <summary>
        /// Not a data member, so a deserialized instance starts with this null until first read.
        /// </summary>
        private object _value;
        private String _type, _json;
        private Boolean _userSet;

        public object Value
        {
            get

            {
                if (_value != null)
                {
                    return _value;
                }

                // Stays null until both strings are non-empty.
                if (String.IsNullOrEmpty(Type) || String.IsNullOrEmpty(Json))
                {
                    return null;
                }

                _value = Serialization.Deserialize(Type, Json);
                return _value;
            }

            set
            {
                // Value must be non-null, since GetType on null throws.
                Type = value.GetType().FullName;
                Json = Serialization.Serialize(value, false);
                _value = value;
            }
        }

        [DataMember]
        public string Type
        {
            get { return _type; }
            private set { _type = value; }
        }

        [DataMember]
        public string Json
        {
            get { return _json; }
            private set { _json = value; }
        }

        [DataMember]
        public Boolean UserSet
        {
            get { return _userSet; }
            set { _userSet = value; }
        }
    }
}

using System.Text;
using Alrora.Share;
using SharedConfiguration = Alrora.Share.Entity.Configuration;

namespace Alrora.DataLayer
{
    /// <summary>
    /// A stored configuration record together with the object its bytes hold. Item is read from
    /// the record's bytes; Update writes it back before the record is saved.
    /// </summary>
    public class Configuration<T> where T : class, new()
    {
        public Configuration(SharedConfiguration configuration)
        {
            InnerConfiguration = configuration;
            if (configuration.ConfigurationBytes != null && configuration.ConfigurationBytes.Length > 0)
            {
                Item = Serialization.Deserialize<T>(Encoding.UTF8.GetString(configuration.ConfigurationBytes));
            }
        }

        public SharedConfiguration InnerConfiguration { get; private set; }

        public T Item { get; set; }

        public void Update()
        {
            InnerConfiguration.ConfigurationBytes = Item == null ? null : Encoding.UTF8.GetBytes(Serialization.Serialize(Item, false));
        }
    }
}

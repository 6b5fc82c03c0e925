using System.Runtime.Serialization;
using Alrora.Share;

namespace Alrora.Device.CustomCodeDeviceV2
{
    /// <summary>
    /// Configuration of the custom code device V2: the code files, references and templates of its
    /// custom class, and the language they are written in.
    /// </summary>
    [DataContract]
    public class WPFCustomCodeConfiguration
    {
        [DataMember]
        public WPFCustomCodeControlConfiguration BaseClassCode { get; set; } = new WPFCustomCodeControlConfiguration();

        [DataMember]
        public Language BaseClassLanguage { get; set; }
    }
}
